using System;
using System.Collections.Generic;
using GarviVo.Entity;
using IPhoneConnector;

namespace GarviVo.ZenteVanDevice.FileSystems
{
    /// <summary>
    /// An iPhone's media partition over its AFC connection (IPhoneConnector.IPhone).
    /// </summary>
    public class IPhoneFileSystem : DeviceFileSystem
    {
        public IPhone Phone { get; set; }

        public IPhoneFileSystem()
        {
        }

        public IPhoneFileSystem(IPhone phone)
        {
            Phone = phone;
        }

        public IPhoneFileSystem Clone()
        {
            return new IPhoneFileSystem(Phone) { ZenteVan = ZenteVan };
        }

        public override string DriveLetter
        {
            get { return "/"; }
        }

        protected override bool IsIos
        {
            get { return true; }
        }

        public override object GetProvider()
        {
            return Phone;
        }

        public override IDeviceInfo QueryDeviceInfo(ZenteVan zenteVan)
        {
            return new IPhoneDeviceInfo(Phone);
        }

        public override DeviceFileSystem GetDevice()
        {
            List<DeviceFileSystem> all = GetAllDevices();
            return all.Count > 0 ? all[0] : null;
        }

        public override List<DeviceFileSystem> GetAllDevices()
        {
            List<DeviceFileSystem> list = new List<DeviceFileSystem>();
            IntPtr handle = AppleMobileDeviceAPI.AMDeviceCopyAttachedDevice();
            if (handle != IntPtr.Zero)
            {
                IPhone phone = new IPhone(handle);
                if (phone.IsConnected)
                {
                    list.Add(new IPhoneFileSystem(phone));
                }
            }
            return list;
        }

        private string DevicePath(string path)
        {
            return (path ?? "").Replace('\\', '/');
        }

        public override bool FileExists(string path)
        {
            IPhoneFileInfo info = Phone?.GetFileInfo(DevicePath(path));
            return info != null && info.Type != FileType.Folder;
        }

        public override bool DirectoryExists(string path)
        {
            return Phone != null && Phone.IsDirectory(DevicePath(path));
        }

        public override bool CreateDirectory(string path)
        {
            return Phone != null && Phone.CreateDirectory(DevicePath(path));
        }

        public override bool DeleteFile(string path)
        {
            return Phone != null && Phone.DeleteFile(DevicePath(path));
        }

        public override bool DeleteItem(string path)
        {
            return Phone != null && Phone.DeleteItem(DevicePath(path));
        }

        public override bool Rename(string oldPath, string newPath)
        {
            return Phone != null && Phone.Rename(DevicePath(oldPath), DevicePath(newPath));
        }

        public override long GetFileLength(string path)
        {
            return Phone == null ? 0 : Phone.GetFileSize(DevicePath(path));
        }

        public override bool CopyFileFromDevice(string devicePath, string localPath)
        {
            if (Phone == null)
            {
                return false;
            }
            IPhoneConnector.FileCopyProgressHandler progress = (length, copied, chunk) => OnFileCopyProgress(length, copied, chunk);
            Phone.FileCopyProgress += progress;
            try
            {
                return Phone.CopyFileFromDevice(DevicePath(devicePath), localPath);
            }
            finally
            {
                Phone.FileCopyProgress -= progress;
            }
        }

        public override bool CopyFileToDevice(string localPath, string devicePath)
        {
            if (Phone == null)
            {
                return false;
            }
            IPhoneConnector.FileCopyProgressHandler progress = (length, copied, chunk) => OnFileCopyProgress(length, copied, chunk);
            Phone.FileCopyProgress += progress;
            try
            {
                return Phone.CopyFileToDevice(localPath, DevicePath(devicePath));
            }
            finally
            {
                Phone.FileCopyProgress -= progress;
            }
        }

        public override bool CopyFile(string sourcePath, string targetPath)
        {
            return Phone != null && Phone.CopyFile(DevicePath(sourcePath), DevicePath(targetPath));
        }

        public override System.IO.Stream OpenFile(string path, System.IO.FileAccess access)
        {
            OpenMode mode = access == System.IO.FileAccess.Read ? OpenMode.Read : (access == System.IO.FileAccess.Write ? OpenMode.WriteNew : OpenMode.ReadWrite);
            return new IPhoneFile(Phone, DevicePath(path), mode);
        }

        public override List<FileInfoEntity> GetAllFiles(string path)
        {
            return Items(path, false);
        }

        public override List<FileInfoEntity> GetAllFolders(string path)
        {
            return Items(path, true);
        }

        private List<FileInfoEntity> Items(string path, bool folders)
        {
            List<FileInfoEntity> list = new List<FileInfoEntity>();
            if (Phone == null)
            {
                return list;
            }
            foreach (IPhoneFileInfo info in Phone.GetItemsInDirectory(DevicePath(path)))
            {
                if ((info.Type == FileType.Folder) == folders)
                {
                    list.Add(new FileInfoEntity { FileName = info.Name, FilePath = info.Path, ByteLenth = info.Size, FileSize = info.FileSize, LastEditedTime = info.LastEdited.ToString() });
                }
            }
            return list;
        }

        public override void Eject()
        {
            Phone?.DeviceDisconnect();
        }
    }
}
