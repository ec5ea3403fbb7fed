using System.IO;

namespace GarviVo
{
    /// <summary>
    /// The work of one connected device: the local folder its database files are copied into
    /// while they are read or changed.
    /// </summary>
    public class Session
    {
        private readonly ZenteVan _zenteVan;

        public Session(ZenteVan zenteVan)
        {
            _zenteVan = zenteVan;
            string serial = zenteVan.DeviceInfo?.SerialNumberForHashing;
            TempFilesPath = Path.Combine(Path.GetTempPath(), "GarviVo", string.IsNullOrEmpty(serial) ? "device" : serial);
            Directory.CreateDirectory(TempFilesPath);
        }

        public string TempFilesPath { get; private set; }

        /// <summary>
        /// Deletes the copies taken in this session; the folder stays.
        /// </summary>
        public void Clear()
        {
            if (!Directory.Exists(TempFilesPath))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(TempFilesPath, "*", SearchOption.AllDirectories))
            {
                try
                {
                    File.Delete(file);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
