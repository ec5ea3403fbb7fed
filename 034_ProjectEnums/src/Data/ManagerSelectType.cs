namespace Project.Enums.Data
{
    /// <summary>
    /// How the device manager's menu buttons select.
    /// </summary>
    public enum ManagerSelectType
    {
        Normal
    }
}
