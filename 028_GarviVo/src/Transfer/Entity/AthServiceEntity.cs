using System;

namespace GarviVo.Transfer.Entity
{
    /// <summary>
    /// The open air-traffic (ATH) host connection of a wireless media sync and what was sent with it.
    /// </summary>
    public class AthServiceEntity
    {
        public string iTunesVer { get; set; }
        public string iTunesLibID { get; set; }
        public string ComputerName { get; set; }

        /// <summary>
        /// The native connection; 0 when none is open.
        /// </summary>
        public long ThreadValue { get; set; }

        public IntPtr CFBoolean { get; set; }
        public IntPtr kCFTypeDictionaryKeyCallBacks { get; set; }
        public IntPtr kCFTypeDictionaryValueCallBacks { get; set; }
    }
}
