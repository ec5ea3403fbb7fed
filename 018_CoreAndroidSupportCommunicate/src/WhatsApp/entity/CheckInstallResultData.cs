/*
 * JSON reply whose code the install, backup, restore and login checks read.
 */
namespace Core.AndroidSupport.Communicate.WhatsApp.entity
{
    public class CheckInstallResultData
    {
        public int code;
        public string custom;
    }
}
