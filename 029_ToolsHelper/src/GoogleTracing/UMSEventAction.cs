namespace ToolsHelper.GoogleTracing
{
    /// <summary>
    /// Analytics action of the user manager server category.
    /// </summary>
    public enum UMSEventAction
    {
        Register
    }
}
