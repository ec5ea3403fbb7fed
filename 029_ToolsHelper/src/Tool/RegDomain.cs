namespace ToolsHelper.Tool
{
    /// <summary>
    /// The registry hive a Register reads.
    /// </summary>
    public enum RegDomain
    {
        ClassesRoot,
        CurrentUser,
        LocalMachine,
        User,
        CurrentConfig
    }
}
