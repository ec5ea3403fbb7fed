namespace ToolsHelper.Enum
{
    /// <summary>
    /// The field a tracked Msg carries.
    /// </summary>
    public enum trackingField_t
    {
        None
    }
}
