namespace ToolsHelper.Enum
{
    /// <summary>
    /// The tracking type of a MsgBox.
    /// </summary>
    public enum trackingType_t
    {
        None
    }
}
