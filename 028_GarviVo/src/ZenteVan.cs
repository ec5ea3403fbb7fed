/*
 * Wraps one connected device's file system and exposes its music, artwork, purchase, app and
 * device data, loading the music database lazily and writing changes back through the same file
 * system. The constructor links the file system back to this object, detects a jailbreak file
 * system from the phone provider and queries device info, but it parses no databases. RefreshMusic
 * does the parsing, in this order: the CDB, the media DB, artwork, purchases and then the id
 * generator. It runs when Playlists or Tracks first finds no database, or from
 * WaitForMusicDBReady, and a loading flag plus an AutoResetEvent hold back concurrent callers. A
 * separate sync path runs in three steps. CreateIOS5Service opens a native host connection,
 * StartAthListenMessage starts ReadMessage on a thread that dispatches each message by name to the
 * public events, and CloseSync stops the loop and releases the connection under _athLock.
 */
namespace GarviVo
{
    using GarviVo.Applications;
    using GarviVo.Exceptions;
    using GarviVo.ZenteVanDevice.FileSystems;
    using GarviVo.Parsers;
    using GarviVo.Parsers.Artwork;
    using GarviVo.Parsers.Backup;
    using GarviVo.Parsers.iTunesDB;
    using GarviVo.Parsers.iTunesSD;
    using GarviVo.Parsers.iTunesSD.Shuffle3Gen;
    using GarviVo.Parsers.MediaDB;
    using GarviVo.Parsers.PlayCounts;
    using GarviVo.Parsers.Purchases;
    using GarviVo.Parsers.Recordings;
    using GarviVo.Parsers.SyncPlaylist;
    using ToolsHelper;
    using Utilities.Plist;
    using ToolsHelper.RegisterInfo;
    using ToolsHelper.SysLog;
    using ToolsHelper.Tool;
    using GarviVo.Transfer.Entity;
    using GarviVo.Transfer.MediaTrans;
    using GarviVo.Transfer.Util;
    using GarviVo.Util;
    using DorlaNo.Parsers.Application;
    using IPhoneConnector;
    using System;
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;

    /// <summary>
    /// Class for communicating with an zenteVan
    /// </summary>
    public class ZenteVan
    {
        private List<SupportedArtworkFormat> _supportedArtworkFormats = new List<SupportedArtworkFormat>();
        /// <summary>
        /// Null until ParseCDB builds it. The Playlists and Tracks getters load it on demand while
        /// it is null and no damage has been recorded.
        /// </summary>
        internal MusicDatabase _musicDatabase;
        public MediaTrackOperation trackOperation;
        private ArtworkDB _artworkDB;
        private PhotoDB _photoDB;
        private DeviceFileSystem _fileSystem;
        /// <summary>
        /// Set only by the constructor when the phone exposes a jailbreak phone, and null
        /// otherwise. It is a clone of the main file system pointed at that phone.
        /// </summary>
        private DeviceFileSystem _jailbreakFileSystem;
        private GarviVo.ZenteVanDevice.FileSystems.IDeviceInfo _deviceInfo;
        private IdGenerator _idGenerator;
        /// <summary>
        /// True while RefreshMusic is parsing. Other callers of RefreshMusic or WaitForMusicDBReady
        /// then wait on musicDBEvent instead of parsing a second time.
        /// </summary>
        private bool isMisicDBLoading = false;
        /// <summary>
        /// Starts unsignaled and is set when RefreshMusic finishes. Because an AutoResetEvent
        /// releases one waiter per Set, each woken waiter calls Set again so the next one is also
        /// released.
        /// </summary>
        private AutoResetEvent musicDBEvent = new AutoResetEvent(false);
        /// <summary>
        /// Set from the database's own damage flag or from an unexpected parse exception. While
        /// true, the lazy getters stop calling RefreshMusic.
        /// </summary>
        private bool _mediaDamage = false;
        private bool _uIDislay = true;
        private bool _isJailbreaked = false;
        /// <summary>
        /// Lock taken by the Playlists and Tracks getters around their lazy RefreshMusic call.
        /// </summary>
        private object _refresh = new object();

        private IPhoneConnector.ConnetTypeEnum _podConnectType;
        private RecordingFile recording;
        /// <summary>
        /// Holds the native host connection handle and its CoreFoundation callbacks for one sync
        /// session. CreateIOS5Service sets it, and it is nulled when that call fails or by
        /// CloseSync, so null means no session.
        /// </summary>
        private AthServiceEntity _athServiceInfo = null;
        private PurchasesInfo _purchases = null;
        private AirSync airSync = null;
        /// <summary>
        /// Filled from the ReadyForSync message by GetGrappaData. A message without that data
        /// leaves the previous value in place.
        /// </summary>
        private byte[] grappaData = null;
        private bool _isLoadArtwork = false;
        private Thread _listenAthThread = null;
        private bool _allowAthSync = false;
        /// <summary>
        /// Starts with all 32 bits set.
        /// </summary>
        private uint _reBindListValue = 0xffffffff;
        private AppInfoTools _appTools = null;
        private AppManager _appObject = null;

        public byte[] GrappaData
        {
            get
            {
                return grappaData;
            }
            set
            {
                grappaData = value;
            }
        }

        public bool IsConnected { get; set; } = true;
        public bool IsLoadArtwork
        {
            get
            {
                return _isLoadArtwork;
            }
            set
            {
                _isLoadArtwork = value;
            }
        }

        public string MediaDBPath { get; set; } = "";
        public Session Session { get; private set; }

        public AthServiceEntity AthServiceInfo
        {
            get
            {
                return _athServiceInfo;
            }
        }

        public PurchasesInfo Purchase
        {
            get
            {
                return _purchases;
            }
        }

