using System;

namespace MelsaVex.Model
{
    /// <summary>
    /// An event row, stored both locally and on the backend. EventDate decides whether a time or a
    /// date is shown.
    /// </summary>
    public class NgEvent
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public DateTime EventDate { get; set; }
        public string Image { get; set; }
        public string ImageUrl { get; set; }
        public bool IsDeleted { get; set; }
        public long UpdateDate { get; set; }
    }
}
