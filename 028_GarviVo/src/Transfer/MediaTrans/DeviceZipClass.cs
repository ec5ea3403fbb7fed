/*
 * Zips a folder from the device into a local archive and unpacks a local archive onto the device,
 * streaming bytes through IPhoneFile handles on the ZenteVan's phone. CompressDeviceFolderFiles
 * lists the folder's item paths, opens a ZipOutputStream held in a field, and has
 * CompressSingleFile write each file as an entry named relative to the folder.
 * DecompressFileToDevice opens a ZipInputStream field that DecompressZipedFile walks entry by
 * entry, and DecompressSingleFile copies the current entry's bytes to a device file. Because the
 * streams are fields, one instance should run one operation at a time.
 */
using System.Collections.Generic;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using IPhoneConnector;
using System.IO;
using System;
using ToolsHelper.SysLog;

namespace GarviVo.Transfer.MediaTrans
{
    public class DeviceZipClass
    {
        Crc32 crc = new Crc32();
        private ZenteVan _zentevan;
        private ZipOutputStream _zipOutputStream;
        /// <summary>
        /// Number of leading characters cut from each device path to form the entry name; set per
        /// compress call.
        /// </summary>
        private int _zipedTopFolderIndex;
        private ZipInputStream _zipInputStream;
        private int fileCopiedCount;
        /// <summary>
        /// 用于获取指定文件夹下的所有文件
        /// </summary>
        private List<IPhoneFileInfo> _iphoneFileList = new List<IPhoneFileInfo>();

        /// <summary>
        /// Raised with the device path just before that file's entry is written.
        /// </summary>
        public delegate void StartCompressFileHandler(string fileFullName);

        public event StartCompressFileHandler CompressFileEvent;

        /// <summary>
        /// Receives the file's total length and the bytes moved in the last chunk.
        /// </summary>
        public delegate void FileProcessValueHandler(long fileLength, int byteCopy);

        public event FileProcessValueHandler FileProcessValueEvent;

        public delegate void StartDecompressFileHandler(string fileFullName);

        public event StartDecompressFileHandler DecompressFileEvent;

        public DeviceZipClass(ZenteVan zentevan)
        {
            _zentevan = zentevan;
        }

