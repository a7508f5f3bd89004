/*
 * A candidate profile. Office and State select it for lists, UpdateDate marks newer rows to fetch,
 * and About and Manifesto are shown in full.
 */
namespace MelsaVex.Model
{
    public class NgProfile
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Office { get; set; }
        public string OfficeName { get; set; }
        public string State { get; set; }
        public string Party { get; set; }
        public string Image { get; set; }
        public string ImageUrl { get; set; }
        public string About { get; set; }
        public string Manifesto { get; set; }
        public long UpdateDate { get; set; }
    }
}
