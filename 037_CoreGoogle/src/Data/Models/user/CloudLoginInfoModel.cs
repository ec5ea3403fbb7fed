namespace Core.Google.Data.Models.user
{
    /// <summary>
    /// The account a Google sign-in ended with, handed on by LoginGoogleResultHandle.
    /// </summary>
    public class CloudLoginInfoModel
    {
    }
}
