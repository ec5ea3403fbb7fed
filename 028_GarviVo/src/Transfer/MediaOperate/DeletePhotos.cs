/*
 * Deletes photos from a device either as whole albums or as chosen photos in one album; which
 * constructor is used fixes the mode. DoProcedure fills the shared PhotoOperateInfo singleton with
 * the photo keys to remove and their albums. It then hands the removal to an AirSync run in delete
 * mode for the photos category. Completion is reported from OnSyncFinishedEvent, which also clears
 * the singleton and unsubscribes from AirSync. The device is kept in the class's own _zentevan
 * field, not in the base pod.
 */
using DorlaNo.Parsers.Photo;
using GarviVo.CommonEnum;
using GarviVo.Parsers.Photo;
using GarviVo.Transfer.MediaTrans;
using System.Collections.Generic;
using System.Linq;
using ToolsHelper.SysLog;

namespace GarviVo.Transfer.MediaOperate
{
    public class DeletePhotos : AbstractProcedure
    {
        private ZenteVan _zentevan;
        private List<int> _photoList;
        private List<NewPhotoAlbum> _albumList;
        private int _albumKey;
        private AirSync _airSync;
        private PhotoManage _photoManager;
        private DelPhotoType _delType;
        private DorlaNo.Parsers.Photo.PhotoDataAccess _photoDataAccess;

        /// <summary>
        /// Album mode: every photo in each listed album is queued for removal.
        /// </summary>
        public DeletePhotos(ZenteVan zentevan, DorlaNo.Parsers.Photo.PhotoDataAccess photoAccess, List<NewPhotoAlbum> albumList)
        {
            _zentevan = zentevan;
            _albumList = albumList;
            _photoDataAccess = photoAccess;
            _delType = DelPhotoType.Albums;
        }

        /// <summary>
        /// Photo mode: only the given photo keys are queued, all under albumKey.
        /// </summary>
        public DeletePhotos(ZenteVan zentevan, DorlaNo.Parsers.Photo.PhotoDataAccess photoAccess, int albumKey, List<int> PhotoList)
        {
            _zentevan = zentevan;
            _albumKey = albumKey;
            _photoDataAccess = photoAccess;
            _photoList = PhotoList;
            _delType = DelPhotoType.Photos;
        }

        /// <summary>
        /// An empty list sets threadBreak but still returns false, so DoProcedure never runs and no
        /// completion event is raised for an empty request. Sync has already been started on _zentevan
        /// at that point.
        /// </summary>
        protected override bool InitProcedure()
        {
            bool canDo = false;
            LogMessager.WriteInfo("-------------------Start Airsync Delete " + _delType.ToString() + "------------------");

            OnProcedureMessageEvent("Preparing Data...", null);

            if (_zentevan != null)
            {
                _zentevan.StartSync();
            }
            else
            {
                OnProcedureCompeleteEvent("MSG_COM_Detect_Data");
                return false;
            }

            switch (_delType)
            {
                case DelPhotoType.Albums:
                    if (_albumList == null || _albumList.Count() == 0)
                    {
                        LogMessager.WriteInfo("Delete Albums Is Null");
                        threadBreak = true;
                        canDo = false;
                    }
                    else
                    {
                        canDo = true;
                    }
                    break;
                case DelPhotoType.Photos:
                    // A zero album key fails without setting threadBreak and without a completion
                    // event; only the log records it.
                    if (_albumKey == 0)
                    {
                        LogMessager.WriteInfo("Lost Delete Photo Album.");
                        canDo = false;
                    }
                    else if (_photoList == null || _photoList.Count() == 0)
                    {
                        LogMessager.WriteInfo("Delete Photos Is Null");
                        threadBreak = true;
                        canDo = false;
                    }
                    else
                    {
                        canDo = true;
                    }
                    break;
                default:
                    canDo = false;
                    break;
            }

            return canDo;
        }

