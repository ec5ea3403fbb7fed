namespace ToolsHelper.GoogleTracing
{
    /// <summary>
    /// The operation that TracingUserAction words into the event action.
    /// </summary>
    public enum DetailOp
    {
        None,
        Add,
        Delete,
        Refresh,
        Send_to_device,
        Send_to_Pc,
        Settings,
        Install,
        Uninstall
    }
}
