/*
 * Describes what to restore: either a single file through FilePath, or a group of children, each
 * with its own FilePath, all sent to the parent's FolderName.
 */
using System.Collections.Generic;

namespace Service.Android.Restore
{
    public class FileData
    {
        public string FilePath { get; set; }
        public string FolderName { get; set; }

        private List<FileData> Childs;
        public FileData()
        {
            Childs = new List<FileData>();
        }
        public void AddChild(FileData child)
        {
            this.Childs.Add(child);
        }

        /// <summary>
        /// Returns the live list itself, so any change made through it also changes this FileData.
        /// </summary>
        public List<FileData> GetChilds()
        {
            return this.Childs;
        }
    }
}
