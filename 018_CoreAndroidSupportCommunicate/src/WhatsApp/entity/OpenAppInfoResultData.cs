/*
 * App-info reply; OpenWhatsAppInfo reads only its code, where 1 means success.
 */
namespace Core.AndroidSupport.Communicate.WhatsApp.entity
{
    class OpenAppInfoResultData
    {
        public string message;
        public int code;
    }
}
