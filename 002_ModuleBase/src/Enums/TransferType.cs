namespace Module.Base.Enums
{
    /// <summary>
    /// Device is 0, so an unset TransferType field means Device.
    /// </summary>
    public enum TransferType
    {
        Device,
        PC,
        // The extract module's names: to a phone (Transfer, ToDevice) or to the computer
        // (ExtractTransfer, ToPC).
        Transfer = Device,
        ToDevice = Device,
        ExtractTransfer = PC,
        ToPC = PC
    }
}
