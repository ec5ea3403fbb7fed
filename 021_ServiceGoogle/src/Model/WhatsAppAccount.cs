namespace Service.Google.Model
{
    /// <summary>
    /// The Google account a WhatsApp backup is read with; PhoneNumber picks one backup.
    /// </summary>
    public class WhatsAppAccount
    {
        public string Email { get; set; }

        public string Password { get; set; }

        public string PhoneNumber { get; set; }
    }
}
