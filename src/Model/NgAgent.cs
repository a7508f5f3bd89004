/*
 * A reporter's registration row, kept only on the backend.
 */
namespace MelsaVex.Model
{
    public class NgAgent
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string State { get; set; }
        public string PollingUnit { get; set; }
    }
}
