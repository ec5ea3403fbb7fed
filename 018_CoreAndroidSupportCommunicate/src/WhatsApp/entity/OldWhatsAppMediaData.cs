/*
 * One item of the list returned by GetOldWhatsAppMediaDatas.
 */
namespace Core.AndroidSupport.Communicate.WhatsApp.entity
{
    public class OldWhatsAppMediaData
    {
        public int _id;

        public string thumb_image;

        public string hexMediaKey;

        public string path;
    }
}
