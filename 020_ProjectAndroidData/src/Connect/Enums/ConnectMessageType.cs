namespace Project.AndroidData.Connect.Enums
{
    /// <summary>
    /// Progress messages: the first two are sent once connected, the last three while still
    /// connecting.
    /// </summary>
    public enum ConnectMessageType
    {
        /// <summary>
        /// connected, installing apk
        /// </summary>
        InstallingApk,
        /// <summary>
        /// connected, starting up app
        /// </summary>
        StartupApp,
        /// <summary>
        /// connecting, allow the radar app
        /// </summary>
        Radar_Allow,
        /// <summary>
        /// connecting, installing adb driver
        /// </summary>
        InstallADBDriver,
        /// <summary>
        /// connecting, installed adb driver
        /// </summary>
        InstallADBDriverSuccessfully
    }
}
