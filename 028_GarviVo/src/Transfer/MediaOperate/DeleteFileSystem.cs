/*
 * Deletes a list of paths from a device file system, chosen in the constructor as either the
 * jailbroken or the normal one. Each path is tested as a directory first and then as a file.
 * Directories are listed through the IPhone provider and emptied depth-first before being removed,
 * and removed items raise a progress message with their name.
 */
using GarviVo.CPod;
using GarviVo.ZenteVanDevice.FileSystems;
using IPhoneConnector;
using System.Collections.Generic;
using System.Linq;
using ToolsHelper.SysLog;

namespace GarviVo.Transfer.MediaOperate
{
    public class DeleteFileSystem : AbstractProcedure
    {
        private DeviceFileSystem FileSystem;
        private IPhone iphone;

        List<string> deleteFileList;

        public DeleteFileSystem(string identify, List<string> deleteFileList, bool IsJailbreaked)
        {
            this.pod = (ZenteVan)CIPodManager.getInstence().GetCIPodByKey(identify);
            this.deleteFileList = deleteFileList;

            if (pod != null)
            {
                this.FileSystem = IsJailbreaked ? pod.JailbreakFileSystem : pod.FileSystem;
            }

            if (this.FileSystem != null)
            {
                // The provider is cast to IPhone, so folder listing, file info and folder removal
                // go through that object, while files go through FileSystem.
                this.iphone = this.FileSystem.GetProvider() != null ? (IPhone)this.FileSystem.GetProvider() : null;
            }
        }


        protected override bool InitProcedure()
        {

            // Only pod is checked here; a null FileSystem still lets the procedure start, and
            // DoProcedure then does nothing.
            if (pod != null)
            {
                OnProcedureMessageEvent("MSG_Delete_Progress_Message", null);
                return true;
            }
            else
            {
                OnProcedureCompeleteEvent("MSG_COM_Detect_Data");
                LogMessager.WriteInfo("Deletint init failed.");
                return false;
            }
        }

        protected override void DoProcedure()
        {
            // The completion event below is raised only on this path; with no file system or an
            // empty list the procedure ends without one.
            if (FileSystem != null && deleteFileList != null && deleteFileList.Count() > 0)
            {
                foreach (string toDelItem in deleteFileList)
                {
                    // A path that is neither an existing directory nor an existing file is skipped
                    // without a message.
                    if (FileSystem.DirectoryExists(toDelItem))
                    {
                        DeleteFolder(toDelItem);
                    }
                    else if (FileSystem.FileExists(toDelItem))
                    {
                        DeleteFile(toDelItem);
                    }
                }

                OnProcedureCompeleteEvent("MSG_COM_Completed");
            }
        }

        private void DeleteFolder(string delPath)
        {
            // threadBreak is checked only on entry, so once a folder's file pass has begun it runs
            // to the end; a stop takes effect at the next subfolder or list entry.
            if (!threadBreak)
            {
                // The listing is taken once and used for both passes: first the files in this
                // folder, then each subfolder by recursion, and only then the folder itself, which
                // by that point holds nothing.
                List<IPhoneFileInfo> fileListInDelDirectory = null;
                if (iphone != null)
                {
                    fileListInDelDirectory = iphone.GetItemsInDirectory(delPath);
                }

                //delete all files
                foreach (IPhoneFileInfo tmpFileInfo in fileListInDelDirectory)
                {
                    if (tmpFileInfo.Type == FileType.File)
                    {
                        OnProcedureMessageEvent("MSG_iBook_Delete", tmpFileInfo.Name);
                        FileSystem.DeleteItem(tmpFileInfo.Path);
                    }
                }
                //delete sub folders recursively
                foreach (IPhoneFileInfo tmpFileInfo in fileListInDelDirectory)
                {
                    if (tmpFileInfo.Type == FileType.Folder)
                    {
                        DeleteFolder(tmpFileInfo.Path);
                    }
                }

                //delete empty folder
                if (iphone != null)
                {
                    IPhoneFileInfo delInfo = iphone.GetFileInfo(delPath);
                    OnProcedureMessageEvent("MSG_iBook_Delete", delInfo.Name);
                }
                iphone.DeleteFolder(iphone.FullPath("/", delPath));
            }
        }

        private void DeleteFile(string delPath)
        {
            if (!threadBreak)
            {
                if (iphone != null)
                {
                    // The name is fetched before the file is deleted, while its info can still be
                    // read.
                    IPhoneFileInfo delInfo = iphone.GetFileInfo(delPath);
                    OnProcedureMessageEvent("MSG_iBook_Delete", delInfo.Name);
                }
                FileSystem.DeleteFile(delPath);
            }
        }
    }
}