        /// <summary>
        /// Files that failed to open (_openState non-zero) or are empty get no entry. The entry
        /// name drops the folder prefix, e.g. "/Books/a/b.epub" with index 7 becomes "a/b.epub".
        /// Buffer size depends on file length: above 512000 bytes it is 512000, from 102401 to
        /// 512000 it is 102400, and otherwise 50240.
        /// </summary>
        private void CompressSingleFile(string iphoneFileName, string zipedFileName)
        {
            using (IPhoneFile sourceFile = new IPhoneFile(_zentevan.iPhoneObject, iphoneFileName, OpenMode.Read))
            {
                if (sourceFile._openState == 0 && sourceFile.Length > 0)
                {
                    #region 输出正在压缩文件名

                    if (CompressFileEvent != null)
                    {
                        CompressFileEvent(iphoneFileName);
                    }

                    #endregion 输出正在压缩文件名

                    ZipEntry entry = new ZipEntry(iphoneFileName.Substring(_zipedTopFolderIndex, iphoneFileName.Length - _zipedTopFolderIndex));
                    entry.DateTime = DateTime.Now;
                    entry.Size = sourceFile.Length;
                    _zipOutputStream.PutNextEntry(entry);
                    entry = null;

                    byte[] buffer = null;
                    if (sourceFile.Length > 512000)
                    {
                        buffer = new byte[512000];
                    }
                    else if (sourceFile.Length <= 512000 && sourceFile.Length > 102400)
                    {
                        buffer = new byte[102400];
                    }
                    else if (sourceFile.Length <= 102400)
                    {
                        buffer = new byte[50240];
                    }

                    int sizeCopy;
                    while (true)
                    {
                        buffer.Initialize();
                        sizeCopy = sourceFile.Read(buffer, 0, buffer.Length);
                        if (sizeCopy > 0)
                        {
                            _zipOutputStream.Write(buffer, 0, sizeCopy);

                            if (FileProcessValueEvent != null)
                            {
                                FileProcessValueEvent(sourceFile.Length, sizeCopy);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    // This extra call always passes the final sizeCopy of 0, so subscribers see
                    // one zero-byte report per file.
                    if (FileProcessValueEvent != null)
                    {
                        FileProcessValueEvent(sourceFile.Length, sizeCopy);
                    }
                    sourceFile.Close();
                    sourceFile.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns without creating an archive when the connection, phone or either path is
        /// missing, or when the folder has no items. File.Open with FileMode.Create overwrites any
        /// existing archive. Finish writes the zip directory before the stream is closed.
        /// </summary>
        public void CompressDeviceFolderFiles(string sourcePath, string zipedFileName)
        {
            fileCopiedCount = 0;
            if (_zentevan == null) { return; }
            IPhone _iphone = _zentevan.iPhoneObject;
            if (_iphone == null) { return; }
            if (string.IsNullOrEmpty(sourcePath) || string.IsNullOrEmpty(zipedFileName))
            {
                LogMessager.WriteInfo("compress books path is null");
                return;
            }
            #region 压缩文件夹

            System.Collections.Generic.List<string> fileList = new System.Collections.Generic.List<string>();
            _iphone.GetItemPaths(sourcePath, ref fileList);
            if (fileList != null && fileList.Count > 0)
            {
                // The "+ 1" skips the '/' that follows sourcePath in each returned item path. For
                // sourcePath "/Books" (6 characters), the first 7 characters are cut from every
                // path.
                _zipedTopFolderIndex = sourcePath.Length + 1;
                //调用文件压缩的封装
                Stream zipFileStream = File.Open(zipedFileName, FileMode.Create);
                _zipOutputStream = new ZipOutputStream(zipFileStream);

                for (int i = 0; i < fileList.Count; i++)
                {
                    CompressSingleFile(fileList[i], zipedFileName);
                }
                _zipOutputStream.Finish();
                _zipOutputStream.Close();
            }
            else
            {
                LogMessager.WriteInfo("Not find files. stop compress!");
            }

            #endregion 压缩文件夹
        }

        /// <summary>
        /// 解压文件到device
        /// </summary>
        /// <param name="decompressFolderName">解压文件夹名称</param>
        /// <param name="unZipedFileName">被解压文件</param>
        public void DecompressFileToDevice(string decompressFolderName, string unZipedFileName)
        {
            // A missing archive throws, an empty one is ignored, and IOExceptions raised while
            // unpacking are logged rather than rethrown.
            if (!File.Exists(unZipedFileName))
            {
                throw new ArgumentException("decompress file not exist" + unZipedFileName);
            }
            FileInfo fileInfo = new FileInfo(unZipedFileName);
            if (fileInfo.Length > 0)
            {
                try
                {
                    //创建解压文件输入流
                    _zipInputStream = new ZipInputStream(File.OpenRead(unZipedFileName));
                    DecompressZipedFile(decompressFolderName);
                    _zipInputStream.Close();
                }
                catch (IOException e)
                {
                    LogMessager.WriteInfo("decompress file to device fail" + e.ToString());
                }
            }
        }

        /// <summary>
        /// 解压到设备
        /// </summary>
        /// <param name="decompressFolderName"></param>
        private void DecompressZipedFile(string decompressFolderName)
        {
            //获取压缩包内文件实例
            ZipEntry nxtEntry = _zipInputStream.GetNextEntry();
            //如果设备根目录下不存在指定解压文件夹，则创建解压文件夹
            if (!_zentevan.iPhoneObject.ItemExists(decompressFolderName))
            {
                // The target folder is created on the device before any entry is written.
                _zentevan.iPhoneObject.CreateDirectory(decompressFolderName);
            }
            //如果实例在压缩文件中获取的“下一文件”确实存在
            while (nxtEntry != null)
            {
                //跳过指向解压目录之外的条目
                if (!IsEntryNameInsideFolder(nxtEntry.Name))
                {
                    LogMessager.WriteInfo("skip zip entry outside decompress folder:" + nxtEntry.Name);
                    nxtEntry = _zipInputStream.GetNextEntry();
                    continue;
                }
                //获取相对路径
                string entryPath = Path.GetDirectoryName(nxtEntry.Name);
                //相对于设备指定解压根目录的完整的相对路径
                string deviceFullFilePath = decompressFolderName + "/" + entryPath.Replace("\\", "/");
                //如果相对的完整路径不存在，创建相对路径
                if (!_zentevan.iPhoneObject.ItemExists(deviceFullFilePath))
                {
                    // Each entry's directory is created first, e.g. entry "x/y.txt" under "/Books"
                    // creates "/Books/x" and then writes "/Books/x/y.txt".
                    _zentevan.iPhoneObject.CreateDirectory(deviceFullFilePath);
                }
                //获取文件名称
                string entryFileName = Path.GetFileName(nxtEntry.Name);
                //获取文件相对于设备指定解压根目录的完整路径
                string deviceFullFileName = deviceFullFilePath + "/" + entryFileName;
                //解压单个文件
                DecompressSingleFile(deviceFullFileName);
                //压缩文件实例获取下一文件
                nxtEntry = _zipInputStream.GetNextEntry();
            }
        }

        /// <summary>
        /// 判断压缩条目名称是否位于解压目录之内
        /// </summary>
        /// <param name="entryName"></param>
        private static bool IsEntryNameInsideFolder(string entryName)
        {
            // Splits on both separators and rejects the name if any trimmed segment is "..", e.g.
            // "a/../b"; null is rejected too.
            if (entryName == null) { return false; }
            foreach (string segment in entryName.Split('/', '\\'))
            {
                if (segment.Trim() == "..") { return false; }
            }
            return true;
        }

        /// <summary>
        /// 解压单个文件
        /// </summary>
        /// <param name="deviceFullFileName"></param>
        private void DecompressSingleFile(string deviceFullFileName)
        {
            // Reads the current entry in 2048-byte chunks; Read returns 0 at the end of that
            // entry, which ends the loop.
            using (IPhoneFile iphoneFile = new IPhoneFile(_zentevan.iPhoneObject, deviceFullFileName, OpenMode.Write))
            {
                byte[] data = new byte[2048];
                while (true)
                {
                    int readCount = 0;
                    try
                    {
                        readCount = _zipInputStream.Read(data, 0, data.Length);
                        if (readCount > 0)
                        {
                            iphoneFile.Write(data, 0, readCount);
                        }
                        else
                        {
                            break;
                        }
                    }
                    catch (IOException e)
                    {
                        // An IOException ends this file only; DecompressZipedFile continues with
                        // the next entry.
                        LogMessager.WriteInfo("Decompress error:" + e.ToString());
                        break;
                    }
                }
            }
        }
    }
}
