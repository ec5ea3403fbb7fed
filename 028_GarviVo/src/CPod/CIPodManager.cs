using System.Collections.Concurrent;

namespace GarviVo.CPod
{
    /// <summary>
    /// The connected devices, by serial number.
    /// </summary>
    public class CIPodManager
    {
        private static readonly CIPodManager _instence = new CIPodManager();
        private readonly ConcurrentDictionary<string, ZenteVan> _devices = new ConcurrentDictionary<string, ZenteVan>();

        public static CIPodManager getInstence()
        {
            return _instence;
        }

        /// <summary>
        /// The device with this serial number; null when none is connected.
        /// </summary>
        public ZenteVan GetCIPodByKey(string serialNumber)
        {
            ZenteVan zenteVan;
            return serialNumber != null && _devices.TryGetValue(serialNumber, out zenteVan) ? zenteVan : null;
        }

        internal void Add(string serialNumber, ZenteVan zenteVan)
        {
            _devices[serialNumber] = zenteVan;
        }

        internal ZenteVan Remove(string serialNumber)
        {
            ZenteVan zenteVan;
            _devices.TryRemove(serialNumber, out zenteVan);
            return zenteVan;
        }
    }
}
