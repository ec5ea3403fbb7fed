using System;

namespace GarviVo.DataTypes
{
    /// <summary>
    /// A track's play length in milliseconds, as the music database stores it.
    /// </summary>
    public class ZenteVanTrackLength
    {
        public ZenteVanTrackLength(uint milliSeconds)
        {
            MilliSeconds = milliSeconds;
        }

        public uint MilliSeconds { get; private set; }

        public override string ToString()
        {
            return TimeSpan.FromMilliseconds(MilliSeconds).ToString(@"mm\:ss");
        }
    }
}
