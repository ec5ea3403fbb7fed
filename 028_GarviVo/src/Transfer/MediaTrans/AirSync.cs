using System;

namespace GarviVo.Transfer.MediaTrans
{
    /// <summary>
    /// Stands in for the air-traffic (ATH) media sync session that sends tracks and photos to
    /// iOS 5+ devices: only the finish notice its callers subscribe to.
    /// </summary>
    public class AirSync
    {
        public event Action SyncFinishedEvent;

        protected void OnSyncFinished()
        {
            SyncFinishedEvent?.Invoke();
        }
    }
}
