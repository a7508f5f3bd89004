namespace MelsaVex.Helper
{
    /// <summary>
    /// A backend-only row read through DataTools.oSettingsTable, under the Helper namespace.
    /// </summary>
    public class Settings
    {
        public string Id { get; set; }
        public string Event { get; set; }
        public bool Event2 { get; set; }
        public string Caption { get; set; }
        public int AppVersion { get; set; }
    }
}
