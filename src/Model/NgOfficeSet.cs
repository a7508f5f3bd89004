/*
 * Records, per office and state, the newest profile UpdateDate copied locally.
 */
namespace MelsaVex.Model
{
    public class NgOfficeSet
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string State { get; set; }
        public long UpdateDate { get; set; }
    }
}
