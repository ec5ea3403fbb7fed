namespace ToolsHelper.Enum
{
    /// <summary>
    /// Term of a licence: lifetime, trial, a year or a month.
    /// </summary>
    public enum ProductUsedTimeLimitEnum
    {
        Lifetime,
        Trial,
        Year,
        Month
    }
}
