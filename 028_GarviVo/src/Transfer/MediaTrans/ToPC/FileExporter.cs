/*
 * Exports items from the device, or between PC paths, and reports through events: a progress
 * message per item with its position, a signal after each finished file, error messages and a
 * completion signal. StartToPc and StartToiTunes choose a route by type, and the iTunes route also
 * adds each exported file to the iTunes library through COM. Routes differ on a failed item: the
 * device-to-PC and PC routes stop at the first IOException, while the device-to-iTunes route
 * reports the item and goes on. Events are raised on the thread that called Start.
 */
using GarviVo.CommonEnum;
using GarviVo.Transfer.Entity;
using iTunesAnalyze.iTunesLibCom;
using System;
using System.Collections.Generic;
using System.IO;
using ToolsHelper.SysLog;

namespace GarviVo.Transfer.MediaTrans.ToPC
{
    public class FileExporter
    {
        ZenteVan _zenteVan;

        public delegate void ExportMessageHandler(string message, params object[] parms);
        public event ExportMessageHandler ExportMessageEvent;

        public delegate void ExportErrorMessageHandler(string message, params object[] parms);
        public event ExportErrorMessageHandler ExportErrorMessageEvent;

        public delegate void ExportCompleteHandler();
        public event ExportCompleteHandler ExportCompleteEvent;

        public delegate void FinishedExportSingleFile();
        public event FinishedExportSingleFile FinishedSingleFileEvent;

        private const int bufferBytesOnPc = 131072;

        //current file count
        private int _currCount;
        //total file count
        private int _totalCount;


        /// <summary>
        /// Held by reference, not copied; the setter replaces the whole list.
        /// </summary>
        List<FileTransInfo> _fileExportInfoList;
        public List<FileTransInfo> FileExportInfoList
        {
            get { return _fileExportInfoList; }
            set { _fileExportInfoList = value; }
        }

        public FileExporter(ZenteVan pod, List<FileTransInfo> exportFileList)
        {
            this._zenteVan = pod;
            this._fileExportInfoList = exportFileList;
        }

        public void StartToPc(ToPcTypeEnum transType)
        {
            // The routes' return values are discarded, so callers learn of success or failure only
            // through the events.
            switch (transType)
            {
                case ToPcTypeEnum.ExportMedia:
                    DeviceMediaToPC();
                    break;
                case ToPcTypeEnum.ExportApp:
                    DeviceAppToPC();
                    break;
                case ToPcTypeEnum.ExportiTunes:
                    iTunesFileToPC();
                    break;
            }
        }

        public void StartToiTunes(ToPcTypeEnum transType)
        {
            // ExportiTunes has no case here, so calling this with it does nothing and raises no
            // event.
            switch (transType)
            {
                case ToPcTypeEnum.ExportMedia:
                    DeviceMediaToiTunes();
                    break;
                case ToPcTypeEnum.ExportApp:
                    DeviceAppToiTunes();
                    break;
            }
        }

        private bool DeviceMediaToPC()
        {
            if (_zenteVan == null)
            {
                LogMessager.WriteInfo("export zenteVan is null");
                OnExportErrorMessageEvent("Export Failed. zenteVan is null.", null);
                return false;
            }
            // An empty list counts as a failure: an error event is raised and no completion event
            // follows.
            if (_fileExportInfoList == null || _fileExportInfoList.Count == 0)
            {
                LogMessager.WriteInfo("Export Failed. Export Data is null.");
                OnExportErrorMessageEvent("Export Failed. Export Data is null.", null);
                return false;
            }

            //try to export every item
            _currCount = 0;
            _totalCount = _fileExportInfoList.Count;
            foreach (var exportItem in _fileExportInfoList)
            {
                _currCount++;
                //Export message...
                OnExportMessageEvent("MSG_Exporting", exportItem.FileName, _currCount, _totalCount);

                try
                {
                    //compress or copy epub file
                    if (Path.GetExtension(exportItem.TargetPath).ToLower().Contains("epub"))
                    {
                        // The route is chosen by the target's extension, not by what the source
                        // is. Any extension containing epub in any case, such as .EPUB, is
                        // compressed from the source folder; everything else is copied as a single
                        // file.
                        DeviceZipClass devZip = new DeviceZipClass(this._zenteVan);
                        devZip.CompressDeviceFolderFiles(exportItem.SourcePath, exportItem.TargetPath);

                        OnFinishedSingleFile();
                    }
                    //copy normal file
                    else
                    {
                        // The copy's return value is ignored, so a copy that returns false still
                        // counts as finished and raises the per-file event.
                        this._zenteVan.FileSystem.CopyFileFromDevice(exportItem.SourcePath, exportItem.TargetPath);

                        OnFinishedSingleFile();
                    }

                }
                catch (IOException ioEx)
                {
                    // The first IOException ends the whole export: remaining items are skipped, no
                    // completion event is raised and the list is kept.
                    LogMessager.WriteInfo("compress or copy device file exception" + ioEx.ToString());

                    OnExportErrorMessageEvent(string.Format("Export {0} Failed.", exportItem.FileName), null);

                    return false;
                }
            }
            // Dropped only after every item succeeds, so after a failed run the same list is still
            // in place.
            _fileExportInfoList = null;
            OnExportCompleteEvent();
            return true;

        }

