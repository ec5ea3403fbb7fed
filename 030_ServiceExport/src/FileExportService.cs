/*
 * Downloads a list of files into a folder as tasks run through SemaphoreTool, reports combined
 * progress and records each outcome in ResultDataManager. Export queues one task per file. Each
 * task picks a local path, registers its Downloader in _downloadTasks, forwards progress, and
 * removes the Downloader once Download returns. SkipThread uses that shared list, together with
 * the semaphore, to stop the work in flight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Service.Export.Interface;
using Utilities.ThreadOperation;
using Service.Export.Model;
using Core.Downloader.Business;
using Utilities.AppTool;

namespace Service.Export
{
    public class FileExportService : IFileExportService, IThreadControl
    {

        public event Project.Events.TransferProgressEvent.TransferProgressValueHandle ProgressValueEvent;
        SemaphoreTool _semaphoreTool;

        public bool Export(List<EFileModel> fileDatas, string saveDir)
        {
            var totalCount = (long)fileDatas.Count;
            // The semaphore is rebuilt on every Export call, so SkipThread acts on whichever
            // instance was created last.
            _semaphoreTool = new SemaphoreTool(fileDatas.Count, 6);
            double totalCurrentProgress = 0;
            object downloadLocker = new object();
            fileDatas.ForEach(f =>
            {
                _semaphoreTool.InvokeByTask(p =>
                {
                    EFileModel file = p as EFileModel;
                    string localPath = null;

                    // Path selection runs under downloadLocker so that concurrent tasks never call
                    // GetAvailableFilePath at the same time.
                    lock (downloadLocker)
                    {
                        localPath = Utilities.FileOperation.FileTool.GetAvailableFilePath(Path.Combine(saveDir, file.FileName));
                    }

                    double dProgress = 0;
                    double lastProgress = 0;

                    //创建下载器
                    var download = new Downloader();

                    // Registering the Downloader lets SkipThread find and stop it while it runs.
                    lock (_downloadTasks)
                    {
                        _downloadTasks.Add(download);
                    }

                    download.DownloadingCallback += (s, args) =>
                    {
                        lock (downloadLocker)
                        {
                            // Each callback gives a cumulative percent for one file, so only the
                            // change since the last callback is added to the shared total.
                            // Example: with 4 files, one file at 50% makes the total 50 and
                            // reports 50 / 4 = 12.5 overall.
                            dProgress = args.CurrentProgressInPercent - lastProgress;
                            lastProgress = args.CurrentProgressInPercent;
                            totalCurrentProgress += dProgress;
                        }

                        if(ProgressValueEvent != null)
                        {
                            ProgressValueEvent(file.FileName, totalCurrentProgress / (double)totalCount);
                        }
                    };

                    bool ret = download.Download(file.DownloadUrl, localPath);

                    lock (_downloadTasks)
                    {
                        _downloadTasks.Remove(download);
                    }

                    RecordResult(file, ret);

                }, f);
            });

            // Per-file success or failure goes to RecordResult, not into this return value.
            return true;
        }

        List<Downloader> _downloadTasks = new List<Downloader>();

        void RecordResult(EFileModel f, bool ret)
        {
            if (ret == true)
            {
                ResultDataManager.Instance.AddSuccessCount(1);
            }
            else
            {
                ResultDataManager.Instance.Record(TransmissionType.EXPORT, EnumTransferResult.EXPORT_FILE_FAILED, f.FileName);
            }
        }


        public void SkipThread()
        {
            if (_semaphoreTool != null)
            {
                _semaphoreTool.SkipThread();
            }

            List<Downloader> running;
            lock (_downloadTasks)
            {
                // The list is copied under the lock so that Stop runs outside it, and removals by
                // finishing tasks cannot change the list being iterated.
                running = _downloadTasks.ToList();
            }
            running.ForEach(d =>
            {
                d.Stop();
            });
        }

        public void SkipThread(Func<bool> callBack)
        {
        }

        public void SkipThread(ThreadHandle handleModel, Func<bool> callBack = null)
        {
        }

        public void SkipThreadWithoutRequest()
        {
        }
    }
}
