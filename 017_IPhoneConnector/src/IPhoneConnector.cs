using System;
using System.IO;
using System.Runtime.InteropServices;
using IPhoneConnector.Exceptions;

namespace IPhoneConnector
{
    public struct AFCDeviceInfo
    {
        public string Model;
        public long FileSystemTotalBytes;
        public long FileSystemFreeBytes;
        public int FileSystemBlockSize;
    }

    //
    //
    // Summary:
    //     Callback info including event type and device.
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AMDeviceNotificationCallbackInfo
    {
        /// <summary>
        /// The field order and Pack = 1 fix the byte layout that native code fills when it calls
        /// DeviceNotificationCallback by ref. Reordering, adding or removing a field shifts every
        /// later field.
        /// </summary>
        internal IntPtr dev_ptr;

        /// <summary>
        /// The values start at 1, so a zeroed struct carries a msg value that matches no
        /// NotificationMessage name.
        /// </summary>
        public NotificationMessage msg;

        internal double unknown;
    }

    //
    //
    // Summary:
    //     Event information.
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct AMDeviceNotification
    {
        /// <summary>
        /// These placeholder fields only fix offsets. With Pack = 1, three uint fields put the
        /// callback field at byte 12 (3 × 4), so none can be removed or resized.
        /// </summary>
        private uint unknown0;

        private uint unknown1;

        private uint unknown2;

        private DeviceNotificationCallback callback;

        private uint unknown3;
    }

    //
    //
    // Summary:
    //     Function signature of a callback for application events, examples of which
    //     being application installation or backup.
    //
    // Parameters:
    //   callback_info:
    //     Event information.
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void APP_Callback(IntPtr callback_info);

    //
    //
    // Summary:
    //     Device application modes.
    public enum ApplicationMode
    {
        //
        //
        // Summary:
        //     Application installation.
        Install,
        //
        //
        // Summary:
        //     Application uninstallation.
        Uninstall,
        //
        //
        // Summary:
        //     Application backup.
        Backup,
        /// <summary>
        /// These aliases share values with Install, Uninstall and Backup, so App_Mode_Delete ==
        /// Uninstall == 1. A switch cannot have case labels for both names, and ToString may return
        /// either name.
        /// </summary>
        App_Mode_Install = Install,
        App_Mode_Delete = Uninstall,
        App_Mode_Backup = Backup
    }

    //
    //
    // Summary:
    //     The method of archival to employ.
    public enum ArchiveTypeEnum
    {
        //
        //
        // Summary:
        //     Everything.
        All,
        //
        //
        // Summary:
        //     Only Applications.
        ApplicationOnly,
        /// <summary>
        /// Because this alias equals ApplicationOnly (1), the implicit DocumentsOnly that follows
        /// still gets 2. A new implicit member inserted above it would shift DocumentsOnly.
        /// </summary>
        CompressArchiveType_NoDocument = ApplicationOnly,
        //
        //
        // Summary:
        //     Only documents.
        DocumentsOnly,
        ApplicationsOnly = ApplicationOnly,
        CompressArchiveType_Complete = All,
        DocumentsData = DocumentsOnly,
        /// <summary>
        /// This is the only member with its own value, 3. appWithoutDocs maps here, not to
        /// ApplicationOnly.
        /// </summary>
        CompressArchiveType_NoMetaData = 3,
        appWithDocs = All,
        appWithoutDocs = CompressArchiveType_NoMetaData
    }

    #region Enums

    /// <summary>
    /// Defines the Transportation method of the iPhone,i.e. USB or Wifi.
    /// </summary>
    public enum ConnetTypeEnum : int
    {
        /// <summary>
        /// The values are explicit because the type is used as an int. Unknown is -1, NULL is 0,
        /// and Wifi aliases WifiConnect (2).
        /// </summary>
        Unknown = -1,
        NULL = 0,
        USBConnect = 1,
        WifiConnect = 2,
        Wifi = WifiConnect
    }

    #endregion

    /// <summary>
    /// A delegate handed to native code as a Cdecl function pointer must stay referenced from
    /// managed code for as long as native code may call it. Otherwise the garbage collector can
    /// reclaim it.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DeviceEventSink(IntPtr str, IntPtr user);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void DeviceNotificationCallback(ref AMDeviceNotificationCallbackInfo callback_info);


    //
    //
    // Summary:
    //     The directory item types.
    public enum DirectoryItems
    {
        //
        //
        // Summary:
        //     Both files and folders.
        All,
        //
        //
        // Summary:
        //     Only files.
        Files,
        //
        //
        // Summary:
        //     Only folders.
        Folders,
        FilesAndDirectories = All,
        FilesOnly = Files
    }

    /// <summary>
    /// Connected = 1, Disconnected = 2, Unknown = 3. default(NotificationMessage) is 0, which has
    /// no name.
    /// </summary>
    public enum NotificationMessage
    {
        //
        //
        // Summary:
        //     The device has connected.
        Connected = 1,
        //
        //
        // Summary:
        //     The device has disconnected.
        Disconnected,
        //
        //
        // Summary:
        //     Unknown event.
        Unknown
    }

