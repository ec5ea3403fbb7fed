/*
 * Describes one firmware package for a model and region: its PDA, CSC and modem parts, OS version,
 * change list and build time. The download code acts on the entry whose CurrentRom is true.
 */
using System;

namespace Core.Samsung.Model
{
    /// <summary>
    ///  机型和客户 机型对应
    /// </summary>
    public class RomInfo
    {
        public bool CurrentRom { get; set; } 

        public string PhoneName { get; set; }
        public string Model { get; set; }
        public string Region { get; set; }
        public string PDA { get; set; }
        public string CSC { get; set; }
        public string ModemCP { get; set; }

        public Version OSVersion { get; set; }

        public string ChangeList { get; set; }

        public DateTime BuildTime { get; set; }
    }
}
