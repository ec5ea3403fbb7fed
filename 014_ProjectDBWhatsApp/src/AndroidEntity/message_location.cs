namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): the place of a location message. Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class message_location
    {
        public int message_row_id { get; set; }

        public int? chat_row_id { get; set; }

        public double? latitude { get; set; }

        public double? longitude { get; set; }

        public string place_name { get; set; }

        public string place_address { get; set; }

        public string url { get; set; }

        public int? live_location_share_duration { get; set; }

        public int? live_location_sequence_number { get; set; }

        public double? live_location_final_latitude { get; set; }

        public double? live_location_final_longitude { get; set; }

        public long? live_location_final_timestamp { get; set; }

        public int? map_download_status { get; set; }
    }
}
