namespace Project.Enums.Control
{
    /// <summary>
    /// Names of the regions views are navigated into.
    /// </summary>
    public static class RegionNames
    {
        public const string Extract_DataDisplayed_Sim = "Extract_DataDisplayed_Sim";
        public const string Extract_SwitchFunction = "Extract_SwitchFunction";
        public const string Recover_SwitchFunction = "Recover_SwitchFunction";
        public const string Shell_MainView = "Shell_MainView";
    }
}
