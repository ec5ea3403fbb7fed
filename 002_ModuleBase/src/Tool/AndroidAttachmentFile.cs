/*
 * Tree of files and folders from an Android attachment listing, in which each node holds its
 * children and a relative path. GetDirectory searches the tree depth first for a node by path. The
 * GetFiles overloads collect only plain-file nodes, either from a whole subtree or from the
 * folders that match given paths. Paths are matched by comparing the string hash codes of
 * RelativePath and the requested path.
 */
using System.Collections.Generic;

namespace Module.Base.Tool
{
    public class AndroidAttachmentFile
    {
        public bool IsDirectory { get; set; }
        public string FileName { get; set; }
        public AndroidAttachmentFile Parent { get; set; }
        public List<AndroidAttachmentFile> Child { get; private set; }
        public string RelativePath { get; set; }
        public int RelativePathHashCode
        {
            get
            {
                // Throws if RelativePath has been set to null. The constructor starts it as an
                // empty string.
                return this.RelativePath.GetHashCode();
            }
        }

       

        public AndroidAttachmentFile()
        {
            this.Child = new List<AndroidAttachmentFile>();
            this.RelativePath = "";
        }


        public AndroidAttachmentFile GetDirectory(string relativePath)
        {
            // Checks this node before its children, so a fresh root matches an empty path. Returns
            // null when no node in the subtree matches.
            if(this.RelativePathHashCode == relativePath.GetHashCode())
            {
                return this;
            }
            AndroidAttachmentFile result = null;
            foreach(AndroidAttachmentFile androidAttachmentFile in Child)
            {
                result = androidAttachmentFile.GetDirectory(relativePath);
                if (result != null)
                    break;
            }
            return result;
        }

        public List<AndroidAttachmentFile> GetFiles(List<string> relativePaths)
        {
            List<AndroidAttachmentFile> results = new List<AndroidAttachmentFile>();
            relativePaths.ForEach(p => results.AddRange(this.GetFiles(p)));

            return results;
        }
        
        public List<AndroidAttachmentFile> GetFiles(string relativePath)
        {
            List<AndroidAttachmentFile> results = new List<AndroidAttachmentFile>();
          
            // Only directory children are examined. When one matches, its whole subtree is added
            // and the loop stops, so later siblings are not searched. Otherwise the search
            // continues inside that directory. Example: root → dir 'a' → file 'f' with the path
            // 'a' gives [f].
            foreach (AndroidAttachmentFile androidAttachmentFile in Child)
            {
                if (androidAttachmentFile.IsDirectory==true)
                {
                    if(androidAttachmentFile.RelativePathHashCode==relativePath.GetHashCode())
                    {
                        results.AddRange(androidAttachmentFile.GetFiles());
                        break;
                    }
                    results.AddRange( androidAttachmentFile.GetFiles(relativePath));
                }
            }
            return results;
        }

        public List<AndroidAttachmentFile> GetFiles()
        {
            List<AndroidAttachmentFile> results = new List<AndroidAttachmentFile>();
            foreach (AndroidAttachmentFile androidAttachmentFile in Child)
            {
                if (androidAttachmentFile.IsDirectory==true)
                {
                    results.AddRange(androidAttachmentFile.GetFiles());
                }
                else
                {
                    results.Add(androidAttachmentFile);
                }
            }
            return results;
        }


    }
}
