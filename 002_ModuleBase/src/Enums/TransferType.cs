namespace Module.Base.Enums
{
    /// <summary>
    /// Device is 0, so an unset TransferType field means Device.
    /// </summary>
    public enum TransferType
    {
        Device,
        PC
    }
}
