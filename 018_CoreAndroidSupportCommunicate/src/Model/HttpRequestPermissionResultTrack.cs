namespace Core.AndroidSupport.Model
{
    /// <summary>
    /// The phone's answer to a permission request: available is false when the user refused.
    /// </summary>
    public class HttpRequestPermissionResultTrack
    {
        public bool available { get; set; }
    }
}
