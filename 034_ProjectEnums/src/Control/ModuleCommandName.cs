namespace Project.Enums.Control
{
    /// <summary>
    /// Names of the regions a module's commands navigate.
    /// </summary>
    public static class ModuleCommandName
    {
        public const string DataManager_SwitchFunction = "DataManager_SwitchFunction";
    }
}
