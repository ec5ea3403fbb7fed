// Stands in for the PartitionScan engine's partition (raw reads of a card's file system): recovery
// copies the chosen files that the card's file system still lists into the save folder.
using Core.PartitionScan.Enum;
using PartitionScan.Model.PartitionData;
using PartitionScan.Model.Recover;
using PartitionScan.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PartitionScan.Partition
{
    /// <summary>
    /// One partition (a drive) to recover files from.
    /// </summary>
    public class PartitionBase
    {
        private volatile bool _isSkip;

        public PartitionBase(string diskLetter)
        {
            DiskLetter = diskLetter;
        }

        /// <summary>
        /// The drive's root, e.g. "E:\".
        /// </summary>
        public string DiskLetter { get; }

        /// <summary>
        /// Percent done, 0 to 100.
        /// </summary>
        public event Action<double> RecoverProgress;

        public event Action<RecoverySignleFile> RecoverSignleFile;

        public event Action<RecoverResult> RecoveryFinished;

        /// <summary>
        /// Asks callBack (none means yes) and, when it answers true, stops the running recovery
        /// after the file being written.
        /// </summary>
        public void SkipThread(Func<bool> callBack)
        {
            if (callBack == null || callBack())
            {
                _isSkip = true;
            }
        }

        /// <summary>
        /// The files of known kinds (by extension) the partition's file system lists, as a root of
        /// folders and files (the engine also finds deleted entries in the raw data; this stand-in
        /// does not).
        /// </summary>
        public FileItem Scan()
        {
            var root = new FileItem { IsRoot = true, Path = DiskLetter };
            AddChildren(root);
            return root;
        }

        private static void AddChildren(FileItem folder)
        {
            try
            {
                foreach (string path in Directory.GetDirectories(folder.Path))
                {
                    var child = new FileItem { Path = path };
                    AddChildren(child);
                    if (child.Child.Count > 0)
                    {
                        folder.Child.Add(child);
                    }
                }
                foreach (string path in Directory.GetFiles(folder.Path).Where(p => PartitionTool.Instance.MatchFileCategory(Path.GetExtension(p)) != FileType.Unknown))
                {
                    folder.Child.Add(new FileItem { Path = path });
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
            }
        }

        /// <summary>
        /// Writes every file under root into saveFolder (a folder keeps its name), then reports the
        /// counts; runs on the calling thread.
        /// </summary>
        public void Recover(FileItem root, string saveFolder)
        {
            _isSkip = false;
            var files = new List<KeyValuePair<FileItem, string>>();
            foreach (var item in root.Child)
            {
                Collect(item, saveFolder, files);
            }
            int success = 0;
            for (int i = 0; i < files.Count && !_isSkip; i++)
            {
                var file = new RecoverySignleFile { SourcePath = files[i].Key.Path, SavePath = files[i].Value };
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(file.SavePath));
                    File.Copy(file.SourcePath, file.SavePath, true);
                    file.IsSuccess = true;
                    success++;
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
                {
                    file.IsSuccess = false;
                }
                RecoverSignleFile?.Invoke(file);
                RecoverProgress?.Invoke((i + 1) * 100.0 / files.Count);
            }
            RecoveryFinished?.Invoke(new RecoverResult
            {
                successCount = success,
                failedCount = files.Count - success,
                resultType = success == 0 ? RecoverResultType.Nofile : success < files.Count ? RecoverResultType.Partial : RecoverResultType.Success
            });
        }

        private static void Collect(FileItem item, string folder, List<KeyValuePair<FileItem, string>> files)
        {
            string target = Path.Combine(folder, Path.GetFileName(item.Path.TrimEnd('\\', '/')));
            if (item.Child.Count == 0)
            {
                files.Add(new KeyValuePair<FileItem, string>(item, target));
                return;
            }
            foreach (var child in item.Child)
            {
                Collect(child, target, files);
            }
        }
    }
}
