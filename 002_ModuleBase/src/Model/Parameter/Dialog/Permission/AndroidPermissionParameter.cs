namespace Module.Base.Model.Parameter.Dialog.Permission
{
    /// <summary>
    /// Handed to the Android permission dialogs: the phone, and which permission to check
    /// (0 app, 1 secure folder, 2 USB debugging, 3 superuser app, 4 stay awake, 5 install,
    /// 6 unknown sources).
    /// </summary>
    public class AndroidPermissionParameter : DialogWindowParameterBase
    {
        /// <summary>
        /// Serial number of the phone.
        /// </summary>
        public string deviceNumber;

        public int checkPermissionType;

        /// <summary>
        /// The checkPermissionType values that callers name on this class.
        /// </summary>
        public static class checkPermissionEmainType
        {
            /// <summary>
            /// The check before a phone's data is loaded: the helper app's own permissions (0).
            /// </summary>
            public const int LoadCheck = 0;

            /// <summary>
            /// The default-SMS-app dialog for a recovery (restore the old default app) rather than
            /// for reading messages.
            /// </summary>
            public const int MessagesPermission_Recover = 7;
        }
    }
}
