// Stands in for the PartitionScan engine's PartitionTool (the partition scan of SD cards and disks is not rebuilt).
using Core.PartitionScan.Enum;
using PartitionScan.Model;
using PartitionScan.Partition;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;

namespace PartitionScan.Utilities
{
    public class PartitionTool
    {
        private static readonly object _lock = new object();
        private static PartitionTool _instance;

        public static PartitionTool Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new PartitionTool();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Prepares the engine's file filter at start; without the engine there is no scan to filter.
        /// </summary>
        public void GetFileFilter()
        {
        }

        private static readonly Dictionary<FileType, string[]> _extensions = new Dictionary<FileType, string[]>
        {
            { FileType.Image, new[] { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".heic" } },
            { FileType.Audio, new[] { ".mp3", ".m4a", ".aac", ".amr", ".wav", ".ogg", ".opus", ".flac" } },
            { FileType.Video, new[] { ".mp4", ".3gp", ".mkv", ".avi", ".mov", ".webm" } },
            { FileType.Document, new[] { ".pdf", ".doc", ".docx", ".xls", ".xlsx", ".ppt", ".pptx", ".txt", ".csv", ".vcf" } }
        };

        /// <summary>
        /// The kind of file an extension (".jpg", "jpg") names; Unknown for any other.
        /// </summary>
        public FileType MatchFileCategory(string extension)
        {
            string ext = "." + (extension ?? "").TrimStart('.').ToLowerInvariant();
            foreach (var item in _extensions)
            {
                if (item.Value.Contains(ext))
                {
                    return item.Key;
                }
            }
            return FileType.Unknown;
        }

        /// <summary>
        /// Folders taken as cards too, ';' between them (app setting "PartitionScan.CardFolders"), so
        /// the job runs where no card reader is; a card's name is its folder's name.
        /// </summary>
        public static string CardFolders { get; set; } = ConfigurationManager.AppSettings["PartitionScan.CardFolders"];

        private static string[] CardFolderList
        {
            get { return (CardFolders ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries); }
        }

        private List<RemovableDisk> _disks = new List<RemovableDisk>();
        private Action<RemovableDisk> _availableDiskChanged;
        private Timer _timer;

        /// <summary>
        /// The removable drives (memory cards in readers) found, ready or not, read from DriveInfo,
        /// then the card folders.
        /// </summary>
        public List<RemovableDisk> ConnectedDisk
        {
            get
            {
                Refresh();
                lock (_lock)
                {
                    return _disks.ToList();
                }
            }
        }

        /// <summary>
        /// True when a removable drive is ready to be read.
        /// </summary>
        public bool IsHasDriver
        {
            get { return ConnectedDisk.Any(p => p.IsAvailable); }
        }

        /// <summary>
        /// A drive came (ADD) or went (REMOVE), raised on a worker thread; while anyone listens the
        /// drives are read every two seconds.
        /// </summary>
        public event Action<RemovableDisk> AvailableDiskChanged
        {
            add
            {
                lock (_lock)
                {
                    _availableDiskChanged += value;
                    if (_timer == null)
                    {
                        _timer = new Timer(_ => Refresh(), null, 2000, 2000);
                    }
                }
            }
            remove
            {
                lock (_lock)
                {
                    _availableDiskChanged -= value;
                    if (_availableDiskChanged == null && _timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }
                }
            }
        }

        /// <summary>
        /// The partition on the drive or card folder with this root, or null when it is not a ready one.
        /// </summary>
        public PartitionBase CreatePartitionClass(string diskLetter)
        {
            if (CardFolderList.Contains(diskLetter) && Directory.Exists(diskLetter))
            {
                return new PartitionBase(diskLetter);
            }
            var drive = DriveInfo.GetDrives().FirstOrDefault(p => string.Equals(p.Name, diskLetter, StringComparison.OrdinalIgnoreCase));
            if (drive == null || !drive.IsReady)
            {
                return null;
            }
            return new PartitionBase(drive.Name);
        }

        /// <summary>
        /// Reads the drives again and raises the change event for each one that came or went.
        /// </summary>
        private void Refresh()
        {
            var now = DriveInfo.GetDrives().Where(p => p.DriveType == DriveType.Removable).Select(p =>
            {
                bool ready = p.IsReady;
                return new RemovableDisk
                {
                    DiskLetter = p.Name,
                    DiskName = ready && !string.IsNullOrEmpty(p.VolumeLabel) ? p.VolumeLabel : p.Name,
                    IsAvailable = ready,
                    ChangeType = DiskStatusType.ADD
                };
            }).Concat(CardFolderList.Select(p => new RemovableDisk
            {
                DiskLetter = p,
                DiskName = Path.GetFileName(p.TrimEnd('\\', '/')),
                IsAvailable = Directory.Exists(p),
                ChangeType = DiskStatusType.ADD
            })).ToList();
            List<RemovableDisk> changes;
            Action<RemovableDisk> handler;
            lock (_lock)
            {
                changes = now.Where(p => p.IsAvailable && !_disks.Any(q => q.IsAvailable && q.DiskLetter == p.DiskLetter)).ToList();
                foreach (var gone in _disks.Where(p => p.IsAvailable && !now.Any(q => q.IsAvailable && q.DiskLetter == p.DiskLetter)))
                {
                    changes.Add(new RemovableDisk { DiskLetter = gone.DiskLetter, DiskName = gone.DiskName, IsAvailable = false, ChangeType = DiskStatusType.REMOVE });
                }
                _disks = now;
                handler = _availableDiskChanged;
            }
            foreach (var change in changes)
            {
                handler?.Invoke(change);
            }
        }
    }
}
