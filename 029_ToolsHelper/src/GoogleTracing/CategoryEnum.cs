namespace ToolsHelper.GoogleTracing
{
    /// <summary>
    /// Analytics event category; the name, with underscores read as spaces, is sent as "ec".
    /// </summary>
    public enum CategoryEnum
    {
        User_Manager_Server
    }
}