        protected override void DoProcedure()
        {
            OnProcedureMessageEvent("Deleting...", null);

            // PhotoOperateInfo is a process-wide singleton, so data left by an earlier operation
            // is cleared before this one's keys are added.
            PhotoOperateInfo newPhotoOperateInfo = PhotoOperateInfo.getInstence();

            //release old operate info data
            newPhotoOperateInfo.ReleaseData();


            switch (_delType)
            {
                case DelPhotoType.Albums:
                    newPhotoOperateInfo.IsDelAlbum = true;

                    foreach (var albumItem in _albumList)
                    {
                        // Keys come from the photo data access by album key and type, and an album
                        // with no photos adds nothing. For album A with three photos and album B
                        // with none, only A's three keys, under A's key, are recorded.
                        List<int> photoKeys = _photoDataAccess.GetPhotoKeysByAlbum(albumItem.Key, albumItem.AlbumType);
                        if (photoKeys != null && photoKeys.Count > 0)
                        {
                            newPhotoOperateInfo.AddRemovePhotos(photoKeys, albumItem.Key);
                        }
                    }
                    break;
                case DelPhotoType.Photos:
                    newPhotoOperateInfo.AlbumKey = _albumKey;
                    newPhotoOperateInfo.IsDelAlbum = false;

                    foreach (var photoItem in _photoList)
                    {
                        newPhotoOperateInfo.AddRemovePhotos(photoItem, _albumKey);
                    }
                    break;
            }

            // With threadBreak set, nothing is sent to the device and completion is reported
            // directly.
            if (!threadBreak)
            {
                // If the singleton reports no albums to remove, for example because every listed
                // album was empty, sync is skipped but OnSyncFinishedEvent still runs, so the
                // caller still gets a completion event.
                List<int> allRemoves = newPhotoOperateInfo.GetRemoveAlbums();
                if (allRemoves != null && allRemoves.Count > 0)
                {
                    _airSync = new AirSync(_zentevan, syncCtrType: SyncCtrType.DelFile, nodeLevel: Nodes.Category_Photos);

                    // File errors from AirSync are forwarded as ordinary procedure messages, not
                    // as ProcedureErrorEvent.
                    _airSync.FileErrorMessageEvent += new AbstractProgress.FileErrorMessageHandler(airSync_FileErrorMessageEvent);
                    _airSync.FileProgressMessageEvent += new AbstractProgress.FileProgressMessageHandler(airSync_FileProgressMessageEvent);
                    // Completion is reported from the sync-finished callback. If PrepareData
                    // fails, the callback is called directly.
                    _airSync.SyncFinishedEvent += new AirSync.SyncFinishedHandler(OnSyncFinishedEvent);
                    if (_airSync.PrepareData())
                    {
                        _airSync.StartTransfer();
                    }
                    else
                    {
                        LogMessager.WriteInfo("AirSync Prepare Data Is Error.");
                        OnSyncFinishedEvent();
                    }
                }
                else
                {
                    LogMessager.WriteInfo("AirSync Prepare Data Is Error, Get delete remove item failed!");
                    OnSyncFinishedEvent();
                }
            }
            else
            {
                OnProcedureCompeleteEvent("MSG_COM_Completed");
            }

        }

        private void airSync_FileProgressMessageEvent(string messID, params object[] parms)
        {
            OnProcedureMessageEvent(messID, parms);
        }

        private void airSync_FileErrorMessageEvent(string messID, params object[] parms)
        {
            OnProcedureMessageEvent(messID, parms);
        }

        #region Airsync Event

        private void OnSyncFinishedEvent()
        {
            // Called both by AirSync when its run ends and directly from DoProcedure when no run
            // starts. Clearing the singleton here keeps this operation's keys out of the next one.
            PhotoOperateInfo.getInstence().ReleaseData();

            if (_airSync != null)
            {
                // Removing with a new delegate works because delegates compare equal when they
                // share target and method, so these undo the subscriptions made in DoProcedure.
                _airSync.FileErrorMessageEvent -= new AbstractProgress.FileErrorMessageHandler(airSync_FileErrorMessageEvent);
                _airSync.FileProgressMessageEvent -= new AbstractProgress.FileProgressMessageHandler(airSync_FileProgressMessageEvent);
                _airSync.SyncFinishedEvent -= new AirSync.SyncFinishedHandler(OnSyncFinishedEvent);
            }
            OnProcedureCompeleteEvent("MSG_COM_Completed");

            LogMessager.WriteInfo("-------------------End Airsync Delete " + _delType.ToString() + "------------------");

        }

        #endregion
    }
}
