namespace Core.Google.AndroidBackup
{
    // Stands in for the Google Android backup sign-in service (a Google sign-in is not rebuilt here).
    /// <summary>
    /// The signed-in session to a Google account's Android backups, handed on by
    /// LoginGoogleAndroidResultHandle.
    /// </summary>
    public class GoogleMobileService
    {
        public GoogleMobileService(string account, string password)
        {
        }
    }
}
