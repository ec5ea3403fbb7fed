using System;
using System.IO;

namespace Utilities.Disk
{
    /// <summary>
    /// Disk space helpers.
    /// </summary>
    public static class DiskTool
    {
        /// <summary>
        /// Free bytes on the drive that holds path (the path need not exist yet); 0 when the
        /// drive cannot be read.
        /// </summary>
        public static long GetHardDiskFreeSpace(string path)
        {
            try
            {
                var root = Path.GetPathRoot(Path.GetFullPath(path));
                return new DriveInfo(root).AvailableFreeSpace;
            }
            catch (Exception)
            {
                return 0;
            }
        }
    }
}
