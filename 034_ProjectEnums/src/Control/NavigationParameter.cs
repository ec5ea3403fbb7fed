namespace Project.Enums.Control
{
    /// <summary>
    /// Keys of the values handed on with a navigation (the name is the key).
    /// </summary>
    public enum NavigationParameter
    {
        AndroidMover,
        DataDisplayedVM,
        DeviceConnectType,
        DeviceToDevice_Model,
        Extract,
        Guide,
        GuideParameter,
        Identifying,
        MainView,
        MainViewModel,
        ModuleParamater,
        ModuleParameter,
        NavigationIndex,
        Param,
        RecoverModuleParameter,
        RecoverSwitchFunction,
        RootView,
        SelectFunctionIndex,
        TransmissionResult,
    }
}
