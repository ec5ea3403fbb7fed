namespace ToolsHelper.GoogleTracing
{
    /// <summary>
    /// Analytics event action; the name, with underscores read as spaces, is sent as "ea".
    /// "Buy", "ClickBuy" and "Register" get their own wording in TracingUserAction.
    /// </summary>
    public enum EventAction
    {
        Buy,
        ClickBuy,
        Register
    }
}
