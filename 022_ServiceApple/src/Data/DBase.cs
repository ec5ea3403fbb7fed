/*
 * Base for the per-type loaders. Load stores the device, runs the subclass's OnLoadData on the
 * thread pool, and turns any exception into a null result with a warning trace. Subclasses read
 * Device, BackupPath (resolved through AppleDeviceManager by SerialNumber) and iOSVersion. They
 * call OnNeedCloseiCloud when the device reports iCloud in use; it raises iCloudOpened and returns
 * false.
 */
using GarviVo;
using SqliteDAO.DeviceData;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Service.Apple.Data
{
    /// <summary>
    /// data service base
    /// </summary>
    /// <typeparam name="TDataType"></typeparam>
    abstract class DBase<TDataType> where TDataType : class
    {
        public Action iCloudOpened;

        protected ZenteVan Device { get; private set; }

        private Version _iosVersion;

        protected string BackupPath
        {
            get { return AppleDeviceManager.Instance.GetDeviceBackupPath(Device.DeviceInfo.SerialNumber); }
        }

        protected Version iOSVersion
        {
            get
            {
                // Reparsed on every access; a missing or unparsable version becomes 1.0.0, so
                // callers never get null.
                if (!Version.TryParse(Device.DeviceInfo.Version, out this._iosVersion))
                {
                    this._iosVersion = new Version("1.0.0");
                }

                return this._iosVersion;
            }
        }

        protected abstract List<TDataType> OnLoadData();

        public async Task<List<TDataType>> Load(ZenteVan pod, CancellationTokenSource tokenSource)
        {
            // Set before the task starts, so OnLoadData and BackupPath see the pod passed to this
            // call.
            this.Device = pod;
            try
            {
                // The token only keeps the task from starting; once OnLoadData runs, it does not
                // observe the token. A cancellation before start surfaces from the await as a
                // cancellation exception, which the outer catch turns into null.
                return await Task.Run<List<TDataType>>(() =>
                {
                    try
                    {
                        List<TDataType> datas = this.OnLoadData();
                        LogInfo($"data count: {datas?.Count}");
                        return datas;
                    }
                    catch (Exception e)
                    {
                        LogWarning($"load data ex: {e}");
                        return null;
                    }
                }, tokenSource.Token);
            }
            catch (Exception e)
            {
                LogWarning($"load data task ex: {e}");
                return null;
            }
        }

        protected void LogInfo(string msg)
        {
            System.Diagnostics.Trace.TraceInformation("[" + GetType().Name + "]: " + msg);
        }

        protected void LogWarning(string msg)
        {
            System.Diagnostics.Trace.TraceWarning("[" + GetType().Name + "]: " + msg);
        }

        protected bool OnNeedCloseiCloud()
        {
            // Returns false unconditionally, so each subclass do/while loop ends after one pass
            // and the load is abandoned.
            iCloudOpened?.Invoke();
            return false;
        }
    }
}
