/*
 * Caches the data read from one Apple device. Each category is loaded by its own loader object and
 * announced through EventSignleItemCompleted once its list is stored. LoadFromDeviceAsync runs the
 * media, photo, book, contact and calendar loaders in that order under CancellationByDevice and
 * records each task in tasks1. LoadFromBackupAsync runs call history and then messages under
 * CancellationByBackup and records the tasks in tasks2. Repeat calls without refresh replay
 * completion events, from finished tasks or from the loaded flags, instead of reading the device
 * again, and StopLoadData cancels both token sources.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using DorlaNo.Parsers.Photo;
using GarviVo;
using GarviVo.Parsers.Information;
using GarviVo.Parsers.Information.Model;
using GarviVo.Parsers.iTunesDB;
using GarviVo.Parsers.Photo;
using Project.Enums.Data;
using Service.Apple.Data;
using SqliteDAO.Model;
using Utilities.AppTool;

namespace Service.Apple
{
    /// <summary>
    /// 缓存所有苹果数据
    /// </summary>
    public class AppleData
    {
        /// <summary>
        /// The device every loader reads from, fixed at construction.
        /// </summary>
        private ZenteVan _device;
        /// <summary>
        /// Set while a sequence runs so that overlapping calls return early; each is cleared in a
        /// finally block.
        /// </summary>
        private bool _isLoadingDeviceData;
        private bool _isLoadingBackupData;
        /// <summary>
        /// Device-load tasks by category; the six media categories share one task, so one
        /// completion covers all six.
        /// </summary>
        private Dictionary<DataCategory, Task> tasks1 = new Dictionary<DataCategory, Task>();
        /// <summary>
        /// Backup-load tasks by category; entries are overwritten through the indexer rather than
        /// cleared.
        /// </summary>
        private Dictionary<DataCategory, Task> tasks2 = new Dictionary<DataCategory, Task>();

        /// <summary>
        /// Replaced at the start of each full device load and passed to the device loaders, so it
        /// stays null until the first full load.
        /// </summary>
        public CancellationTokenSource CancellationByDevice { get; private set; }
        public CancellationTokenSource CancellationByBackup { get; private set; }
        /// <summary>
        /// Set once in the constructor, which also creates the directory if it is absent.
        /// </summary>
        public string BackupSavePath { get; private set; }

        /// <summary>
        /// Raised with one category each time that category's list has been stored, and again
        /// whenever a load call replays completions.
        /// </summary>
        public event Action<DataCategory> EventSignleItemCompleted;

        /// <summary>
        /// is contact from iCloud
        /// </summary>
        public bool IsContactiCloudOpened { get; private set; }

        /// <summary>
        /// is calender opend iCloud
        /// </summary>
        public bool IsCalenderiCloudOpened { get; private set; }

        #region Preserve - Load from both Device&Backup

        /// <summary>
        /// Null until loaded. Calendar and contact loads replace a null result with an empty list,
        /// while call history is stored as returned.
        /// </summary>
        public List<CalendarEvent> DCalendar { get; private set; }
        public List<CallHistoryModel> DCallHistory { get; private set; }

        public List<ContactEntity> DContact { get; private set; }

        #endregion

        #region Load from Device Only

        public List<Track> DBook { get; private set; }

        /// <summary>
        /// Stored exactly as the message loader returns it, so it may be null.
        /// </summary>
        public List<SMSChatModel> DMessage { get; private set; }

        public List<NewPhoto> DPhoto { get; private set; }

        /// <summary>
        /// The six media lists are created once and cleared and refilled in place by LoadMedia, so
        /// references taken earlier see the new contents.
        /// </summary>
        public List<Track> DMusic { get; private set; } = new List<Track>();

        public List<Track> DVideo { get; private set; } = new List<Track>();

        public List<Track> DTVShow { get; private set; } = new List<Track>();

        public List<Track> DAudioBook { get; private set; } = new List<Track>();

        public List<Track> DPodcast { get; private set; } = new List<Track>();

        public List<Track> DiTunesU { get; private set; } = new List<Track>();

        #endregion

        public AppleData(ZenteVan pod)
        {
            this._device = pod;
            this.CheckBackupPath();
        }

        /// <summary>
        /// Combines the application cache path with "Apple Backup" and creates that folder;
        /// Directory.CreateDirectory does nothing if it already exists. Returns true whenever it
        /// does not throw.
        /// </summary>
        private bool CheckBackupPath()
        {
            string backupPath = Path.Combine(ApplicationTool.GetApplicationCachePath(), "Apple Backup");

            Trace.TraceInformation("backup save path: " + backupPath);

            Directory.CreateDirectory(backupPath);

            this.BackupSavePath = backupPath;
            return true;
        }

        /// <summary>
        /// Without refresh, it first replays completion for each finished task in tasks1. It then
        /// returns if a run is in progress, or, after replaying all ten device categories, if a
        /// full run has already finished. With refresh, a new run starts unless one is in progress.
        /// </summary>
        public async Task LoadFromDeviceAsync(bool isRefresh)
        {
            Task t;
            if (!isRefresh)
            {
                foreach (var item in this.tasks1)
                {
                    if (item.Value.IsCompleted)
                    {
                        this.OnSignleLoadCompleted(item.Key);
                    }
                }
            }
            else
            {
                // Refresh also clears the photo manager's completion flag before anything else.
                PhotoManage.getInstence().isRefreshComplete = false;
            }

            if (this._isLoadingDeviceData)
                return;

            // All ten device categories are reported as completed without reading the device
            // again.
            if (this._isQuickDataLoaded && !isRefresh)
            {
                this.OnSignleLoadCompleted(DataCategory.Music);
                this.OnSignleLoadCompleted(DataCategory.Videos);
                this.OnSignleLoadCompleted(DataCategory.Podcast);
                this.OnSignleLoadCompleted(DataCategory.Audiobook);
                this.OnSignleLoadCompleted(DataCategory.TVShow);
                this.OnSignleLoadCompleted(DataCategory.ITUNESU);
                this.OnSignleLoadCompleted(DataCategory.Photos);
                this.OnSignleLoadCompleted(DataCategory.Books);
                this.OnSignleLoadCompleted(DataCategory.Calender);
                this.OnSignleLoadCompleted(DataCategory.Contacts);
                return;
            }

            this._isLoadingDeviceData = true;
            try
            {
                // Cleared first so that the replay above reports only categories of this run; Add
                // would also throw on a key left from an earlier run.
                this.tasks1.Clear();
                // Any earlier run's source is cancelled before being replaced, so its loaders see
                // the cancellation.
                this.CancellationByDevice?.Cancel();
                this.CancellationByDevice = new CancellationTokenSource();

                // One LoadMedia task stands for all six media categories.
                t = this.LoadMedia();
                this.tasks1.Add(DataCategory.Music, t);
                this.tasks1.Add(DataCategory.Videos, t);
                this.tasks1.Add(DataCategory.Podcast, t);
                this.tasks1.Add(DataCategory.Audiobook, t);
                this.tasks1.Add(DataCategory.TVShow, t);
                this.tasks1.Add(DataCategory.ITUNESU, t);
                // If the token is cancelled, Wait throws OperationCanceledException; the flag is
                // still cleared below, so a later call loads again.
                t.Wait(this.CancellationByDevice.Token);

                // The earlier Wait blocked the calling thread until LoadMedia finished, so each
                // later loader starts only after the previous one ends. A loader's exception
                // surfaces from Wait wrapped in AggregateException.
                t = this.LoadPhoto();
                this.tasks1.Add(DataCategory.Photos, t);
                t.Wait(this.CancellationByDevice.Token);

                t = this.LoadiBook();
                this.tasks1.Add(DataCategory.Books, t);
                t.Wait(this.CancellationByDevice.Token);

                t = this.LoadContact();
                this.tasks1.Add(DataCategory.Contacts, t);
                t.Wait(this.CancellationByDevice.Token);

                t = this.LoadCalender();
                this.tasks1.Add(DataCategory.Calender, t);
                t.Wait(this.CancellationByDevice.Token);

                // The only real await: everything above runs synchronously on the caller's thread
                // before the returned task is handed back.
                await Task.Delay(10);

                // Reached only when all five loads finished without throwing. A cancelled or
                // failed run leaves this false, so the next call loads again.
                this._isQuickDataLoaded = true;
            }
            finally
            {
                this._isLoadingDeviceData = false;
            }
        }

        /// <summary>
        /// Reloads one category directly, without the loading flags, the task maps or a new token
        /// source. It therefore uses whichever CancellationByDevice or CancellationByBackup
        /// currently exists, including one already cancelled by StopLoadData. Categories not
        /// listed, such as Music, do nothing.
        /// </summary>
        public async Task LoadSignleItemData(DataCategory category)
        {
            switch (category)
            {
                case DataCategory.Calender:
                    await LoadCalender();
                    break;
                case DataCategory.Contacts:
                    await LoadContact();
                    break;
                case DataCategory.Books:
                    await LoadiBook();
                    break;
                // Videos reloads all media, so every media list is cleared and refilled and six
                // completions are raised.
                case DataCategory.Videos:
                    await LoadMedia();
                    break;
                case DataCategory.Photos:
                    await LoadPhoto();
                    break;
                case DataCategory.SMS:
                    await LoadMessage();
                    break;
                case DataCategory.CallLogs:
                    await LoadCallHistory();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Set after a complete device run and read only when refresh is false.
        /// </summary>
        private bool _isQuickDataLoaded;
        private bool _isBackupDataLoaded;
        /// <summary>
        /// Same pattern as LoadFromDeviceAsync for call history and messages. The difference is
        /// that refresh clears _isBackupDataLoaded before the in-progress check, so a load already
        /// running sets it again when it ends.
        /// </summary>
        public async Task LoadFromBackupAsync(bool isRefresh)
        {
            Task t;
            if (!isRefresh)
            {
                foreach (var item in this.tasks2)
                {
                    if (item.Value.IsCompleted)
                    {
                        this.OnSignleLoadCompleted(item.Key);
                    }
                }
            }
            else
            {
                _isBackupDataLoaded = false;
            }

            if (this._isLoadingBackupData)
                return;

            if (this._isBackupDataLoaded && !isRefresh)
            {
                // Both backup categories are reported without reloading.
                this.OnSignleLoadCompleted(DataCategory.CallLogs);
                this.OnSignleLoadCompleted(DataCategory.SMS);
                return;
            }

            this._isLoadingBackupData = true;
            try
            {
                this.CancellationByBackup?.Cancel();
                this.CancellationByBackup = new CancellationTokenSource();

                t = this.LoadCallHistory();
                // The indexer replaces an entry left from an earlier run, so tasks2 never needs
                // clearing.
                this.tasks2[DataCategory.CallLogs] = t;
                t.Wait(this.CancellationByBackup.Token);

                t = this.LoadMessage();
                this.tasks2[DataCategory.SMS] = t;
                t.Wait(this.CancellationByBackup.Token);

                await Task.Delay(10);
                _isBackupDataLoaded = true;
            }
            finally
            {
                this._isLoadingBackupData = false;
            }
        }

        /// <summary>
        /// Runs under CancellationByDevice. A null result becomes an empty list, so DCalendar is
        /// non-null once this completes.
        /// </summary>
        private async Task LoadCalender()
        {
            this.IsCalenderiCloudOpened = false;
            DCalendar m = new DCalendar()
            {
                iCloudOpened = this.OnCalenderCloudOpened
            };

            var r = await m.Load(this._device, this.CancellationByDevice);
            this.DCalendar = r ?? new List<CalendarEvent>();


            this.OnSignleLoadCompleted(DataCategory.Calender);
        }

        private void OnCalenderCloudOpened()
        {
            this.IsCalenderiCloudOpened = true;
        }

        /// <summary>
        /// Runs under CancellationByBackup, even when reached through LoadSignleItemData.
        /// </summary>
        private async Task LoadCallHistory()
        {
            DCallHistory m = new DCallHistory();
            var r = await m.Load(this._device, this.CancellationByBackup);
            this.DCallHistory = r;

            this.OnSignleLoadCompleted(DataCategory.CallLogs);
        }

        private async Task LoadContact()
        {
            this.IsContactiCloudOpened = false;
            DContact m = new DContact()
            {

                iCloudOpened = this.OnContactCloudOpened
            };
            var r = await m.Load(this._device, this.CancellationByDevice);

            this.DContact = r ?? new List<ContactEntity>();

            this.OnSignleLoadCompleted(DataCategory.Contacts);
        }

        private void OnContactCloudOpened()
        {
            this.IsContactiCloudOpened = true;
        }

        private async Task LoadiBook()
        {
            DiBook m = new DiBook();
            var r = await m.Load(this._device, this.CancellationByDevice);
            this.DBook = r ?? new List<Track>();

            this.OnSignleLoadCompleted(DataCategory.Books);
        }

        /// <summary>
        /// ALL Media on device
        /// </summary>
        private async Task LoadMedia()
        {
            // Clears all six lists, then sorts each returned track by MediaType. For example, a
            // MovieRental goes to DVideo, a Book to DiTunesU and a VoiceMemo to DMusic, while
            // types not listed are dropped. An empty result leaves all six lists empty.
            this.DVideo.Clear();
            this.DPodcast.Clear();
            this.DAudioBook.Clear();
            this.DTVShow.Clear();
            this.DiTunesU.Clear();
            this.DMusic.Clear();
            DMedia m = new DMedia();
            var r = await m.Load(this._device, this.CancellationByDevice);
            if (r.Count > 0)
            {
                foreach (var item in r)
                {
                    switch (item.MediaType)
                    {
                        case MediaType.Video:
                        case MediaType.MovieRental:
                            this.DVideo.Add(item);
                            break;
                        case MediaType.Podcast:
                        case MediaType.Podcast_2:
                            this.DPodcast.Add(item);
                            break;
                        case MediaType.AudioBook:
                            this.DAudioBook.Add(item);
                            break;
                        case MediaType.TVShow:
                        case MediaType.TVShow_2:
                            this.DTVShow.Add(item);
                            break;
                        case MediaType.ITunesU:
                        case MediaType.ITunesU_2:
                        case MediaType.Book:
                            this.DiTunesU.Add(item);
                            break;
                        case MediaType.Audio:
                        case MediaType.VoiceMemo:
                            this.DMusic.Add(item);
                            break;
                        default:
                            break;
                    }
                }
            }

            // Completion for all six media categories is raised even if no items came back.
            this.OnSignleLoadCompleted(DataCategory.Music);
            this.OnSignleLoadCompleted(DataCategory.Videos);
            this.OnSignleLoadCompleted(DataCategory.Podcast);
            this.OnSignleLoadCompleted(DataCategory.Audiobook);
            this.OnSignleLoadCompleted(DataCategory.TVShow);
            this.OnSignleLoadCompleted(DataCategory.ITUNESU);
        }

        private async Task LoadMessage()
        {
            DMessage m = new DMessage();
            // Runs under the backup source.
            var r = await m.Load(this._device, this.CancellationByBackup);

            this.DMessage = r;

            this.OnSignleLoadCompleted(DataCategory.SMS);
        }

        private async Task LoadPhoto()
        {
            // Runs under the device source, and a null result becomes an empty list.
            DPhoto m = new DPhoto();
            var r = await m.Load(this._device, this.CancellationByDevice);
            this.DPhoto = r ?? new List<NewPhoto>();

            this.OnSignleLoadCompleted(DataCategory.Photos);
        }

        private void OnSignleLoadCompleted(DataCategory category)
        {
            // Traces the lowercased category name, so Calender gives "load apple data <calender>
            // completed". The event is then raised on whichever thread called this.
            Trace.TraceInformation("load apple data <" + category.ToString().ToLower() + "> completed");

            this.EventSignleItemCompleted?.Invoke(category);
        }

        /// <summary>
        /// LoadData会抛出异常(Exception appear when load task has canceled)
        /// </summary>
        internal void StopLoadData()
        {
            // Cancels the current sources without replacing them; the next full load of each kind
            // creates a new one.
            this.CancellationByDevice?.Cancel();
            this.CancellationByBackup?.Cancel();
        }
    }
}
