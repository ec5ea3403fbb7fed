namespace Project.Enums.Control
{
    /// <summary>
    /// Names of the regions a module's views are navigated into.
    /// </summary>
    public static class ModuleRegionNames
    {
        public const string DataManager_SwitchFunction = "DataManager_SwitchFunction";
    }
}
