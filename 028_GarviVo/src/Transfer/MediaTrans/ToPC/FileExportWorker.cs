/*
 * Copies a list of items off the device, or between PC paths, without raising events; StartExport
 * picks the route by transfer type. Device items are tested first as a folder, which is compressed
 * to the target through DeviceZipClass, and then as a file, which is copied from the device file
 * system. PC items are streamed in 128 KiB chunks by CopyFilesOnPC.
 */
using GarviVo.Transfer.Entity;
using System.Collections.Generic;
using ToolsHelper.SysLog;
using GarviVo.Parsers.iTunesDB;
using System.IO;

namespace GarviVo.Transfer.MediaTrans.ToPC
{
    /// <summary>
    /// Event-free version of the export: results show up only in the log and in what StartExport
    /// returns, which is false when a device media item failed to export.
    /// </summary>
    public class FileExportWorker
    {
        ZenteVan _zenteVan;

        /// <summary>
        /// 128 KiB read and write chunk for PC-to-PC copies.
        /// </summary>
        private const int bufferBytesOnPc = 131072;

        List<FileTransInfo> _fileExportInfoList;
        public List<FileTransInfo> FileExportInfoList
        {
            get { return _fileExportInfoList; }
            set { _fileExportInfoList = value; }
        }

        /// <summary>
        /// Holds the list reference passed in; the list is not copied.
        /// </summary>
        public FileExportWorker(ZenteVan pod, List<FileTransInfo> exportFileList)
        {
            this._zenteVan = pod;
            this._fileExportInfoList = exportFileList;
        }

        public bool StartExport(TransTypeEnum transType)
        {

            // Only the media route reports failure; the app and iTunes routes, and any type not
            // listed, return true whatever happened.
            switch (transType)
            {
                case TransTypeEnum.ExportMedia:
                    return DeviceMediaToPC();
                case TransTypeEnum.ExportApp:
                    DeviceAppToPC();
                    break;
                case TransTypeEnum.ExportiTunes:
                    iTunesFileToPC();
                    break;
            }
            return true;
        }

        private bool DeviceMediaToPC()
        {
            if (_zenteVan == null)
            {
                LogMessager.WriteInfo("export zenteVan is null");
                return false;
            }
            // An empty or null list skips the loop and still returns true. An item that fails is
            // logged, the rest are still exported, and false is returned.
            bool result = true;
            if (_fileExportInfoList != null && _fileExportInfoList.Count > 0)
            {
                //iterator the item  exportfiletranInfo
                foreach (var exportItem in _fileExportInfoList)
                {
                    try
                    {
                        //if source path is dir,compress it as zip file
                        if (_zenteVan.FileSystem.DirectoryExists(exportItem.SourcePath))
                        {
                            DeviceZipClass devZip = new DeviceZipClass(_zenteVan);
                            devZip.CompressDeviceFolderFiles(exportItem.SourcePath, exportItem.TargetPath);
                        }
                        else if (_zenteVan.FileSystem.FileExists(exportItem.SourcePath))
                        {
                            // result &= keeps a false once any copy returns false; for three files
                            // where the second copy fails, result ends false and the third is
                            // still copied. Folder compression does not change result.
                            result &= _zenteVan.FileSystem.CopyFileFromDevice(exportItem.SourcePath, exportItem.TargetPath);
                        }
                        else
                        {
                            LogMessager.WriteInfo("file is miss---------" + exportItem.SourcePath);
                        }
                    }
                    catch (IOException ioEx)
                    {

                        // Only IOException is caught; other exception types leave StartExport.
                        LogMessager.WriteInfo("compress or copy device file exception" + ioEx.ToString());
                        result = false;
                    }
                }
            }

            // The list is dropped after a run, so a second StartExport without a new
            // FileExportInfoList exports nothing and returns true. The null-device return above
            // leaves the list in place.
            _fileExportInfoList = null;
            return result;

        }

        private void DeviceAppToPC()
        {
            return;
        }

        private void iTunesFileToPC()
        {
            //iterator the source file list
            if (_zenteVan == null)
            {
                LogMessager.WriteInfo("export zenteVan is null");
                return;
            }

            if (_fileExportInfoList != null && _fileExportInfoList.Count > 0)
            {
                try
                {
                    foreach (var exportItem in _fileExportInfoList)
                    {
                        // The source is checked on the PC, not the device. CopyFilesOnPC handles
                        // its own IOExceptions, so one failed copy does not stop the loop, and
                        // this route keeps its list afterwards.
                        if (File.Exists(exportItem.SourcePath))
                        {
                            CopyFilesOnPC(exportItem.SourcePath, exportItem.TargetPath);
                        }
                        else
                        {
                            LogMessager.WriteInfo("file is missing" + exportItem.SourcePath);
                        }
                    }
                }
                catch (IOException ex)
                {
                    LogMessager.WriteInfo("copy files on pc exception:" + ex.ToString());
                }

            }
        }

        /// <summary>
        /// Chunked copy: the target is overwritten; an IOException is logged, the partly written
        /// target deleted, and not passed on.
        /// </summary>
        private void CopyFilesOnPC(string sourcePath, string targetPath)
        {
            // Set only after File.Create succeeds, so if the source cannot be opened or the target
            // cannot be created, an existing target file is left alone.
            bool targetCreated = false;
            try
            {
                using (FileStream inStream = File.OpenRead(sourcePath))
                {
                    using (FileStream outstream = File.Create(targetPath))
                    {
                        targetCreated = true;
                        byte[] buffer = new byte[bufferBytesOnPc];
                        //read data into the buffer until the end of the file
                        while (true)
                        {
                            int bytesRead = inStream.Read(buffer, 0, buffer.Length);

                            // Read returns 0 only at the end of the stream, so a short read keeps
                            // the loop going and only the bytes actually read are written.
                            if (bytesRead <= 0)
                                break;

                            outstream.Write(buffer, 0, bytesRead);
                        }
                    }
                }
            }
            catch (IOException ex)
            {
                LogMessager.WriteInfo("copy files on PC IO exception" + ex.ToString());
                if (targetCreated)
                {
                    try
                    {
                        File.Delete(targetPath);
                    }
                    catch (IOException delEx)
                    {
                        LogMessager.WriteInfo("delete partial target file exception" + delEx.ToString());
                    }
                }
            }

        }
    }
}
