namespace GarviVo.Exceptions
{
    public class OutOfDiskSpaceException : BaseSymeVexLibException
    {
        public OutOfDiskSpaceException(string msgId)
            : base(msgId)
        {
            this.Category = "The zenteVan cannot store any more files";
        }

        /// <summary>
        /// The category depends on the overload: this one says device, while the key-only one says
        /// zenteVan.
        /// </summary>
        public OutOfDiskSpaceException(string msgId,params string[] msgParas)
            : base(msgId,msgParas)
        {
            this.Category = "The device cannot store any more files";
        }
    }
}
