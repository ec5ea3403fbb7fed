namespace Project.Enums.Control
{
    /// <summary>
    /// Names of the regions the data manager's views are navigated into.
    /// </summary>
    public static class NavigationNames
    {
        public const string DataManager_SwitchFunction = "DataManager_SwitchFunction";
    }
}
