/*
 * Bit flags for toolbar buttons. Each member holds its own single bit, so buttons combine with |
 * and are tested with & or HasFlag.
 */
namespace Module.Base.Model
{
    [System.Flags]
    public enum ToolButtonType {
        Refresh = 0x01,
        Rename = 0x02,
        Delete = 0x04,
        Add = 0x08,
        AddFolder = 0x10,
        ToDevice = 0x20,
        AddContact = 0x40,
        AddCalendar = 0x80,
        ToPC = 0x100,
        Search = 0x200,
        DeviceToDevice = 0x400,
        /// <summary>
        /// None takes bit 0x800, not zero, so it combines like any other button.
        /// </summary>
        None = 0x800,
        Message = 0x1000,
        Create = 0x2000,
        CatchData = 0x4000,
        ExportCategory = 0x8000,
        Import = 0x10000,
        SelectDevice = 0x20000,
        Transfer = 0x40000,
        TransferToDevice = 0x80000,
    }
}
