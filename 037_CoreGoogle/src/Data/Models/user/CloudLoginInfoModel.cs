namespace Core.Google.Data.Models.user
{
    /// <summary>
    /// The account a Google sign-in ended with, handed on by LoginGoogleResultHandle. GoogleID is
    /// the token the account's data is read with (GoogleAllContact, GoogleAllCalender, ...).
    /// </summary>
    public class CloudLoginInfoModel
    {
        public string GoogleID { get; set; }

        public string Email { get; set; }

        public string Name { get; set; }

        public string Picture { get; set; }
    }
}