        public PlaylistList Playlists
        {
            get
            {
                // The first access triggers a full RefreshMusic under _refresh. Once damage is
                // recorded it does not retry, and it returns null when no database could be built.
                if (_musicDatabase == null && !_mediaDamage)
                {
                    lock (_refresh)
                    {
                        RefreshMusic();
                    }
                }
                if (_musicDatabase == null)
                {
                    return null;
                }
                return _musicDatabase.PlaylistsList;
            }
        }

        public TrackList Tracks
        {
            get
            {
                // Any exception, including dereferencing a database that is still null after
                // loading, is turned into a null result instead of being thrown to the caller.
                try
                {
                    if (_musicDatabase == null && !_mediaDamage)
                    {
                        lock (_refresh)
                        {
                            RefreshMusic();
                        }
                    }
                    return _musicDatabase.TracksList;
                }
                catch
                {
                    return null;
                }
            }
        }
        public ImageAlbumList Photos
        {
            get
            {
                return _photoDB.PhotoAlbumList;
            }
        }

        internal ArtworkDB ArtworkDB
        {
            get
            {
                return _artworkDB;
            }
        }

        public int DatabaseVersion
        {
            get
            {
                // Requires the music database to be loaded, because _musicDatabase is dereferenced
                // without a check.
                return _musicDatabase.DatabaseRoot.VersionNumber;
            }
        }

        public IDeviceInfo DeviceInfo
        {
            get
            {
                return _deviceInfo;
            }
        }

        public DeviceFileSystem FileSystem
        {
            get
            {
                return _fileSystem;
            }
        }

        public DeviceFileSystem JailbreakFileSystem
        {
            get { return _jailbreakFileSystem; }
        }

        internal MusicDatabase ITunesDB
        {
            get
            {
                return _musicDatabase;
            }
        }

        internal IdGenerator IdGenerator
        {
            get
            {
                // Built on first use. RefreshMusic also replaces it with a new instance after
                // every reload.
                if (_idGenerator == null)
                {
                    _idGenerator = new IdGenerator(this);
                }
                return _idGenerator;
            }
        }

        public bool MediaDamage
        {
            get { return _mediaDamage; }
        }

        public bool IsJailbreaked
        {
            get { return _isJailbreaked; }
        }

        public IPhoneConnector.ConnetTypeEnum PodConnectType
        {
            get { return _podConnectType; }
            set { _podConnectType = value; }
        }

        public bool UIDisplay
        {
            get { return _uIDislay; }
            set { _uIDislay = value; }
        }

        public string DriveLetter
        {
            get { return _fileSystem.DriveLetter; }
        }

        public bool IsWritable
        {
            get
            {
                // Writability is stored as the database's Compatibility value. Setting false marks
                // it NotWritable, and setting true marks it Compatible.
                return _musicDatabase.Compatibility == CompatibilityType.Compatible;
            }
            set
            {
                if (value)
                {
                    _musicDatabase.Compatibility = CompatibilityType.Compatible;
                }
                else
                {
                    _musicDatabase.Compatibility = CompatibilityType.NotWritable;
                }
            }
        }

        public bool NeedsSaving
        {
            get
            {
                return _musicDatabase.IsDirty;
            }
        }

        public int WifiState
        {
            get
            {
                // Returns -1 when there is no phone provider or the phone does not support Wi-Fi,
                // otherwise 1 when Wi-Fi is on and 0 when it is off.
                int ret = -1;
                object phone = FileSystem.GetProvider();
                if (phone != null)
                {
                    IPhone p = (IPhone)phone;
                    if (p.SupportWifi)
                    {
                        ret = p.WifiState ? 1 : 0;
                    }
                }
                return ret;
            }
        }

        public uint ReBindListValue
        {
            get
            {
                return _reBindListValue;
            }
            set
            {
                _reBindListValue = value;
            }
        }

        public Thread ListenAthThread
        {
            get
            {
                return _listenAthThread;
            }
            set
            {
                _listenAthThread = value;
            }
        }

        public bool AllowAthSync
        {
            get { return _allowAthSync; }
            set { _allowAthSync = value; }
        }

        public AppInfoTools AppTools
        {
            get { return _appTools; }
            set { _appTools = value; }
        }

        public AppManager AppObject
        {
            get
            {
                // Created on first access and reused after that.
                if (_appObject == null)
                {
                    _appObject = new AppManager(this);
                    return _appObject;
                }
                return _appObject;
            }
        }

        public IPhoneConnector.IPhone iPhoneObject
        {
            get
            {
                // Null when the file system has no provider. A provider of any other type makes
                // the cast throw InvalidCastException.
                var provider = FileSystem.GetProvider();
                if (provider == null)
                {
                    return null;
                }
                return (IPhone)provider;
            }
        }

        internal ZenteVan(DeviceFileSystem fileSystem, ZenteVanLoadAction loadAction)
        {
            _fileSystem = fileSystem;
            // The back-reference is set first, so the file system can reach this object during the
            // device queries that follow.
            _fileSystem.ZenteVan = this;

            var phone = GetPhone();
            LogMessager.WriteDebug("Create ZenteVan  GetPhone() in structure.");
            if (phone != null)
            {
                _podConnectType = phone.ConnectType;
                // A jailbreak phone requires the file system to be an IPhoneFileSystem, since it
                // is cast here without a check. The clone gets the jailbreak phone, while the
                // original keeps the normal one.
                if (phone.JailbreakIPhone != null)
                {
                    LogMessager.WriteDebug("Device is Jailbreak device in structure.");
                    var j = ((IPhoneFileSystem)fileSystem).Clone();
                    j.Phone = phone.JailbreakIPhone;
                    _jailbreakFileSystem = j;
                    _isJailbreaked = true;
                }
            }
            else
            {
                // No provider means no phone connection, so the connect type is recorded as NULL.
                _podConnectType = ConnetTypeEnum.NULL;
            }

            // Only device info is queried here. The music database stays unloaded until something
            // asks for it.
            Refresh();

            // The session is created last, after device info is available.
            this.Session = new Session(this);

            LogMessager.WriteDebug("Create ZenteVan structure is finished.");
        }

