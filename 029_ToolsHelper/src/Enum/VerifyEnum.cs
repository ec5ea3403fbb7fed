namespace ToolsHelper.Enum
{
    /// <summary>
    /// Verification mode of a licence (LicenseInfoEntity.VerifyMode).
    /// </summary>
    public enum VerifyEnum
    {
        None
    }
}
