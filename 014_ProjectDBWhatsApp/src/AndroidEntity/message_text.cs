namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): the link preview of a message. Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class message_text
    {
        public int message_row_id { get; set; }

        public string description { get; set; }

        public string page_title { get; set; }

        public string url { get; set; }

        public int? font_style { get; set; }

        public int? text_color { get; set; }

        public int? background_color { get; set; }

        public int? preview_type { get; set; }

        public int? invite_link_group_type { get; set; }
    }
}
