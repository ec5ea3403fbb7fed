/*
 * Describes one WhatsApp media item. GetWhatsAppMediaDatas reads a list of these from the device's
 * JSON reply, and GetJavaMediaDataBean serializes one back to JSON for the device. Both directions
 * go through Core.Json, so these properties form the shape exchanged with the device.
 */
namespace Core.AndroidSupport.Communicate.WhatsApp.entity
{
    public class MediaData
    {
        public bool autodownloadRetryEnabled { get; set; }

        public byte[] cipherKeyBase64 { get; set; }

        public string directPath { get; set; }

        public string filePath { get; set; }

        public string androidToAndroidPath { get; set; }

        public long fileSize { get; set; }

        public int gifAttribution { get; set; }

        public bool hasStreamingSidecar { get; set; }

        public int height { get; set; }

        public byte[] hmacKeyBase64 { get; set; }

        public byte[] ivBase64 { get; set; }

        public string mediaJobUuid { get; set; }

        public byte[] mediaKeyBase64 { get; set; }

        public long mediaKeyTimestampMs { get; set; }

        public long progress { get; set; }

        public bool showDownloadedBytes { get; set; }

        public float thumbnailHeightWidthRatio { get; set; }

        public bool transcoded { get; set; }

        public bool transferred { get; set; }

        public int width { get; set; }

        public string key_remote_jid { get; set; }
        public long _id { get; set; }
    }
}
