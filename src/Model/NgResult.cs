namespace MelsaVex.Model
{
    /// <summary>
    /// One vote count for a polling unit. CaptureActivity inserts it without setting Id.
    /// </summary>
    public class NgResult
    {
        public string Id { get; set; }
        public string AgentID { get; set; }
        public string ElectionType { get; set; }
        public string PollingUnit { get; set; }
        public int Votes { get; set; }
    }
}
