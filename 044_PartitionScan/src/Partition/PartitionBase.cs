// Stands in for the partition scan engine's recovery (raw reads of a card's file system): it
// copies the chosen files that the card's file system still lists into the save folder.
using PartitionScan.Model.PartitionData;
using PartitionScan.Model.Recover;
using System;
using System.Collections.Generic;
using System.IO;
using Utilities.ThreadOperation;

namespace PartitionScan.Partition
{
    /// <summary>
    /// One partition (a drive) to recover files from. Stop with SkipThread.
    /// </summary>
    public class PartitionBase : ThreadControl
    {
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
        /// Writes every file under root into saveFolder (a folder keeps its name), then reports
        /// the counts; runs on the calling thread.
        /// </summary>
        public void Recover(FileItem root, string saveFolder)
        {
            var files = new List<KeyValuePair<FileItem, string>>();
            foreach (var item in root.Child)
            {
                Collect(item, saveFolder, files);
            }
            int success = 0;
            for (int i = 0; i < files.Count; i++)
            {
                CheckThread();
                if (IsSkip)
                {
                    break;
                }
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
