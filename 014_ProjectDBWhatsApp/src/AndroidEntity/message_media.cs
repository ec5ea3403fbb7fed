namespace Project.DB.WhatsApp.AndroidEntity
{
    /// <summary>
    /// A table of the Android phone's WhatsApp database (msgstore.db): the media of a message. Times are
    /// milliseconds since 1970-01-01 (UTC).
    /// </summary>
    public class message_media
    {
        public int message_row_id { get; set; }

        public int? chat_row_id { get; set; }

        public int? autotransfer_retry_enabled { get; set; }

        public string multicast_id { get; set; }

        public string media_job_uuid { get; set; }

        public int? transferred { get; set; }

        public int? transcoded { get; set; }

        public string file_path { get; set; }

        public long? file_size { get; set; }

        public int? suspicious_content { get; set; }

        public int? trim_from { get; set; }

        public int? trim_to { get; set; }

        public int? face_x { get; set; }

        public int? face_y { get; set; }

        public byte[] media_key { get; set; }

        public long? media_key_timestamp { get; set; }

        public int? width { get; set; }

        public int? height { get; set; }

        public int? has_streaming_sidecar { get; set; }

        public int? gif_attribution { get; set; }

        public float? thumbnail_height_width_ratio { get; set; }

        public string direct_path { get; set; }

        public byte[] first_scan_sidecar { get; set; }

        public int? first_scan_length { get; set; }

        public string message_url { get; set; }

        public string mime_type { get; set; }

        public long? file_length { get; set; }

        public string media_name { get; set; }

        public string file_hash { get; set; }

        public long? media_duration { get; set; }

        public int? page_count { get; set; }

        public string enc_file_hash { get; set; }

        public string partial_media_hash { get; set; }

        public string partial_media_enc_hash { get; set; }

        public int? is_animated_sticker { get; set; }

        public string original_file_hash { get; set; }

        public int? mute_video { get; set; }

        public string media_caption { get; set; }
    }
}
