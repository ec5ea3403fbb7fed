/*
 * Storage-permission reply; CheckOpenStoragePermission reads only its available flag.
 */
namespace Core.AndroidSupport.Communicate.WhatsApp.entity
{
    class CheckOpenStoragePermissionData
    {
        public bool available;
    }
}
