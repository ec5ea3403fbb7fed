namespace Project.DB.Config.Model
{
    /// <summary>
    /// A device use not yet reported to the server; registerID is the JSON list of product ids.
    /// </summary>
    public class CommitDevice
    {
        public int id { get; set; }
        public string deviceNumber { get; set; }
        public string Email { get; set; }
        public string OrderID { get; set; }
        public string registerID { get; set; }
    }
}
