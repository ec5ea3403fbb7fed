/*
 * Reply to both unpack calls; they return status and ignore message.
 */
namespace Core.AndroidSupport.Communicate.WhatsApp.entity
{
    public class UnPackStatusBean
    {
        public string message;
        public int status;
    }
}
