// Stands in for the partition scan engine's disk watcher (a removable-disk driver): removable
// drives come from DriveInfo, checked every two seconds while someone listens.
using PartitionScan.Model;
using PartitionScan.Partition;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace PartitionScan.Utilities
{
    /// <summary>
    /// The memory cards (removable drives) on this computer, and their comings and goings.
    /// </summary>
    public class PartitionTool
    {
        public static PartitionTool Instance { get; } = new PartitionTool();

        private readonly object _lock = new object();
        private List<RemovableDisk> _disks = new List<RemovableDisk>();
        private Action<RemovableDisk> _availableDiskChanged;
        private Timer _timer;

        /// <summary>
        /// The removable drives found (ready or not).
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
        /// A drive came (ADD) or went (REMOVE); raised on a worker thread.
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
                        Refresh();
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
        /// The partition on the drive with this root, or null when it is not a ready drive.
        /// </summary>
        public PartitionBase CreatePartitionClass(string diskLetter)
        {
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
            }).ToList();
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
