namespace Utilities.UnitConversion
{
    /// <summary>
    /// Storage size units, each 1024 times the one before.
    /// </summary>
    public enum UnitType
    {
        B,
        KB,
        MB,
        GB,
        TB
    }
}
