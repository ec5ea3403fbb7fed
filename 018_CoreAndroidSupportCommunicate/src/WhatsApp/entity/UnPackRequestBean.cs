/*
 * JSON body that UnPackWhatsapp posts, carrying only the password.
 */
namespace Core.AndroidSupport.Communicate.WhatsApp.entity
{
    public class UnPackRequestBean
    {
        public string password;
    }
}