        /// <summary>
        /// Opens a native sync host connection when the device reports AirSync. Running AirSync
        /// processes are killed first, then the host connection is created from a library ID, a
        /// device hash id and the setup path. A power assertion, a retain and the host info
        /// dictionary follow, and each step runs only if the previous one returned 0. The result is
        /// true only when SendHostInfo returns 0. Exceptions are logged, and false is returned.
        /// </summary>
        public unsafe bool CreateIOS5Service()
        {
            bool retValue = false;
            try
            {
                if (this.DeviceInfo.IsAirSync)
                {
                    CommonTools.KillAirSyncProcess();
                    _athServiceInfo = new AthServiceEntity();
                    string tempVersion = GlobalTools.GetiTunesVersion();
                    // The version and library ID both fall back to the same fixed string when no
                    // host version can be read.
                    _athServiceInfo.iTunesVer = string.IsNullOrEmpty(tempVersion) ? "11.3.0.54" : tempVersion;
                    _athServiceInfo.iTunesLibID = string.IsNullOrEmpty(tempVersion) ? "11.3.0.54" : tempVersion;
                    if (!string.IsNullOrEmpty(AthServiceInfo.iTunesVer) && !string.IsNullOrEmpty(AthServiceInfo.iTunesLibID))
                    {
                        #region 
                        String sStringPath = SoftwareInfo.getInstence().AthSetupPath;
                        // The device id is preferred. When it is empty, SerialNumberForHashing is
                        // used, and device info is re-queried first if that value is empty too.
                        string hashid = iPhoneObject.DeviceId;
                        if (string.IsNullOrEmpty(hashid))
                        {
                            if (string.IsNullOrEmpty(DeviceInfo.SerialNumberForHashing))
                            {
                                RefreshDeviceInfo();
                            }
                            hashid = DeviceInfo.SerialNumberForHashing;
                        }
                        if (string.IsNullOrEmpty(hashid))
                        {
                            LogMessager.WriteInfo("Ath host device id is null, sync stop.");
                            return false;
                        }
                        _athServiceInfo.ThreadValue = iTunesAPI.ATHostConnectionCreateWithLibrary(
                            (void*)iTunesAPI.StringToCFString(AthServiceInfo.iTunesLibID),
                            (void*)iTunesAPI.StringToCFString(hashid),
                            (void*)iTunesAPI.StringToCFString(sStringPath));
                        _athServiceInfo.CFBoolean = iPhoneObject.GetkCFBooleanTrue();
                        _athServiceInfo.kCFTypeDictionaryKeyCallBacks = iPhoneObject.GetkCFTypeDictionaryKeyCallBacks();
                        _athServiceInfo.kCFTypeDictionaryValueCallBacks = iPhoneObject.GetkCFTypeDictionaryValueCallBacks();

                        unsafe
                        {
                            // CFBoolean holds the address of the boolean constant, so the pointer
                            // stored at that address is the value passed to the power assertion.
                            var cfBoolVar = (void*)(*((long*)_athServiceInfo.CFBoolean));
                            if (iTunesAPI.ATHostConnectionSendPowerAssertion(_athServiceInfo.ThreadValue, cfBoolVar) == 0)
                            {
                                if (iTunesAPI.ATHostConnectionRetain(_athServiceInfo.ThreadValue) == 0)
                                {
                                    // The host info dictionary carries four entries: LibraryID,
                                    // SyncHostName (this machine's name), an empty mutable array
                                    // for SyncedDataclasses, and Version.
                                    void* cfDictionary = iTunesAPI.CFDictionaryCreateMutable(0, 0, _athServiceInfo.kCFTypeDictionaryKeyCallBacks, _athServiceInfo.kCFTypeDictionaryValueCallBacks);
                                    _athServiceInfo.ComputerName = Environment.MachineName;
                                    iTunesAPI.CFDictionarySetValue(cfDictionary, (void*)iTunesAPI.StringToCFString("LibraryID"), (void*)iTunesAPI.StringToCFString(_athServiceInfo.iTunesLibID));
                                    iTunesAPI.CFDictionarySetValue(cfDictionary, (void*)iTunesAPI.StringToCFString("SyncHostName"), (void*)iTunesAPI.StringToCFString(_athServiceInfo.ComputerName));
                                    nint intPar = iTunesAPI.CFArrayCreateMutable(0, 0, (void*)0);
                                    iTunesAPI.CFDictionarySetValue(cfDictionary, (void*)iTunesAPI.StringToCFString("SyncedDataclasses"), (void*)intPar);
                                    iTunesAPI.CFDictionarySetValue(cfDictionary, (void*)iTunesAPI.StringToCFString("Version"), (void*)iTunesAPI.StringToCFString(_athServiceInfo.iTunesVer));
                                    if (iTunesAPI.ATHostConnectionSendHostInfo(_athServiceInfo.ThreadValue, cfDictionary) == 0)
                                    {
                                        retValue = true;
                                    }
                                }
                            }
                            else
                            {
                                LogMessager.WriteInfo("ATH Service - ATHostConnectionSendPowerAssertion Is Error.");
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        LogMessager.WriteInfo("ATH Service - LoadLibrary CoreFoundation Is Error.");
                    }
                }
                else
                {
                    LogMessager.WriteInfo("ATH Service - iTunes Version Is Null.");
                }
                // Any path that did not finish the handshake drops the half-built session, so
                // AthServiceInfo reads null.
                if (!retValue)
                {
                    _athServiceInfo = null;
                }
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            return retValue;
        }

        /// <summary>
        /// Loop condition for ReadMessage. It is set by StartAthListenMessage and cleared by
        /// CloseSync.
        /// </summary>
        internal bool listenState = false;
        /// <summary>
        /// Compared against 0, 1 and 4 in ProcessSyncMessageDispatch to decide whether the
        /// sync-request, metadata and transfer handlers run for a message.
        /// </summary>
        internal double SyncHandleStep;
        /// <summary>
        /// Serializes the native read in ReadMessage with the connection release in CloseSync.
        /// CloseSync nulls _athServiceInfo inside this lock, so the next loop pass sees null and
        /// exits instead of reading from a released handle.
        /// </summary>
        private readonly object _athLock = new object();

        public bool StartAthListenMessage()
        {
            // Set before the thread starts, so the first loop check in ReadMessage does not stop
            // at once.
            listenState = true;
            try
            {
                LogMessager.WriteInfo("Start Listen Ath Message Thread");
                ListenAthThread = new Thread(ReadMessage);
                ListenAthThread.Name = "Listen Ath Message Thread";
                ListenAthThread.Start();
            }
            catch { }

            // Exceptions from Start are swallowed, so success is judged by thread state. A thread
            // that never left Unstarted gives false.
            if (ListenAthThread != null)
            {
                if (ListenAthThread.ThreadState != System.Threading.ThreadState.Unstarted)
                {
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Each handler below is invoked from a new background thread started by
        /// ProcessSyncMessageDispatch, except SyncAssetMetricsEvent for the assetmetrics message
        /// and SyncMessageNotifyEvent, which run on the listening thread.
        /// </summary>
        public delegate void MessageDispatchHandle(string messageName, long msgid);
        public event MessageDispatchHandle MessageDispatchEvent;
        public delegate bool SendSyncRequestHandler();
        public event SendSyncRequestHandler SendSyncRequestEvent;
        public delegate bool SendMetadataSyncHandler(long msgid);
        public event SendMetadataSyncHandler SendMetadataSyncEvent;
        public delegate bool TransferMediaFileHandler(long msgid);
        public event TransferMediaFileHandler TransferMediaFileEvent;
        public delegate void TransferMediaFileErrorHandler(long msgid);
        public event TransferMediaFileErrorHandler TransferMediaFileErrorEvent;
        public delegate bool SyncCompleteHandler();
        public event SyncCompleteHandler SyncCompleteEvent;
        public delegate void SyncFailedHandler(int faildedval);
        public event SyncFailedHandler SyncFailedEvent;
        public delegate void SyncAssetMetricsHandler(object AssetMetricesData);
        public event SyncAssetMetricsHandler SyncAssetMetricsEvent;

        public delegate void SyncMessageNotifyHandler(string message);
        public event SyncMessageNotifyHandler SyncMessageNotifyEvent;

        /// <summary>
        /// Treats msgid as a pointer to the message property list and serializes it to XML CFData.
        /// The bytes are copied into managed memory and parsed with PListReadWrite. Null is
        /// returned when serialization fails, when the data is empty, or when the plist cannot be
        /// parsed.
        /// </summary>
        private object GetSyncPlistData(long msgid)
        {
            byte[] plistData = null;
            try
            {
                unsafe
                {
                    void* data = iTunesAPI.CFPropertyListCreateXMLData(0, (void*)msgid);
                    IntPtr p = (IntPtr)iTunesAPI.CFDataGetBytePtr(data);
                    int l = iTunesAPI.CFDataGetLength(data);
                    plistData = new byte[l];
                    Marshal.Copy(p, plistData, 0, l);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Read Message Assetmetrics Exception:" + ex.Message);
                plistData = null;
            }

            object p1 = null;
            if (plistData != null && plistData.Length > 0)
            {
                try
                {
                    p1 = PListReadWrite.readPlist(plistData);
                }
                catch
                {
                    p1 = null;
                }
            }
            return p1;
        }

        /// <summary>
        /// Runs until listening is turned off, the session is gone, or the phone is missing or
        /// disconnected, and it checks this under _athLock on every pass. A msgid of 0 means no
        /// message was read, and the loop goes straight on to the next read.
        /// </summary>
        public void ReadMessage()
        {
            string messageName = "";
            while (true)
            {
                long msgid;
                lock (_athLock)
                {
                    var info = AthServiceInfo;
                    if (!listenState || info == null || iPhoneObject == null || !iPhoneObject.IsConnected)
                    {
                        LogMessager.WriteInfo("AirSync Stop, Break read message!");
                        break;
                    }
                    msgid = iTunesAPI.ATHostConnectionReadMessage(info.ThreadValue);
                }
                if (msgid != 0)
                {
                    messageName = MessageGetName(msgid);
                    // The name is matched case-insensitively. The metrics plist is sent to
                    // SyncAssetMetricsEvent before the general dispatch, and only when a handler
                    // is attached and parsing succeeded.
                    if (!string.IsNullOrEmpty(messageName) && messageName.ToLower() == "assetmetrics" && SyncAssetMetricsEvent != null)
                    {
                        var d = GetSyncPlistData(msgid);
                        if (d != null)
                        {
                            SyncAssetMetricsEvent(d);
                        }
                    }
                    ProcessSyncMessageDispatch(messageName, msgid);
                }
            }
        }

        private void ProcessSyncMessageDispatch(string messageName, long msgid)
        {
            // Every message name is reported first, including an empty one for a message with no
            // Command key.
            if (SyncMessageNotifyEvent != null)
            {
                SyncMessageNotifyEvent(messageName);
            }
            switch (messageName)
            {
                case "SyncAllowed":
                    // SyncAllowed enables sync. The sync request is started on a new thread only
                    // while SyncHandleStep is still 0.
                    if (!AllowAthSync)
                    {
                        AllowAthSync = true;
                    }
                    if (SyncHandleStep == 0)
                    {
                        var task1 = new Thread(() =>
                        {
                            if (SendSyncRequestEvent != null)
                            {
                                SendSyncRequestEvent();
                            }
                        });
                        task1.Start();
                    }
                    break;
                case "ReadyForSync":
                    // Captures the device data from the message before metadata is sent. The
                    // metadata handler runs only when SyncHandleStep is 1.
                    var task4 = new Thread(() =>
                    {
                        byte[] tData = GetGrappaData(msgid);
                        if (tData != null)
                        {
                            GrappaData = tData;
                        }
                        if (SyncHandleStep == 1 && SendMetadataSyncEvent != null)
                        {
                            SendMetadataSyncEvent(msgid);
                        }
                    });
                    task4.Start();
                    break;
                case "AssetManifest":
                    // Asset manifests are passed on for transfer unless SyncHandleStep is 4.
                    if (TransferMediaFileEvent != null && SyncHandleStep != 4)
                    {
                        var task3 = new Thread(() =>
                        {
                            TransferMediaFileEvent(msgid);
                        });
                        task3.Start();
                    }
                    break;
                case "SyncFinished":
                    var task5 = new Thread(() =>
                    {
                        LogMessager.WriteInfo("Sync Finished.");
                        if (SyncCompleteEvent != null)
                        {
                            SyncCompleteEvent();
                        }

                    });
                    task5.Start();
                    break;
                // The session is closed before the error is read. The code then walks Params to
                // ErrorCode and reports -1 when either key is missing, or 0 when ErrorCode is
                // present but null. For example, a message holding Params with ErrorCode 5 reports
                // 5. SyncAssetMetricsEvent then receives null.
                case "SyncFailed":
                case "ConnectionInvalid":
                    var task = new Thread(() =>
                    {
                        CloseSync();
                        int faildedval = -1;
                        var d = GetSyncPlistData(msgid);
                        if (d != null)
                        {
                            if (d is Dictionary<string, object>)
                            {
                                var dd = d as Dictionary<string, object>;
                                if (dd != null)
                                {
                                    if (dd.ContainsKey("Params"))
                                    {
                                        if (dd["Params"] != null)
                                        {
                                            if (dd["Params"] is Dictionary<string, object>)
                                            {
                                                var ddd = dd["Params"] as Dictionary<string, object>;
                                                if (ddd.ContainsKey("ErrorCode"))
                                                {
                                                    faildedval = ddd["ErrorCode"] != null ? Convert.ToInt32(ddd["ErrorCode"]) : 0;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                        LogMessager.WriteInfo("Sync Failed. Error Code:" + faildedval);
                        if (SyncFailedEvent != null)
                        {
                            SyncFailedEvent(faildedval);
                        }
                        if (SyncAssetMetricsEvent != null)
                        {
                            SyncAssetMetricsEvent(null);
                        }
                    });
                    task.Start();
                    break;
            }
        }

        /// <summary>
        /// Returns an empty string when the message dictionary has no Command key, so no dispatch
        /// case matches it.
        /// </summary>
        private string MessageGetName(long msgid)
        {
            unsafe
            {
                string ret = "";
                if (iTunesAPI.CFDictionaryContainsKey((IntPtr)msgid, (void*)iTunesAPI.StringToCFString("Command")))
                {
                    ret = iTunesAPI.CFStringRefToString(iTunesAPI.ATCFMessageGetName(msgid));
                }
                return ret;
            }
        }

        public bool ManualStopIOS5Service()
        {
            return CloseSync();
        }

        /// <summary>
        /// The flags are cleared first so the listening loop exits on its next check. The
        /// connection is invalidated, then released inside _athLock. The result is true only when
        /// both native calls completed, and false when no session handle exists or a call threw.
        /// </summary>
        internal bool CloseSync()
        {
            LogMessager.WriteInfo("Close ATH Sync Service.");
            bool ret = false;
            listenState = false;
            AllowAthSync = false;
            var info = AthServiceInfo;
            if (info != null && info.ThreadValue > 0)
            {
                try
                {
                    iTunesAPI.ATHostConnectionInvalidate(info.ThreadValue);
                    lock (_athLock)
                    {
                        iTunesAPI.ATHostConnectionRelease(info.ThreadValue);
                        _athServiceInfo = null;
                    }
                    ret = true;
                }
                catch { }
            }
            else
            {
                LogMessager.WriteInfo("AthService ThreadValue 0");
            }
            _athServiceInfo = null;
            ListenAthThread = null;
            GC.Collect();
            return ret;
        }


        /// <summary>
        /// Refreshes this zenteVan's information from the device
        /// </summary>		
        public void Refresh()
        {
            _deviceInfo = _fileSystem.QueryDeviceInfo(this);
            # region MyRegion
            LogMessager.WriteInfo("===============================================");
            LogMessager.WriteInfo(string.Format("DeviceName: {0}", this._deviceInfo.DeviceName));
            LogMessager.WriteInfo(string.Format("Family: {0}", this._deviceInfo.Family));


            LogMessager.WriteInfo(string.Format("Serial Number: {0}", this._deviceInfo.SerialNumber));
            LogMessager.WriteInfo(string.Format("UUID: {0}", this._deviceInfo.SerialNumberForHashing));
            LogMessager.WriteInfo(string.Format("Version: {0}", this._deviceInfo.Version));
            LogMessager.WriteInfo(string.Format("Product Type: {0}", this._deviceInfo.ProType));
            LogMessager.WriteInfo(string.Format("WifiConnection: {0}", this._deviceInfo.IsWifiConnection));
            LogMessager.WriteInfo(string.Format("Jailbreaked: {0}", this.IsJailbreaked));
            LogMessager.WriteInfo("===============================================");
            #endregion
        }
        /// <summary>
        /// RefreshArtWork
        /// </summary>
        public void RefreshArtWork(bool isInit)
        {
            try
            {
                LogMessager.WriteInfo("RefreshArtWork method start.");
                if (!isInit && DeviceInfo.IsIosDevice)
                {
                    ExtractDeviceDBFiles ext1 = new ExtractDeviceDBFiles(this, ExtractType.MediaLibrary);
                    ext1.StartExtract();
                }
                _artworkDB = new ArtworkDB(this);
                _artworkDB.Parse();
                LogMessager.WriteInfo("RefreshArtWork method end.");
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
            }
        }

        private void airSync_SyncFinishedEvent()
        {
            // Detaches itself, so the handler runs at most once per subscription.
            if (airSync != null)
            {
                airSync.SyncFinishedEvent -= airSync_SyncFinishedEvent;
            }
        }


        /// <summary>
        /// Parses the music database; if it is missing, copies an empty one to the device and retries up to three times.
        /// </summary>
        public void ParseCDB(ref int parseCount)
        {
            LogMessager.WriteInfo("Start Parse CDB.");
            bool hasCDB = false;
            try
            {
                // On versions with a major number above 4, iOS devices extract the media library
                // from the device. Other devices, and all older versions, are only marked in the
                // static per-serial dictionary as having a media library.
                if (CommonTools.ConverStringToVersion(this.DeviceInfo.Version).Major > 4)
                {
                    ExtractDeviceDBFiles ext1 = new ExtractDeviceDBFiles(this, ExtractType.MediaLibrary);
                    if (DeviceInfo.IsIosDevice)
                    {
                        ext1.StartExtract();
                    }
                    else
                    {
                        ExtractDeviceDBFiles.IsMediaLibraryExist = true;
                        if (!ExtractDeviceDBFiles.IsDeviceMediaLibraryExist.ContainsKey(DeviceInfo.SerialNumber))
                        {
                            ExtractDeviceDBFiles.IsDeviceMediaLibraryExist.Add(DeviceInfo.SerialNumber, true);
                        }
                        else
                        {
                            ExtractDeviceDBFiles.IsDeviceMediaLibraryExist[DeviceInfo.SerialNumber] = true;
                        }
                    }
                }
                else
                {
                    ExtractDeviceDBFiles.IsMediaLibraryExist = true;
                    if (!ExtractDeviceDBFiles.IsDeviceMediaLibraryExist.ContainsKey(DeviceInfo.SerialNumber))
                    {
                        ExtractDeviceDBFiles.IsDeviceMediaLibraryExist.Add(DeviceInfo.SerialNumber, true);
                    }
                    else
                    {
                        ExtractDeviceDBFiles.IsDeviceMediaLibraryExist[DeviceInfo.SerialNumber] = true;
                    }
                }
                _musicDatabase = new MusicDatabase(this);
                _musicDatabase.Parse();
                _mediaDamage = _musicDatabase.DataBaseDamage;
                hasCDB = true;
            }
            catch (ITunesLockException ex)
            {
                hasCDB = true;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            catch (GarviVo.Exceptions.InvalidZenteVanDriveException ex)
            {
                hasCDB = false;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            catch (Exception ex)
            {
                // Any other failure marks the media as damaged. It counts as present so no retry
                // happens, and the lazy getters stop reloading.
                _mediaDamage = true;
                hasCDB = true;
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
            if (!hasCDB && DeviceInfo.IsIosDevice)
            {
                LogMessager.WriteInfo("iTunesCDB not exist.");
                bool eSuccess = false;
                try
                {
                    var empty = UtilTools.InitResourceiTunesCDB(CommonTools.GetAppDataTempPath());
                    if (string.IsNullOrEmpty(empty))
                    {
                        LogMessager.WriteInfo("Error. Empty iTunesCDB not find!");
                        return;
                    }
                    else if (!File.Exists(empty))
                    {
                        LogMessager.WriteInfo("Empty iTunesCDB is missing in application folder.");
                        return;
                    }
                    var p = iPhoneObject;
                    if (p != null && p.IsConnected)
                    {
                        // Any existing file is deleted first. If it still exists afterwards, the
                        // media is marked damaged and the empty template is not copied.
                        string dirname = "/iTunes_Control/iTunes/iTunesCDB";
                        if (FileSystem.FileExists(dirname))
                        {
                            FileSystem.DeleteFile(dirname);
                        }
                        if (!FileSystem.FileExists(dirname))
                        {
                            FileSystem.CopyFileToDevice(empty, dirname);
                            eSuccess = true;
                        }
                        else
                        {
                            _mediaDamage = true;
                            eSuccess = false;
                        }
                    }
                    else
                    {
                        eSuccess = false;
                    }
                }
                catch
                {
                    LogMessager.WriteInfo("Copy empty iTunesCDB to device failed.");
                    eSuccess = false;
                }
                // Each successful copy raises parseCount and parses again. Starting from 0,
                // retries run with counts 1, 2 and 3, so there are at most four parse attempts in
                // total.
                if (eSuccess && parseCount < 3)
                {
                    parseCount++;
                    ParseCDB(ref parseCount);
                }
            }
            LogMessager.WriteInfo("End parse CDB.");
        }

        /// <summary>
        /// Returns at once and does the work on a background thread, without reporting completion
        /// or errors to the caller. Play-count changes are merged and saved first. On iOS,
        /// playlists are then synced into the CDB, saved again only if that left the database
        /// dirty, and cleaned up.
        /// </summary>
        public void SavePlayCountsAndSyncFile()
        {
            var t1 = new Thread(() =>
            {
                if (_musicDatabase != null)
                {
                    try
                    {
                        var playCounts = new PlayCounts(_musicDatabase);
                        playCounts.MergeChanges();
                        SaveChanges();
                    }
                    catch (Exception ex)
                    {
                        LogMessager.WriteInfo(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message));
                    }
                }

                if (_musicDatabase != null && DeviceInfo.IsIosDevice)
                {
                    try
                    {
                        ISyncPlaylistToCDB sch = SyncPlaylistFactory.GetSyncInstance(this);
                        sch.StartSync();

                        if (_musicDatabase.IsDirty)
                        {
                            SaveChanges();
                        }

                        sch.CleanUp();
                    }
                    catch (Exception ex)
                    {
                        LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                    }
                }
            });
            t1.Start();
        }

        public void RefreshMusic()
        {
            // A caller arriving during a load waits for it to finish and returns without parsing
            // again. It re-signals the event so another waiter is released too.
            while (isMisicDBLoading)
            {
                musicDBEvent.WaitOne();
                musicDBEvent.Set();
                return;
            }
            isMisicDBLoading = true;
            int parseCount = 0;
            ParseCDB(ref parseCount);
            ParseMediaDBData();
            // Passing true skips the extra extraction step, because ParseCDB has just run.
            RefreshArtWork(true);
            ParsePurchasesData();
            try
            {
                // Rebuilt after every reload so ids are generated against the freshly parsed data.
                // A failure here is logged and leaves the previous generator in place.
                _idGenerator = new IdGenerator(this);
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Init IdGenerator Exception:" + ex.Message);
            }
            // The flag is cleared before the event is set, so waiters that wake see that loading
            // has ended.
            isMisicDBLoading = false;
            musicDBEvent.Set();
        }

        private void ParsePurchasesData()
        {
            try
            {
                LogMessager.WriteInfo("ParsePurchasesData method start.");
                var purchaseOperation = new PurchaseOperation(this);
                _purchases = purchaseOperation.GetPurchases();
                LogMessager.WriteInfo("ParsePurchasesData method end.");
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        /// <summary>
        /// Failures are logged and do not stop RefreshMusic from going on to artwork and purchases.
        /// </summary>
        private void ParseMediaDBData()
        {
            try
            {
                LogMessager.WriteInfo("ParseMediaDBData method start.");
                var trackOperation = new MediaTrackOperation(this);
                trackOperation.GetTracks();

                LogMessager.WriteInfo("ParseMediaDBData method end.");
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        /// <summary>
        /// Waits out any load in progress and re-signals the event for the next waiter. It then
        /// loads the database itself if it is still null, for example when no load has happened
        /// yet.
        /// </summary>
        public void WaitForMusicDBReady()
        {
            LogMessager.WriteInfo("Wait for music DB Ready.");
            while (isMisicDBLoading)
            {
                musicDBEvent.WaitOne();
            }
            musicDBEvent.Set();
            if (_musicDatabase == null)
            {
                RefreshMusic();
            }
            LogMessager.WriteInfo("Finish wait music DB Ready.");
        }

        public void RefreshDeviceInfo()
        {
            LogMessager.WriteDebug("Excute RefreshDeviceInfo method start in ZenteVan.");
            _deviceInfo = _fileSystem.QueryDeviceInfo(this);
            LogMessager.WriteDebug("Excute RefreshDeviceInfo method end in ZenteVan.");
        }

        /// <summary>
        /// Re-queries all device info to read free space, and returns 0 when the query gives null.
        /// </summary>
        public long RefreshTotalDataAvailable()
        {
            RefreshDeviceInfo();
            if (_deviceInfo != null)
            {
                return _deviceInfo.TotalDataAvailable;
            }
            return 0;
        }

        public void GetTracks() {
            RefreshMusic();
        }

        /// <summary>
        /// Asks the phone directly for available space and stores it into the current device info.
        /// It returns 0 and leaves device info unchanged when there is no phone, and the flag only
        /// selects this overload.
        /// </summary>
        public long RefreshTotalDataAvailable(bool isQuick)
        {
            long totalDataAvailable = 0;
            if (iPhoneObject != null)
            {
                totalDataAvailable = iPhoneObject.RefreshDiskAvailableData();
                _deviceInfo.TotalDataAvailable = totalDataAvailable;
            }
            return totalDataAvailable;
        }

        public void RefreshAppUsage()
        {
            var p = GetPhone();
            if (p != null)
            {
                p.RefreshAppUsage();
                try
                {
                    // A missing key or a value that does not parse as a long leaves the previous
                    // MobileApplicationUsage unchanged.
                    if (p._dic.ContainsKey("MobileApplicationUsage"))
                    {
                        this.DeviceInfo.MobileApplicationUsage = long.Parse(p._dic["MobileApplicationUsage"]);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public void AcquireLock()
        {
            _fileSystem.AcquireLock();
        }

        public void ReleaseLock()
        {
            _fileSystem.ReleaseLock();
        }

        /// <summary>
        /// Nothing is saved when the device reports IsNoSaveCDB, because the local flag is true
        /// only when saving is allowed. Otherwise the music database is saved and the session is
        /// cleared. Shuffle generations 1 and 2 then get a backup and a regenerated ITunesSD, while
        /// generations 3 and 4 get the same through NewITunesSD. Artwork is saved between StartSync
        /// and EndSync.
        /// </summary>
        public void SaveChanges()
        {
            bool isNoSaveCDB = true;
            if (DeviceInfo.IsNoSaveCDB)
            {
                isNoSaveCDB = false;
            }
            if (!isNoSaveCDB)
            {
                return;
            }
            try
            {
                LogMessager.WriteInfo("unsafe code tracking:save music change");
                FileSystem.StartSync();
                _musicDatabase.Save();
                this.Session.Clear();
                if (_deviceInfo.Family == ZenteVanFamily.zenteVan_Shuffle_Gen1 ||
                    _deviceInfo.Family == ZenteVanFamily.zenteVan_Shuffle_Gen2)
                {
                    ITunesSD it = new ITunesSD(this);
                    it.Backup();
                    it.Generate();
                }
                else if (_deviceInfo.Family == ZenteVanFamily.zenteVan_Shuffle_Gen3 ||
                    _deviceInfo.Family == ZenteVanFamily.zenteVan_Shuffle_Gen4)
                {
                    NewITunesSD it = new NewITunesSD(this);
                    it.Backup();
                    it.Generate();
                }
                FileSystem.StartSync();
                _artworkDB.Save();
                FileSystem.EndSync();
                LogMessager.WriteInfo("unsafe code tracking:save music change succeed");
            }
            catch (System.Data.SQLite.SQLiteException ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                throw new SQLiteOperationException("MSG_Sqlite_Error");
            }
            catch (Exception ex)
            {
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        public void AssertIsWritable()
        {
            _musicDatabase.AssertIsWritable();
        }

        public void Eject()
        {
            // The device lock is released before ejecting.
            ReleaseLock();
            _fileSystem.Eject();
        }

        public void StartSync()
        {
            _fileSystem.StartSync();
        }

        public void EndSync()
        {
            _fileSystem.EndSync();
        }

        public void EnableWifi(bool state)
        {
            object phone = FileSystem.GetProvider();
            if (phone != null)
            {
                IPhone p = (IPhone)phone;
                if (p.SupportWifi)
                {
                    p.EnableWifi(state);
                }
            }
        }

        public override string ToString()
        {
            // Formats as family then drive in parentheses, for example Family (E:).
            return string.Format("{0} ({1})", _deviceInfo.Family.ToString(), _fileSystem.DriveLetter);
        }

        /// <summary>
        /// Returns null when the file system has no provider. Any other provider type makes the
        /// cast throw.
        /// </summary>
        private IPhone GetPhone()
        {
            object phone = FileSystem.GetProvider();
            IPhone p = null;
            if (phone != null)
            {
                p = (IPhone)phone;
            }
            return p;
        }

        #region Static Methods
        public static ZenteVan GetConnectedZenteVan()
        {
            return GetConnectedZenteVan(ZenteVanLoadAction.NoSync);
        }

        /// <summary>
        /// Returns a wrapper for the first registered file system that reports a device. It throws
        /// ZenteVanNotFoundException with code E508001 when none does.
        /// </summary>
        public static ZenteVan GetConnectedZenteVan(ZenteVanLoadAction action)
        {
            foreach (DeviceFileSystem fs in DeviceFileSystem.RegisteredFileSystems)
            {
                DeviceFileSystem d = fs.GetDevice();
                if (d != null)
                {
                    return new ZenteVan(d, action);
                }
            }
            throw new ZenteVanNotFoundException("E508001");
        }

        /// <summary>
        /// Builds one wrapper for every device reported by every registered file system, so the
        /// list is empty when nothing is connected.
        /// </summary>
        public static List<ZenteVan> GetAllConnectedIPods(ZenteVanLoadAction action)
        {
            List<ZenteVan> ret = new List<ZenteVan>();
            foreach (DeviceFileSystem fs in DeviceFileSystem.RegisteredFileSystems)
            {
                foreach (DeviceFileSystem g in fs.GetAllDevices())
                {
                    ret.Add(new ZenteVan(g, action));
                }
            }
            return ret;
        }

        public static ZenteVan GetiPodByDrive(string driveLetter, ZenteVanLoadAction action)
        {
            // The drive letter is resolved through the standard file system. When that gives no
            // device, the exception carries the letter in upper case.
            DeviceFileSystem d = GetDeviceFileSystemForDrive(new DriveInfo(driveLetter));
            if (d != null)
            {
                return new ZenteVan(d, action);
            }
            else
            {
                throw new InvalidZenteVanDriveException("Ex_InvalidZenteVanDrive_NotZenteVan", driveLetter.ToUpper());
            }
        }

        internal static DeviceFileSystem GetDeviceFileSystemForDrive(DriveInfo drive)
        {
            // Only the first StandardFileSystem found is consulted, and its result is returned
            // even when it is null.
            foreach (DeviceFileSystem fs in DeviceFileSystem.RegisteredFileSystems)
            {
                if (fs is StandardFileSystem)
                {
                    return ((StandardFileSystem)fs).GetDeviceByDrive(drive);
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the message dictionary from Params to DeviceInfo to Grappa and copies a fixed 83
        /// bytes from the data pointer. It returns null when Params or DeviceInfo is missing.
        /// </summary>
        private unsafe byte[] GetGrappaData(long msgid)
        {
            if (iTunesAPI.CFDictionaryContainsKey((IntPtr)msgid, (void*)iTunesAPI.StringToCFString("Params")))
            {
                var cfdict1 = iTunesAPI.CFDictionaryGetValue((void*)msgid, iTunesAPI.StringToCFString("Params"));
                if (!cfdict1.Equals(IntPtr.Zero) && iTunesAPI.CFDictionaryContainsKey((IntPtr)cfdict1, (void*)iTunesAPI.StringToCFString("DeviceInfo")))
                {
                    var cfdict = iTunesAPI.CFDictionaryGetValue((void*)cfdict1, iTunesAPI.StringToCFString("DeviceInfo"));
                    if (!cfdict.Equals(IntPtr.Zero))
                    {
                        var data = iTunesAPI.CFDictionaryGetValue((void*)cfdict, iTunesAPI.StringToCFString("Grappa"));
                        IntPtr p = (IntPtr)iTunesAPI.CFDataGetBytePtr((void*)data);
                        byte[] rtnValue = new byte[83];
                        Marshal.Copy(p, rtnValue, 0, 83);
                        return rtnValue;
                    }
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Starts the backup service and returns it only when the start reports success, otherwise
        /// null.
        /// </summary>
        public MobileBackupService CreateMobileBackup()
        {
            var m = new MobileBackupService(this.iPhoneObject);
            m.StartBackupService();
            if (m.BackupServiceStatus)
            {
                return m;
            }
            return null;
        }

        /// <summary>
        /// Returns the service without starting it, so the caller must start it.
        /// </summary>
        public MobileBackupService CreateMobileBackup2()
        {
            var m = new MobileBackupService(this.iPhoneObject);
            return m;
        }
    }
}
