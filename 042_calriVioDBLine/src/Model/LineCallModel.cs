using Project.DB.WhatsApp.Model;

namespace calriVio.DB.Line.Model
{
    /// <summary>
    /// One Line call, in the shape of a WhatsApp call record (direction, video, missed, duration,
    /// CallDate in seconds since 2001-01-01) plus who was called.
    /// </summary>
    public class LineCallModel : WACallModel
    {
        public string ContactID { get; set; }

        public string PhoneNumber { get; set; }
    }
}
