using System.Collections.Generic;
using System.IO;
using GarviVo.Entity;

namespace GarviVo.ZenteVanDevice.FileSystems
{
    /// <summary>
    /// A player that mounts as a drive: its files are the drive's files. Such players are only
    /// found by their drive (GetDeviceByDrive), never by a device query.
    /// </summary>
    public class StandardFileSystem : DeviceFileSystem
    {
        private readonly string _drive;

        public StandardFileSystem()
        {
        }

        private StandardFileSystem(string drive)
        {
            _drive = drive;
        }

        public override string DriveLetter
        {
            get { return _drive; }
        }

        /// <summary>
        /// The drive's file system when it holds a player's control folder, else null.
        /// </summary>
        public DeviceFileSystem GetDeviceByDrive(DriveInfo drive)
        {
            string root = drive.RootDirectory.FullName;
            return Directory.Exists(Path.Combine(root, "iPod_Control")) ? new StandardFileSystem(root) : null;
        }

        public override object GetProvider()
        {
            return null;
        }

        /// <summary>
        /// Mounted players are not queried for device details here.
        /// </summary>
        public override IDeviceInfo QueryDeviceInfo(ZenteVan zenteVan)
        {
            throw new GarviVo.Exceptions.UnsupportedZenteVanException("E508001");
        }

        public override DeviceFileSystem GetDevice()
        {
            return null;
        }

        public override List<DeviceFileSystem> GetAllDevices()
        {
            return new List<DeviceFileSystem>();
        }

        private string Local(string path)
        {
            string p = (path ?? "").Replace('/', Path.DirectorySeparatorChar).Replace('\\', Path.DirectorySeparatorChar);
            return Path.IsPathRooted(p) && p.StartsWith(_drive ?? "") ? p : Path.Combine(_drive ?? "", p.TrimStart(Path.DirectorySeparatorChar));
        }

        public override bool FileExists(string path) { return File.Exists(Local(path)); }

        public override bool DirectoryExists(string path) { return Directory.Exists(Local(path)); }

        public override bool CreateDirectory(string path) { Directory.CreateDirectory(Local(path)); return true; }

        public override bool DeleteFile(string path)
        {
            if (!File.Exists(Local(path))) return false;
            File.Delete(Local(path));
            return true;
        }

        public override bool DeleteItem(string path)
        {
            if (Directory.Exists(Local(path)))
            {
                Directory.Delete(Local(path), true);
                return true;
            }
            return DeleteFile(path);
        }

        public override bool Rename(string oldPath, string newPath)
        {
            if (!File.Exists(Local(oldPath))) return false;
            File.Move(Local(oldPath), Local(newPath));
            return true;
        }

        public override long GetFileLength(string path) { return File.Exists(Local(path)) ? new FileInfo(Local(path)).Length : 0; }

        public override bool CopyFileFromDevice(string devicePath, string localPath) { return Copy(Local(devicePath), localPath); }

        public override bool CopyFileToDevice(string localPath, string devicePath) { return Copy(localPath, Local(devicePath)); }

        public override bool CopyFile(string sourcePath, string targetPath) { return Copy(Local(sourcePath), Local(targetPath)); }

        public override Stream OpenFile(string path, FileAccess access)
        {
            return new FileStream(Local(path), access == FileAccess.Read ? FileMode.Open : FileMode.OpenOrCreate, access);
        }

        private bool Copy(string source, string target)
        {
            if (!File.Exists(source)) return false;
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(source, target, true);
            long length = new FileInfo(target).Length;
            OnFileCopyProgress(length, length, (int)length);
            return true;
        }

        public override List<FileInfoEntity> GetAllFiles(string path)
        {
            List<FileInfoEntity> list = new List<FileInfoEntity>();
            if (Directory.Exists(Local(path)))
            {
                foreach (FileInfo f in new DirectoryInfo(Local(path)).GetFiles())
                    list.Add(new FileInfoEntity { FileName = f.Name, FilePath = f.FullName, ByteLenth = f.Length, LastEditedTime = f.LastWriteTime.ToString() });
            }
            return list;
        }

        public override List<FileInfoEntity> GetAllFolders(string path)
        {
            List<FileInfoEntity> list = new List<FileInfoEntity>();
            if (Directory.Exists(Local(path)))
            {
                foreach (DirectoryInfo d in new DirectoryInfo(Local(path)).GetDirectories())
                    list.Add(new FileInfoEntity { FileName = d.Name, FilePath = d.FullName, LastEditedTime = d.LastWriteTime.ToString() });
            }
            return list;
        }
    }
}