    //
    //
    // Summary:
    //     File open modes.
    public enum OpenMode
    {
        //
        //
        // Summary:
        //     No mode.
        None,
        //
        //
        // Summary:
        //     Open for read only.
        Read,
        //
        //
        // Summary:
        //     Open for read/write.
        ReadWrite,
        //
        //
        // Summary:
        //     Open for create and write only. If the file exists it will be overwritten.
        WriteNew,
        /// <summary>
        /// Open, READ_SELF, ReadExisting and _read all equal Read (1). Write, WRITE and _write
        /// equal WriteNew (3). UNKNOWN equals None (0).
        /// </summary>
        Open = Read,
        Write = WriteNew,
        UNKNOWN = None,
        READ_SELF = Read,
        ReadExisting = Read,
        _read = Read,
        WRITE = WriteNew,
        _write = WriteNew
    }


    /// <summary>
    /// IPhone specific restorable device notification callback
    /// </summary>
    /// <param name="callback_Restorable"></param>
    /// <param name="eventval"></param>
    /// <param name="refCon"></param>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void RestorableDeviceRegisterForNotificationCallback(IntPtr callback_Restorable, int eventval, IntPtr refCon);

    //
    //
    // Summary:
    //     File operation level of detail.
    public enum TraceLevel
    {
        //
        //
        // Summary:
        //     Normal logging.
        Normal,
        //
        //
        // Summary:
        //     Verbose logging.
        All
    }
    #region Enums
    /// <summary>
    /// Defines the asset file system access
    /// </summary>
    public enum FileSystemAccess
    {
        /// <summary>
        /// Values are 0, 1 and 2 in declaration order, so the order must be kept.
        /// </summary>
        All = 0,
        Standard,
        RootIfAvailable
    }
    #endregion
}

namespace IPhoneConnector.Exceptions
{
    /// <summary>
    /// base class from which all other IPhoneConnector exceptions inherit
    /// </summary>
    public class BaseIPhoneConnectorException : Exception
    {
        private string _messageId;
        private String[] _msgParas;
        private String _category;

        /// <summary>
        /// message ID
        /// </summary>
        public string MessageId
        {
            get { return _messageId; }
            set { _messageId = value; }
        }

        /// <summary>
        /// parameters used to a give nmesage more context
        /// </summary>
        public String[] MsgParas
        {
            get { return _msgParas; }
            set { _msgParas = value; }
        }

        /// <summary>
        /// type of exception 
        /// </summary>
        public String Category
        {
            get { return _category; }
            set { _category = value; }
        }

        /// <summary>
        /// constructor with only a message ID and optional message parameters
        /// </summary>
        /// <param name="messageId"></param>
        /// <param name="msgParas"></param>
        public BaseIPhoneConnectorException(string messageId, params string[] msgParas)
            : base()
        {
            // The parameterless base leaves Exception.Message as the framework default text. The
            // user-facing text comes from MessageId and MsgParas.
            Category = "IPhoneConnector Exception";
            _messageId = messageId;
            // When no extra arguments are given, params supplies an empty array, not null.
            _msgParas = msgParas;
        }

        /// <summary>
        /// constructor with an inner exception, a message ID and optional message parameters
        /// </summary>
        /// <param name="innerException"></param>
        /// <param name="messageId"></param>
        /// <param name="msgParas"></param>
        public BaseIPhoneConnectorException(Exception innerException, string messageId, params string[] msgParas)
            : base("BaseIPhoneConnectorException", innerException)
        {
            // Here Message is the fixed text "BaseIPhoneConnectorException" rather than the
            // message id.
            Category = "IPhoneConnector Exception";
            _messageId = messageId;
            _msgParas = msgParas;
        }

    }


    /// <summary>
    /// IPhone need input passcode Exception
    /// </summary>
    public class IPhoneNeedInputPasscodeException : BaseIPhoneConnectorException
    {
        public IPhoneNeedInputPasscodeException()
            : base("Message_Ex_NeedInputPasscode") { }
    }

    /// <summary>
    /// Download newtest iTunes Exception
    /// </summary>
    public class DownloadNewtestiTunesException : BaseIPhoneConnectorException
    {
        public DownloadNewtestiTunesException()
            : base("NewtestiPhone_MaxTips") { }
    }

    /// <summary>
    /// device file empty exception
    /// </summary>
    public class DeviceFileEmptyException : BaseIPhoneConnectorException
    {
        public DeviceFileEmptyException()
            : base("FileIsEmpty_Tips") { }
    }

    /// <summary>
    /// iPhone file open fail Exception
    /// </summary>
    public class DeviceFileOpenException : BaseIPhoneConnectorException
    {
        /// <summary>
        /// The argument becomes MessageId, not Exception.Message.
        /// </summary>
        public DeviceFileOpenException(string message)
            : base(message) { }
    }

    /// <summary>
    /// Mobile Driver Version Too Low Exception,it will throw Exception when the device not support some operate.
    /// </summary>
    public class MobileDriverVersionTooLowException : BaseIPhoneConnectorException
    {
        public MobileDriverVersionTooLowException()
            : base("Message_Ex_DriverVersionTooLow") { }
    }
}
