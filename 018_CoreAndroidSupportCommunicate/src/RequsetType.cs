namespace Core.AndroidSupport.Communicate
{
    /// <summary>
    /// HTTP methods of the phone requests; the name is what is sent.
    /// </summary>
    public enum RequsetType
    {
        GET,
        POST
    }
}
