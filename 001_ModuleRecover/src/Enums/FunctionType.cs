namespace Module.Recover.Enums
{
    /// <summary>
    /// The recovery job the user picked on the module's first page.
    /// </summary>
    public enum FunctionType
    {
        WhatsApp,
        Quick,
        Deep,
        SDCard
    }
}
