using System.Collections.Generic;
using GarviVo.Entity;

namespace GarviVo.ZenteVanDevice.FileSystems
{
    /// <summary>
    /// The files of one connected device as ZenteVan reads and writes them: paths are device paths
    /// ('/' separated from the media root). Each kind of connection (an iPhone over AFC, a mounted
    /// player drive) is one subclass, registered in RegisteredFileSystems.
    /// </summary>
    public abstract class DeviceFileSystem
    {
        /// <summary>
        /// The file systems ZenteVan asks for connected devices, in order.
        /// </summary>
        public static List<DeviceFileSystem> RegisteredFileSystems { get; } = new List<DeviceFileSystem> { new IPhoneFileSystem(), new StandardFileSystem() };

        private readonly object _lock = new object();
        private int _syncDepth;

        public ZenteVan ZenteVan { get; set; }

        public event FileCopyProgressHandler FileCopyProgress;

        /// <summary>
        /// The root the device paths are combined with.
        /// </summary>
        public abstract string DriveLetter { get; }

        public string ZenteVanControlPath
        {
            get { return CombinePath(DriveLetter, IsIos ? "iTunes_Control" : "iPod_Control"); }
        }

        public string ITunesFolderPath
        {
            get { return CombinePath(ZenteVanControlPath, "iTunes"); }
        }

        public string ITunesSDPath
        {
            get { return CombinePath(ITunesFolderPath, "iTunesSD"); }
        }

        protected virtual bool IsIos
        {
            get { return false; }
        }

        /// <summary>
        /// The connection behind the file system (the IPhone for an iPhone), or null.
        /// </summary>
        public abstract object GetProvider();

        public abstract IDeviceInfo QueryDeviceInfo(ZenteVan zenteVan);

        /// <summary>
        /// A file system for the first connected device, or null.
        /// </summary>
        public abstract DeviceFileSystem GetDevice();

        public abstract List<DeviceFileSystem> GetAllDevices();

        public abstract bool FileExists(string path);

        public abstract bool DirectoryExists(string path);

        public abstract bool CreateDirectory(string path);

        public abstract bool DeleteFile(string path);

        public abstract bool DeleteItem(string path);

        public abstract bool Rename(string oldPath, string newPath);

        public abstract long GetFileLength(string path);

        public abstract bool CopyFileFromDevice(string devicePath, string localPath);

        public abstract bool CopyFileToDevice(string localPath, string devicePath);

        public abstract bool CopyFile(string sourcePath, string targetPath);

        /// <summary>
        /// A stream over the device file.
        /// </summary>
        public abstract System.IO.Stream OpenFile(string path, System.IO.FileAccess access);

        public abstract List<FileInfoEntity> GetAllFiles(string path);

        public abstract List<FileInfoEntity> GetAllFolders(string path);

        public bool AsyncCopyFileToDevice(string localPath, string devicePath)
        {
            return CopyFileToDevice(localPath, devicePath);
        }

        /// <summary>
        /// Copies a file from another device (reached through its provider) into this one.
        /// </summary>
        public bool CopyFileDeviceBetween(string sourcePath, string targetPath, string sourceDrive, string targetDrive, object sourceProvider)
        {
            string temp = System.IO.Path.GetTempFileName();
            try
            {
                IPhoneConnector.IPhone source = sourceProvider as IPhoneConnector.IPhone;
                bool read = source != null ? source.CopyFileFromDevice(sourcePath, temp) : CopyLocal(sourcePath, temp);
                return read && CopyFileToDevice(temp, targetPath);
            }
            finally
            {
                System.IO.File.Delete(temp);
            }
        }

        private static bool CopyLocal(string source, string target)
        {
            if (!System.IO.File.Exists(source))
            {
                return false;
            }
            System.IO.File.Copy(source, target, true);
            return true;
        }

        protected void OnFileCopyProgress(long fileLength, long bytesTransferred, int byteCopy)
        {
            FileCopyProgress?.Invoke(fileLength, bytesTransferred, byteCopy);
        }

        public void AcquireLock()
        {
            System.Threading.Monitor.Enter(_lock);
        }

        public void ReleaseLock()
        {
            if (System.Threading.Monitor.IsEntered(_lock))
            {
                System.Threading.Monitor.Exit(_lock);
            }
        }

        /// <summary>
        /// Marks the start and end of a write to the device's databases; nested calls count.
        /// </summary>
        public void StartSync()
        {
            _syncDepth++;
        }

        public void EndSync()
        {
            if (_syncDepth > 0)
            {
                _syncDepth--;
            }
        }

        public virtual void Eject()
        {
        }

        protected static string CombinePath(string root, string path)
        {
            return (root ?? "").TrimEnd('/', '\\') + "/" + (path ?? "").Replace('\\', '/').TrimStart('/');
        }
    }
}
