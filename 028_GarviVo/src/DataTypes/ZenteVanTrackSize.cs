namespace GarviVo.DataTypes
{
    /// <summary>
    /// A track's file size in bytes, as the music database stores it.
    /// </summary>
    public class ZenteVanTrackSize
    {
        public ZenteVanTrackSize(uint byteCount)
        {
            ByteCount = byteCount;
        }

        public uint ByteCount { get; private set; }

        public override string ToString()
        {
            return ByteCount.ToString();
        }
    }
}
