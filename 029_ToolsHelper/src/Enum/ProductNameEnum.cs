namespace ToolsHelper.Enum
{
    /// <summary>
    /// Product name of a licence (LicenseInfoEntity.ProductName).
    /// </summary>
    public enum ProductNameEnum
    {
        None
    }
}
