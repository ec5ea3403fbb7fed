namespace Module.FeedBack.Models
{
    /// <summary>
    /// The feedback server's answer to an accepted submission (a JSON object: the ticket made).
    /// </summary>
    public class Feedbackfile
    {
        public string id { get; set; }
    }
}
