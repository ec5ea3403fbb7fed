namespace Utilities.AppTool
{
    /// <summary>
    /// One item that was not transferred: what it was, in which transfer and why.
    /// </summary>
    public class ResultModel
    {
        public TransmissionType TransmissionType { get; set; }

        public EnumTransferResult FailedType { get; set; }

        public object TransferItem { get; set; }

        /// <summary>
        /// What went wrong, where the recorder gave it (a message or an exception).
        /// </summary>
        public object Reason { get; set; }
    }
}
