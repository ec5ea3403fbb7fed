using GarviVo.CommonEnum;

namespace GarviVo.Transfer.MediaTrans
{
    /// <summary>
    /// Stands in for the air-traffic (ATH) media sync session that sends tracks and photos to, or
    /// deletes them from, iOS 5+ devices. The session needs the device's ATH service
    /// (ZenteVan.CreateIOS5Service); where that cannot be opened, as on the emulated iPhone, the data
    /// is not prepared and nothing is transferred. The sync protocol itself is not spoken.
    /// </summary>
    public class AirSync : AbstractProgress
    {
        public delegate void SyncFinishedHandler();

        private readonly ZenteVan _zentevan;

        public event SyncFinishedHandler SyncFinishedEvent;

        public AirSync(ZenteVan zentevan, SyncCtrType syncCtrType = SyncCtrType.None, Nodes nodeLevel = default(Nodes))
        {
            _zentevan = zentevan;
            SyncCtrType = syncCtrType;
            NodeLevel = nodeLevel;
        }

        public SyncCtrType SyncCtrType { get; private set; }

        public Nodes NodeLevel { get; private set; }

        /// <summary>
        /// Opens the device's ATH service; false (with an error message) when it cannot be opened.
        /// </summary>
        public override bool PrepareData()
        {
            if (_zentevan.AthServiceInfo == null && !_zentevan.CreateIOS5Service())
            {
                OnFileErrorMessageEvent("MSG_COM_SyncServiceFailed");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Passes the progress of a file copied outside the session (a photo's thumbnail) on to
        /// the listeners.
        /// </summary>
        public void SpecialFileCopyProgress(long totalSize, long copiedSize, int copySize)
        {
            OnFileCopyProgress(totalSize, copiedSize, copySize);
        }

        /// <summary>
        /// Ends the session at once (see the class comment) and reports the sync failed: an error
        /// message, and no finished event.
        /// </summary>
        public override void StartTransfer()
        {
            _zentevan.ManualStopIOS5Service();
            OnFileErrorMessageEvent("MSG_COM_SyncServiceFailed");
        }
    }

    /// <summary>
    /// Stands in for the photo variant of the air-traffic sync session (see AirSync).
    /// </summary>
    public class PhotoAirSync : AirSync
    {
        public PhotoAirSync(ZenteVan zentevan)
            : base(zentevan, SyncCtrType.AddFile, Nodes.Category_Photos)
        {
        }
    }
}
