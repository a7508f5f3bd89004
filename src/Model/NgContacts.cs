/*
 * One state's contact entry with up to three names and phone numbers.
 */
namespace MelsaVex.Model
{
    public class NgContacts
    {
        public string Id { get; set; }
        public string State { get; set; }
        public string ContactName { get; set; }
        public string ContactName2 { get; set; }
        public string ContactName3 { get; set; }
        public string Phone1 { get; set; }
        public string Phone2 { get; set; }
        public string Phone3 { get; set; }
        public string ContactAddress { get; set; }
        public bool IsDeleted { get; set; }
    }
}
