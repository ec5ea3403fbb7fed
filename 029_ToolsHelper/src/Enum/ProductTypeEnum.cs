namespace ToolsHelper.Enum
{
    /// <summary>
    /// Product type of a licence: iOS, Android, both, or no user interface.
    /// </summary>
    public enum ProductTypeEnum
    {
        IOS,
        Android,
        IOSAndAndroid,
        NoUI
    }
}