        private void DeviceAppToPC()
        {
            return;
        }

        /// <summary>
        /// Copies files that already live on the PC. It needs a non-null zenteVan even though the
        /// device is never touched. A missing source is logged and skipped, and no per-file event
        /// is raised for it.
        /// </summary>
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
                        // CopyFilesOnPC rethrows IOExceptions, so the first failed copy jumps to
                        // the catch below and ends the loop with an error event and no completion.
                        // A null or empty list raises neither.
                        if (File.Exists(exportItem.SourcePath))
                        {
                            CopyFilesOnPC(exportItem.SourcePath, exportItem.TargetPath);

                            OnFinishedSingleFile();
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
                    OnExportErrorMessageEvent("Export Failed.", null);
                    return;
                }
                // Raised once after all items are handled, including when some sources were
                // missing.
                OnExportCompleteEvent();

            }
        }

        private bool DeviceMediaToiTunes()
        {
            //iterator the item exportfiletranInfo
            if (_zenteVan == null)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("export zenteVan is null");
                return false;
            }
            if (_fileExportInfoList == null || _fileExportInfoList.Count == 0)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Export file Is null.");
                return false;
            }

            // One COM wrapper is used for every item in this run.
            TrackCOM itunesTrackCom = new TrackCOM();
            itunesTrackCom.InitiTunesInstence();

            // If the iTunes window cannot be minimized, nothing is exported, an error is raised
            // and false is returned.
            if (itunesTrackCom.SetiTunesWindowMinmized())
            {
                _currCount = 0;
                _totalCount = _fileExportInfoList.Count;
                foreach (var exportItem in _fileExportInfoList)
                {
                    _currCount++;
                    //set exported message
                    OnExportMessageEvent("MSG_Exporting", exportItem.FileName, _currCount, _totalCount);
                    try
                    {
                        //if source path is dir
                        if (_zenteVan.FileSystem.DirectoryExists(exportItem.SourcePath))
                        {
                            // A folder source is compressed to the target and a file source is
                            // copied to it; in both cases the target, now on the PC, is what gets
                            // added to the iTunes library.
                            DeviceZipClass devZip = new DeviceZipClass(_zenteVan);
                            devZip.CompressDeviceFolderFiles(exportItem.SourcePath, exportItem.TargetPath);

                            itunesTrackCom.AddFileToiTunesLib(exportItem.TargetPath);
                        }
                        else if (_zenteVan.FileSystem.FileExists(exportItem.SourcePath))
                        {
                            _zenteVan.FileSystem.CopyFileFromDevice(exportItem.SourcePath, exportItem.TargetPath);
                            itunesTrackCom.AddFileToiTunesLib(exportItem.TargetPath);
                        }
                        else
                        {
                            // A missing source is only logged; no event reports it and the loop
                            // goes on.
                            ToolsHelper.SysLog.LogMessager.WriteInfo("file is miss---------" + exportItem.SourcePath);
                        }
                    }
                    catch (IOException ex)
                    {
                        // A failed item raises an error event naming the file and the loop carries
                        // on, so completion is still raised at the end even if some items failed.
                        OnExportErrorMessageEvent(string.Format("Export {0} Failed.", exportItem.FileName), null);
                        ToolsHelper.SysLog.LogMessager.WriteInfo("compress or copy device file exception" + ex.ToString());
                    }
                }
            }
            else
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Init iTunes Is Failed.");
                OnExportErrorMessageEvent("Export Failed. Init iTunes Is Failed.", null);
                return false;
            }

            // Clear empties the very list object the caller supplied before the field is dropped.
            _fileExportInfoList.Clear();
            _fileExportInfoList = null;
            OnExportCompleteEvent();
            return true;
        }

        private void DeviceAppToiTunes()
        {
            return;
        }

        /// <summary>
        /// Streams source to target in fixed chunks. File.Create truncates an existing target.
        /// IOExceptions are logged, a target created here is removed, and the exception is rethrown.
        /// </summary>
        private void CopyFilesOnPC(string sourcePath, string targetPath)
        {
            // Becomes true only once File.Create has succeeded, so a failure opening the source or
            // creating the target never deletes a file that was already there.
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

                            // Read returns 0 only at the end of the stream; shorter reads keep the
                            // loop going and only the bytes read are written.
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
                    File.Delete(targetPath);
                }
                // throw; keeps the original stack trace for the caller's catch.
                throw;
            }
        }

        /// <summary>
        /// Public raisers: each fires only when a handler is attached and passes parms through
        /// unchanged.
        /// </summary>
        public void OnExportMessageEvent(string message, params object[] parms)
        {
            if (ExportMessageEvent != null)
            {
                ExportMessageEvent(message, parms);
            }
        }

        public void OnExportErrorMessageEvent(string message, params object[] parms)
        {
            if (ExportErrorMessageEvent != null)
            {
                ExportErrorMessageEvent(message, parms);
            }
        }

        public void OnExportCompleteEvent()
        {
            if (ExportCompleteEvent != null)
            {
                ExportCompleteEvent();
            }
        }

        public void OnFinishedSingleFile()
        {
            if (FinishedSingleFileEvent != null)
            {
                FinishedSingleFileEvent();
            }
        }
    }
}
