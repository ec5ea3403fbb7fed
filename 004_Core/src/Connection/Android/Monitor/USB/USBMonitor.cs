/*
 * Watches Windows WMI for USB plug and unplug events and drives each Android phone found through
 * an adb-based connection sequence. StartMonitor first reads the bundled APK's version with aapt,
 * then subscribes to USB events. Each event is parsed into an AdbDevice and registered with the
 * ConnectionService singleton. Under a lock, the next waiting device is connected by checking its
 * adb listing, the app's presence and version, then uninstalling or installing, starting the
 * activity and opening TCP forwards. Listeners answer many published events with a bool that
 * decides whether a step continues. Every adb command runs through ExecuteCmd, guarded by a shared
 * two-minute watchdog timer.
 */
using Core.Connection.Android.Enums;
using Core.Connection.Android.Model.Args;
using Core.Connection.Android.Monitor.USB.Driver;
using Core.Connection.Android.Utilities;
using Core.Samsung.Service;
using Project.AndroidData.Connect;
using Project.AndroidData.Connect.Enums;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using static Core.Connection.Android.ConnectionService;
using static Core.AndroidConnect.New.DeviceConnection;
using Core.AndroidConnect.New;
using Core.AndroidConnect.New.Info;

namespace Core.Connection.Android.Monitor.USB
{
    class USBMonitor : MonitorBase
    {
        /// <summary>
        /// WMI watchers created by AttachUSBChangEvent for creation and deletion of
        /// Win32_USBControllerDevice instances; StopMonitor stops them if they exist.
        /// </summary>
        private ManagementEventWatcher insertWatcher;
        private ManagementEventWatcher removeWatcher;
        private const string aaptName = "aapt.exe";
        /// <summary>
        /// aapt arguments; {0} receives the APK path relative to the application base directory.
        /// </summary>
        private const string cmd_dumpapk = "dump badging {0}";
        /// <summary>
        /// Stays 0.0.0 when aapt or the APK is missing, and 0.0.0 never compares greater than a
        /// parsed device version, so no reinstall is requested.
        /// </summary>
        private Version _localApkVersion = new Version(0, 0, 0);
        /// <summary>
        /// Source for the current already-connected scan; each ReconnectAlreadyConnectedUSB call
        /// cancels the previous source and replaces it.
        /// </summary>
        private CancellationTokenSource cancellationToken;
        #region cmd
        private const string cmd_ListDevice = "adb devices";
        /// <summary>
        /// {0} is the adb serial and {1} the package filter; pm prints matching packages as
        /// "package:&lt;name&gt;" lines, which IsExistsApp looks for.
        /// </summary>
        private const string cmd_CheckApp = "adb.exe -s {0} shell pm list packages {1}";
        private const string cmd_InstallApk = "adb.exe -s {0} install {1}";
        /// <summary>
        /// The same "Success" marker is also used to judge the uninstall output in UninstallApp.
        /// </summary>
        private const string cmd_InstallApk_MatchResult_Success1 = "Success";
        /// <summary>
        /// An already-installed package is counted as a successful install.
        /// </summary>
        private const string cmd_InstallApk_MatchResult_Success2 = "INSTALL_FAILED_ALREADY_EXISTS";
        private const string cmd_RunApp = "adb.exe -s {0} shell am start {1}/{2}";
        /// <summary>
        /// Prefix of the output of am start for a launcher intent; StartupApp counts a launch as
        /// successful only when the output contains it.
        /// </summary>
        private const string cmd_RunApp_MatchReult_Success = "Starting: Intent { act=android.intent.action.MAIN cat=[android.intent.category.LAUNCHER]";
        private const string cmd_RemoveTCPForward = "adb -s {0} forward --remove-all";
        #endregion
        /// <summary>
        /// Held by OnDeviceChanged around the whole blocking connect of a device, so arrivals
        /// connect one at a time within this monitor.
        /// </summary>
        private object _lockConnect = new object();
        private bool _isConnectingDevices;
        public USBMonitor() : base(ConnectedType.USB)
        {
        }
        /// <summary>
        /// The version check runs synchronously before the watchers are attached, so
        /// _localApkVersion is set before any arrival can compare against it.
        /// </summary>
        internal override void StartMonitor()
        {
            CheckLocalApkVersion();
            AttachUSBChangEvent();
        }
        internal override void StopMonitor()
        {
            insertWatcher?.Stop();
            removeWatcher?.Stop();
        }
        /// <summary>
        /// Extracts aapt.exe from embedded resources when it is absent, then dumps the APK's
        /// badging and parses it into _localApkVersion. A missing APK also raises an Apk_NotExists
        /// monitor error; a missing aapt only logs.
        /// </summary>
        private void CheckLocalApkVersion()
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, aaptName);
            if (!File.Exists(path))
            {
                ResourceTool.ReleaseResource(aaptName, path);
            }
            string apkFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath);
            // Ends any aapt.exe already running before a new one is started.
            ProcessTool.EndProcess("aapt.exe");
            // Checked again because ReleaseResource may not have produced the file.
            if (!File.Exists(path))
            {
                Trace.TraceWarning("aapt.exe is not exist");
                return;
            }
            if (!File.Exists(apkFile))
            {
                Trace.TraceWarning("apk <" + apkFile + "> is not exists");
                PublishMonitorErrorEventAsync(new ArgsMonitor
                {
                    Type = MonitorErrorType.Apk_NotExists
                });
                return;
            }
            var info = ProcessTool.RunProcessWidthOutput(path, string.Format(cmd_dumpapk, DeviceConfig.appPath));
            AnalysisLocalApkInfo(info);
        }
        /// <summary>
        /// Parses aapt badging lines into a map. For each line that starts with one of the listed
        /// keys, it strips "key:" and splits the rest on spaces. With two or more tokens, every
        /// token of the form a=b becomes an entry of a sub-map; otherwise the raw remainder is
        /// stored. Example: "package: name='p' versionCode='7' versionName='1.2.3'" gives
        /// versionName "'1.2.3'", which becomes 1.2.3 once the quotes are removed. Dictionary.Add
        /// throws if the same key is added twice.
        /// </summary>
        private void AnalysisLocalApkInfo(string info)
        {
            if (string.IsNullOrEmpty(info))
            {
                return;
            }
            string[] cmds = new string[] { "package", "sdkVersion", "targetSdkVersion", "launchable-activity" };
            // Only CRLF separates lines here; output using bare LF stays one entry and can match
            // at most one key.
            string[] splits = info.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Dictionary<string, object> dic = new Dictionary<string, object>();
            foreach (var split in splits)
            {
                for (int i = 0; i < cmds.Length; i++)
                {
                    if (split.StartsWith(cmds[i]))
                    {
                        // Replace removes every occurrence of "key:", not only the leading one.
                        string res = split.Replace(cmds[i] + ":", "");
                        string[] resultSplits = res.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        if (resultSplits != null && resultSplits.Length > 1)
                        {
                            Dictionary<string, string> dicSub = new Dictionary<string, string>();
                            foreach (var resultSplit in resultSplits)
                            {
                                var subkv = resultSplit.Split(new string[] { "=" }, StringSplitOptions.RemoveEmptyEntries);
                                if (subkv != null && subkv.Length > 1)
                                {
                                    dicSub.Add(subkv.First(), subkv[1]);
                                }
                            }
                            dic.Add(cmds[i], dicSub);
                        }
                        else
                        {
                            dic.Add(cmds[i], res);
                        }
                    }
                }
            }
            if (dic.ContainsKey("package"))
            {
                // The as-cast yields null when the package line had a single token and was stored
                // as a plain string, which skips the version update.
                var dicPackage = dic["package"] as Dictionary<string, string>;
                if (dicPackage != null)
                {
                    if (dicPackage.ContainsKey("versionName"))
                    {
                        // When parsing fails, Version.TryParse stores null in the field. A null
                        // local version is never greater than a device version, so
                        // CheckIsNeedReinstallApp then returns false.
                        Version.TryParse(dicPackage["versionName"]?.ToString().Replace("'", ""), out _localApkVersion);
                    }
                }
            }
        }
        /// <summary>
        /// Asks the phone for its package dump and requests a reinstall only when the local APK
        /// version is strictly greater. Example: local 1.2.3 and device 1.2.0 give true; equal
        /// versions, or a device string such as "1.2.3-beta" that TryParse rejects, give false.
        /// </summary>
        private bool CheckIsNeedReinstallApp(AdbDevice device)
        {
            bool isNeedUpdate = false;
            string deviceVersion = "";
            string result = ExecuteCmd(string.Format("adb -s {0} shell dumpsys package {1}", device.SerialNumber, DeviceConfig.packageName));

            if (!string.IsNullOrEmpty(result))
            {
                deviceVersion = AnalysisAppInfo(result);
                if (Version.TryParse(deviceVersion, out Version deviceVer))
                {
                    isNeedUpdate = _localApkVersion > deviceVer;
                }
            }
            WriteDeviceAction("Update App", device, string.Format("result: {0}, local:{1}, device: {2}", isNeedUpdate, _localApkVersion, deviceVersion));
            return isNeedUpdate;
        }
        /// <summary>
        /// Looks for the "Packages:" section of dumpsys output and returns the first later line
        /// containing versionName, trimmed and without "versionName=". Example: "
        /// versionName=2.0.1" yields "2.0.1". The result is "" when the marker is absent, at index
        /// 0, or followed by no versionName line.
        /// </summary>
        private string AnalysisAppInfo(string appinfo)
        {
            string result = "";
            string p = "Packages:";
            int pIndex = appinfo.IndexOf(p);
            if (pIndex > 0)
            {
                int spaceIndex = pIndex + p.Length;
                string sysPartInfo = appinfo.Substring(spaceIndex, appinfo.Length - spaceIndex);
                if (!string.IsNullOrEmpty(sysPartInfo))
                {
                    string[] infos = sysPartInfo.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    if (infos != null && infos.Count() > 0)
                    {
                        foreach (var info in infos)
                        {
                            if (info.Contains("versionName"))
                            {
                                result = info.Trim().Replace("versionName=", "");
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Uninstall is judged only by the "Success" substring in the output. The output is logged
        /// only when uninstall failed.
        /// </summary>
        private bool UninstallApp(AdbDevice device)
        {
            bool isSuccess = false;
            var result = ExecuteCmd(string.Format("adb -s {0} uninstall {1}", device.SerialNumber, DeviceConfig.packageName));
            if (!string.IsNullOrEmpty(result))
            {
                isSuccess = result.Contains(cmd_InstallApk_MatchResult_Success1);
            }
            WriteDeviceAction("Uninstall App", device, isSuccess ? "" : "result: " + result);
            return isSuccess;
        }
        /// <summary>
        /// Rescans the USB devices already attached, for example after the monitor starts late.
        /// Each entity whose PnP ID has a VID and PID is parsed, and those with a serial and a
        /// known brand are collected. Each is then sent through OnDeviceChanged as an arrival, one
        /// after another.
        /// </summary>
        internal async Task ReconnectAlreadyConnectedUSB()
        {
            cancellationToken?.Cancel();
            var cancellation = new CancellationTokenSource();
            cancellationToken = cancellation;
            await Task.Run(async() =>
            {
                // Zero IDs and an empty class GUID produce a pattern that matches any VID/PID
                // pair.
                var managements = GetManagementObjectCollection(GetQueryPNPString(0, 0, Guid.Empty));
                if (managements != null)
                {
                    List<AdbDevice> devices = new List<AdbDevice>();
                    foreach (var management in managements)
                    {
                        try
                        {
                            // Reading a property an entity lacks throws; the empty catch lets the
                            // scan go on to the next steps for that entity.
                            if (management.GetPropertyValue("PNPClass")?.ToString() == "libusb devices")
                            {
                                new BypassService().UninstallDriver();

                                // Blocks the pool thread for five seconds after each driver
                                // uninstall.
                                Thread.Sleep(5000);
                            }
                        }
                        catch (Exception)
                        {
                        }

                        var model = await AnalysisSignleDevice(management);
                        // Entities without a serial are skipped silently; those with a serial but
                        // no brand are logged as unsupported.
                        if (model != null && !model.IsSerialNumberEmpty)
                        {
                            if (string.IsNullOrEmpty(model.Brand))
                            {
                                Trace.TraceWarning("vid<" + model.VID + ">, pid<" + model.PID + ">, serialNumber<" + model.SerialNumber + "> is not support");
                                continue;
                            }
                            else
                            {
                                devices.Add(model);
                            }
                        }
                    }
                    // Each arrival is awaited, so a device's whole connect attempt finishes before
                    // the next one starts.
                    foreach (var device in devices)
                    {
                        await OnDeviceChanged(device, false);
                    }
                }
            }, cancellationToken.Token);

        }
        /// <summary>
        /// Returns null when the query throws, and callers test for null before enumerating.
        /// </summary>
        private ManagementObjectCollection GetManagementObjectCollection(string queryString)
        {
            ManagementObjectCollection managements = null;
            try
            {
                ManagementObjectSearcher mos = new ManagementObjectSearcher(queryString);
                managements = mos.Get();
            }
            catch (Exception ex)
            {
                Trace.TraceError("get ManagementObjectCollection of <" + queryString + "> failed: " + ex.Message);

            }
            return managements;
        }
        /// <summary>
        /// Builds a WQL query on Win32_PnPEntity. In WQL LIKE, "_" matches any single character, so
        /// "[_]" matches a literal underscore and "____" matches any four characters. A zero ID
        /// acts as a wildcard. Example: vendorID 0x00AB with productID 0 gives
        /// '%VID[_]00AB&amp;PID[_]____%'.
        /// </summary>
        private string GetQueryPNPString(ushort vendorID, ushort productID, Guid classGuid)
        {
            string strVID;
            if (vendorID == 0)
            {
                if (productID == 0)
                {
                    strVID = "'%VID[_]____&PID[_]____%'";
                }
                else
                {
                    strVID = "'%VID[_]____&PID[_]" + productID.ToString("X4") + "%'";
                }
            }
            else
            {
                if (productID == 0)
                {
                    strVID = "'%VID[_]" + vendorID.ToString("X4") + "&PID[_]____%'";
                }
                else
                {
                    strVID = "'%VID[_]" + vendorID.ToString("X4") + "&PID[_]" + productID.ToString("X4") + "%'";
                }
            }
            string queryString;
            if (classGuid == Guid.Empty)
            {
                queryString = "SELECT * FROM Win32_PnPEntity WHERE PNPDeviceID LIKE" + strVID;
            }
            else
            {
                // Format "B" writes the GUID in braces, the form stored in ClassGuid.
                queryString = "SELECT * FROM Win32_PnPEntity WHERE PNPDeviceID LIKE" + strVID + " AND ClassGuid='" + classGuid.ToString("B") + "'";
            }
            return queryString;
        }

        /// <summary>
        /// Fire-and-forget handler body for both watchers. Events that yield no device are dropped.
        /// IsCanSubmitAction is set before SubmitTracing is called, and only arrivals are traced as
        /// "Connecting".
        /// </summary>
        private async Task HandleUSBChangedEvent(EventArrivedEventArgs args, bool isRemoveEvent)
        {
            var device = await AnalysisEvent(args);
            if (device == null)
            {
                return;
            }
            device.IsCanSubmitAction = true;
            if (!isRemoveEvent)
            {
                device.SubmitTracing("Connecting", "");
            }
            await OnDeviceChanged(device, isRemoveEvent);
        }
        /// <summary>
        /// Reads TargetInstance, the Win32_USBControllerDevice instance of the creation or deletion
        /// event. Any exception is logged, published as ConnectFailedType.Exception, and ends with
        /// null.
        /// </summary>
        private async Task<AdbDevice> AnalysisEvent(EventArrivedEventArgs args)
        {
            AdbDevice model = null;
            try
            {
                var target = args.NewEvent.GetPropertyValue("TargetInstance") as ManagementBaseObject;
                if (target != null)
                {
                    model = await AnalysisSignleDevice(target);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("analysis usb change event exception: " + ex.Message);
                PublishConnectFailedEventAsync(new ArgsConnectFailed
                {
                    Type = ConnectFailedType.Exception
                });
            }
            return model;
        }
        /// <summary>
        /// Walks the object's properties and parses the first Dependent or PNPDeviceID value that
        /// contains both VID_ and PID_ tokens. The serial is the backslash-separated segment after
        /// the VID/PID segment. In a Dependent reference, backslashes are doubled, so a value like
        /// \\H\root\cimv2:Win32_PnPEntity.DeviceID="USB\\VID_x&amp;PID_y\\S" splits into nine parts
        /// with "S\"" at index 8. A plain PNPDeviceID USB\VID_x&amp;PID_y\S splits into three parts
        /// with S at index 2.
        /// </summary>
        private async Task<AdbDevice> AnalysisSignleDevice(ManagementBaseObject management)
        {
            return await Task.Run(() =>
            {
                AdbDevice device = null;
                foreach (var p in management.Properties)
                {
                    bool isCanParse = false;
                    if (p.Name.Equals("Dependent", StringComparison.InvariantCulture))
                    {
                        isCanParse = true;
                    }
                    else if (p.Name.Equals("PNPDeviceID", StringComparison.InvariantCulture))
                    {
                        isCanParse = true;
                    }
                    if (isCanParse)
                    {
                        //isCanParse is true mean is contains vid and pid;
                        var vidMatch = Regex.Match(p.Value.ToString(), "VID_[0-9|A-Z]{4}");
                        var pidMatch = Regex.Match(p.Value.ToString(), "PID_[0-9|A-Z]{4}");
                        if (vidMatch.Success && pidMatch.Success)
                        {
                            string vid = vidMatch.Value;
                            string pid = pidMatch.Value;
                            string serialNumber = "";
                            var splits = p.Value.ToString().Split('\\');
                            if (splits.Length > 8)
                            {
                                // A segment containing "&" is not taken as a serial, and the
                                // serial stays empty.
                                if (!(splits[8]).Contains("&"))
                                {
                                    serialNumber = splits[8].Replace("\"", "");
                                }                                
                            }
                            else if (splits.Length > 2)
                            {
                                if (!(splits[2]).Contains("&"))
                                {
                                    serialNumber = splits[2].Replace("\"", "");
                                }
                                
                            }
                            else
                            {
                                // Fewer than three segments leave no serial segment, so parsing
                                // stops with device still null.
                                break;
                            }
                            // Only letters, digits and . _ : - are accepted; anything else blanks
                            // the serial, which later callers treat as not connectable.
                            if (!Regex.IsMatch(serialNumber, "^[A-Za-z0-9._:-]*$"))
                            {
                                serialNumber = "";
                            }

                            device = new AdbDevice
                            {
                                VID = vid,
                                PID = pid,
                                SerialNumber = serialNumber,
                                Brand = AndroidBrandTool.GetBrand(vid),
                                Status = DeviceStatus.Waitting
                            };
                            Trace.TraceInformation("analysis device: Vid<" + vid + ">, Pid<" + pid + ">, SerialNumber<" + serialNumber + ">, Brand<" + device.Brand + ">");
                            // The first property that parses wins; the remaining properties are
                            // not examined.
                            break;
                        }
                    }
                }
                return device;
            });
        }
        /// <summary>
        /// For a removal, the device is always dropped from the removable list and that change is
        /// published. The adb device is deregistered only when it has a serial and a brand, and its
        /// token is cancelled so an ongoing connect stops at its next cancellation check. For an
        /// arrival, the device is registered and, if still waiting, a connect is run under the
        /// lock.
        /// </summary>
        private async Task OnDeviceChanged(AdbDevice device, bool isRemoved)
        {
            WriteDeviceAction("Device Changed", device, isRemoved ? "Remove" : "Connect");
            await Task.Run(async () =>
            {
                if (isRemoved)
                {
                    ConnectionService.Instance.TryRemoveRemovableDevice(device, out UsbDevice removableDevice);
                    PublishRemovableDeviceChangedEventAsync(new ArgsRemovableDeviceChanged
                    {
                        IsRemove = isRemoved,
                        Device = device
                    });
                    if (device.IsSerialNumberEmpty)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(device.Brand))
                    {
                        return;
                    }

                    {
                        if (ConnectionService.Instance.TryRemoveDevice(device, out AdbDevice removedDevice))
                        {
                            // Cancels the registered instance, which is the one a running
                            // ConnectDevice checks, not the freshly parsed event object.
                            removedDevice.CancellationToken.Cancel();
                            removedDevice.Status = DeviceStatus.Removed;
                            removedDevice.OnDisconnect();
                            PublishDisconnectedMessageEventAsync(new ArgsDisconnected
                            {
                                Device = device,
                                Type = DisconnectByType.RemoveUSBCable
                            });
                        }
                        else
                        {
                            WriteDeviceAction("Device Changed", device, "remove false");
                        }
                    }
                }
                else
                {
                    //add to toList
                    ConnectionService.Instance.TryAddRemovabledDevice(device);
                    PublishRemovableDeviceChangedEventAsync(new ArgsRemovableDeviceChanged
                    {
                        IsRemove = isRemoved,
                        Device = device
                    });
                    // The removable-device list and its event are updated even when USB
                    // connections are switched off; only the adb connect is skipped.
                    if (!ConnectionService.IsUSBConnectionAvailable)
                    {
                        Trace.TraceWarning("a connection message was received but will not be processed");
                        return;
                    }
                    await Task.Yield();
                    if (device.IsSerialNumberEmpty)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(device.Brand))
                    {
                        return;
                    }

                    if (ConnectionService.Instance.TryAddDevice(device))
                    {
                        // The lock is held through the whole blocking connect, so concurrent
                        // arrivals wait here instead of connecting in parallel.
                        lock (_lockConnect)
                        {
                            // Only a device still Waiting starts a connect; LoopConnectDevice then
                            // takes the next waiting device from ConnectionService, which need not
                            // be this one.
                            if (device.Status == DeviceStatus.Waitting)
                            {
                                PublishConnectingEventAsync(new ArgsConnecting
                                {
                                    Device = device,
                                    Type = ConnectingType.Arrived
                                }).Wait();
                                LoopConnectDevice();
                            }
                        }
                    }
                    else
                    {
                        WriteDeviceAction("Device Changed", device, "add false");
                    }                                     
                }
            });
        }

        /// <summary>
        /// Runs one connect attempt synchronously for the next waiting device and reports a
        /// ConnectFailed disconnect unless it ends Connected. If the device's token is cancelled
        /// before the task starts, Wait throws, and the catch publishes both the failure and the
        /// disconnect.
        /// </summary>
        private void LoopConnectDevice()
        {
            AdbDevice device = null;

            try
            {
                device = ConnectionService.Instance.GetNextWaittingDevice();
                if (device == null)
                {
                    return;
                }
                Task.Run(async () =>
                {
                    await ConnectDevice(device);
                }, device.CancellationToken.Token).Wait();

                // Early returns on cancellation leave the status at Connecting, so those also
                // arrive here as failures.
                if (device.Status != DeviceStatus.Connected)
                {
                    Trace.TraceWarning(string.Format("device status is <{0}(canceled: {1})> after connected", device.Status, device.CancellationToken.IsCancellationRequested));
                    PublishDisconnectedMessageEventAsync(new ArgsDisconnected
                    {
                        Device = device,
                        Type = DisconnectByType.ConnectFailed
                    });
                }

            }
            catch (Exception ex)
            {
                PublishConnectFailedEventAsync(new ArgsConnectFailed
                {
                    Device = device,
                    Type = ConnectFailedType.ExceptionConnectDevice
                });
                if (device != null)
                {
                    PublishDisconnectedMessageEventAsync(new ArgsDisconnected
                    {
                        Device = device,
                        Type = DisconnectByType.ConnectFailed
                    });
                }
                Trace.TraceWarning("connect device exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Runs the connect sequence: it checks the adb listing, checks the app and its version,
        /// uninstalls or installs as needed, starts the app, and opens forwards. Cancellation is
        /// checked after almost every awaited step. retryCount limits the recursive retries started
        /// when the user is asked to enable USB debugging; each retry passes one less. From the
        /// default of 3, that allows at most three nested attempts.
        /// </summary>
        private async Task ConnectDevice(AdbDevice device, int retryCount = 3)
        {
            if (device.Status == DeviceStatus.Removed)
            {
                return;
            }

            WriteDeviceAction("Device Connecting", device, string.Format("retry count:{0}", retryCount));
            Trace.WriteLine("connect <" + device.Brand + "(" + device.SerialNumber + ")>");
            device.Status = DeviceStatus.Connecting;
            // Listeners may answer false to stop the attempt before any adb work.
            bool isContinue = await PublishConnectingEventAsync(new ArgsConnecting
            {
                Device = device,
                Type = ConnectingType.BeginConnecting
            });
            if (device.CancellationToken.IsCancellationRequested)
            {
                return;
            }
            //try special device
            if (isContinue)
            {
                // Only Huawei devices get the extra driver check; every other brand passes with
                // true.
                isContinue = await OnConnectSpeciallyDevice(device, retryCount);
            }
            if (device.CancellationToken.IsCancellationRequested)
            {
                return;
            }
            if (!isContinue)
            {
                //retry failed
                Trace.TraceWarning("connect return after connecting msg");
                device.Status = DeviceStatus.ConnectFailed;
                return;
            }
            //if <emulator>, brand is null;       
            bool ret = await IsExistsDevice(device);
            if (device.CancellationToken.IsCancellationRequested)
            {
                return;
            }
            if (ret)
            {
                // Progress events whose result is not awaited are informational only and cannot
                // stop the sequence.
                PublishConnectingEventAsync(new ArgsConnecting
                {
                    Device = device,
                    Type = ConnectingType.CheckApp
                });

                // isContinue comes back false only when a Samsung user declines closing the secure
                // folder. Returning then leaves the status unchanged.
                ret = IsExistsApp(device, ref isContinue);
                if (!isContinue)
                {
                    return;
                }
                if (device.CancellationToken.IsCancellationRequested)
                {
                    return;
                }
                if (ret)
                {
                    //check app is update
                    PublishConnectingEventAsync(new ArgsConnecting
                    {
                        Device = device,
                        Type = ConnectingType.CheckAppVersion
                    });

                    // A reinstall sets ret to false, so the install block below runs after the
                    // uninstall.
                    if (CheckIsNeedReinstallApp(device))
                    {
                        if (device.CancellationToken.IsCancellationRequested)
                        {
                            return;
                        }
                        ret = false;
                        //uninstall
                        PublishConnectingEventAsync(new ArgsConnecting
                        {
                            Device = device,
                            Type = ConnectingType.UninstallOldApp
                        });

                        if (!UninstallApp(device))
                        {
                            if (device.CancellationToken.IsCancellationRequested)
                            {
                                return;
                            }
                            // If the listener chooses to continue after a failed uninstall, the
                            // install block still runs and can succeed through the already-exists
                            // marker.
                            if (!await PublishConnectFailedEventAsync(new ArgsConnectFailed
                            {
                                Device = device,
                                Type = ConnectFailedType.UninstallAppFailed
                            }))
                            {
                                device.Status = DeviceStatus.ConnectFailed;
                                device.SubmitTracing("Android Connection Result", "Result: Failure, Click Cancel When Uninstall App Failed");
                                return;
                            }
                            if (device.CancellationToken.IsCancellationRequested)
                            {
                                return;
                            }
                        }
                    }
                }
                if (!ret)
                {
                    //install app
                    int count = 3;
                    do
                    {
                        PublishConnectingEventAsync(new ArgsConnecting
                        {
                            Device = device,
                            Type = ConnectingType.InstallApp
                        });

                        ret = await InstallApp(device);
                        if (device.CancellationToken.IsCancellationRequested)
                        {
                            return;
                        }
                        if (ret)
                        {
                            await Task.Delay(500);
                            if (device.CancellationToken.IsCancellationRequested)
                            {
                                return;
                            }
                            break;
                        }
                        else
                        {
                            ret = await PublishConnectFailedEventAsync(new ArgsConnectFailed
                            {
                                Device = device,
                                Type = ConnectFailedType.InstallApkFailed
                            });
                            if (!ret)
                            {
                                break;
                            }
                        }

                    } while (count-- > 0);
                    // count < 0 catches the case where all four installs failed while every
                    // listener answer was true, so ret alone would not show the failure.
                    if (!ret || count < 0)
                    {
                        device.Status = DeviceStatus.ConnectFailed;
                        device.SubmitTracing("Android Connection Result", "Result: Failure, Install App Failed");
                    }
                }
                if (ret)
                {
                    //startup app
                    PublishConnectingEventAsync(new ArgsConnecting
                    {
                        Device = device,
                        Type = ConnectingType.StartupApp
                    });
                    // Allows up to three force-stop resets, which means at most four
                    // startup-and-connect rounds. The count goes 3, 2, 1, 0, and the fourth reset
                    // request breaks out.
                    int resetRetryCount = 3;
                    while (true)
                    {
                        var success = false;
                        int waitTimeAfterExecuted = 10;
                        // Up to ten launch attempts per round, each followed by a 2000 ms wait.
                        while (waitTimeAfterExecuted-- > 0)
                        {
                            // Cancellation leaves success false, so a cancelled launch is also
                            // reported as StartupAppFailed.
                            if (device.CancellationToken.IsCancellationRequested)
                            {
                                break;
                            }
                            if (await StartupApp(device, 2000))
                            {
                                success = true;
                                break;
                            }
                        }
                        if (!success)
                        {
                            device.SubmitTracing("Android Connection Result", "Result: Failure, Not Open Apk");
                            PublishConnectFailedEventAsync(new ArgsConnectFailed
                            {
                                Device = device,
                                Type = ConnectFailedType.StartupAppFailed
                            });
                            break;
                        }

                        ExecuteCmd(string.Format("adb -s {0} forward --remove", device.SerialNumber));
                        // Each call picks a fresh local port, so the HTTP, WebSocket and
                        // clean-socket endpoints each get their own forward to the phone.
                        device.IP = string.Format("127.0.0.1:{0}", TcpForward(device.SerialNumber, DeviceConfig.phonePort));
                        device.SocketIP = string.Format("ws://127.0.0.1:{0}", TcpForward(device.SerialNumber, DeviceConfig.phoneSocket));
                        device.CleanSocketIP = string.Format("127.0.0.1:{0}", TcpForward(device.SerialNumber, DeviceConfig.phoneCleanSocket));
                        bool isNeedReset = false;
                        // isNeedReset asks for another round. Status Connected, which
                        // LoopConnectDevice checks, is not assigned anywhere in this class.
                        CreateConnection(device, ref isNeedReset);

                        if (!isNeedReset)
                        {
                            break;
                        }
                        else
                        {
                            if (resetRetryCount-- <= 0)
                            {
                                break;
                            }
                            // The app is stopped so the next round's am start launches it afresh.
                            ExecuteCmd(string.Format("adb.exe -s {0} shell am force-stop {1}", device.SerialNumber, DeviceConfig.packageName));
                        }
                    }
                }
            }
            else
            {
                // Not listed by adb and with no brand means a vendor ID that AndroidBrandTool did
                // not recognise.
                if (string.IsNullOrEmpty(device.Brand))
                {
                    Trace.TraceWarning("device brand is empty<serialNumber:" + device.SerialNumber + ">, not support to connect, vid: " + device.VID);
                    PublishConnectFailedEventAsync(new ArgsConnectFailed
                    {
                        Device = device,
                        Type = ConnectFailedType.DeviceNotSupport
                    });
                    device.Status = DeviceStatus.ConnectFailed;
                }
                else
                {
                    //check driver
                    ADBDriver driver = new ADBDriver();
                    PublishConnectingEventAsync(new ArgsConnecting
                    {
                        Device = device,
                        Type = ConnectingType.CheckAdbDriver
                    });
                    // A driver that is present but not seeing the device is taken to mean USB
                    // debugging is off, which is handled in the else branch.
                    if (!driver.IsInstalled())
                    {
                        if (device.CancellationToken.IsCancellationRequested)
                        {
                            return;
                        }
                        PublishConnectingEventAsync(new ArgsConnecting
                        {
                            Device = device,
                            Type = ConnectingType.InstallADBDriver
                        });
                        // A successful driver install publishes success but does not retry; the
                        // status stays Connecting, and LoopConnectDevice reports a failed connect.
                        if (!driver.Install())
                        {
                            device.SubmitTracing("Android Connection Result", "Result: Failure, Not Install ADB Driver");
                            device.Status = DeviceStatus.ConnectFailed;
                            PublishConnectFailedEventAsync(new ArgsConnectFailed
                            {
                                Device = device,
                                Type = ConnectFailedType.UnstallADBDriverFailed
                            });
                        }
                        else
                        {
                            if (device.CancellationToken.IsCancellationRequested)
                            {
                                return;
                            }
                            PublishConnectingEventAsync(new ArgsConnecting
                            {
                                Device = device,
                                Type = ConnectingType.InstallADBDriverSuccess
                            });
                        }
                    }
                    else
                    {
                        bool res = await PublishConnectFailedEventAsync(new ArgsConnectFailed
                        {
                            Device = device,
                            Type = ConnectFailedType.OpenUSBDebug
                        });
                        if (device.CancellationToken.IsCancellationRequested)
                        {
                            return;
                        }
                        // A retry needs both the user's consent and a remaining count; otherwise
                        // the attempt ends as ConnectFailed.
                        if (res && retryCount > 0)
                        {
                            await Task.Delay(300);
                            if (device.CancellationToken.IsCancellationRequested)
                            {
                                return;
                            }
                            await ConnectDevice(device, --retryCount);
                        }
                        else
                        {
                            device.Status = DeviceStatus.ConnectFailed;
                            device.SubmitTracing("Android Connection Result", "Result: Failure, Not Open USB Debug");
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Maps a free local port to the phone's port with adb forward and returns the local port.
        /// The command output is not checked.
        /// </summary>
        private int TcpForward(string serialNumber, int phonePort)
        {
            var localport = GetNextAvailableLocalPort();
            Trace.WriteLine(string.Format("tcpforward: {0}-->{1}", localport, phonePort));
            ExecuteCmd(string.Format("adb.exe -s {0} forward tcp:{1} tcp:{2}", serialNumber, localport, phonePort));
            return localport;
        }
        private async Task<bool> OnConnectSpeciallyDevice(AdbDevice device, int tryCount)
        {
            bool res = true;
            //huawei
            if (device.Brand.Equals("huawei", StringComparison.OrdinalIgnoreCase))
            {
                res = await OnConnectHuaWei(device, tryCount);
            }

            return res;
        }

        /// <summary>
        /// When the driver check fails, the user is prompted to enable USB debugging and then MTP.
        /// A retry follows only if both prompts are accepted and tries remain. The method returns
        /// false whenever the driver is missing, even after a nested retry, so the outer attempt
        /// stops.
        /// </summary>
        private async Task<bool> OnConnectHuaWei(AdbDevice device, int tryCount)
        {
            bool res = true;
            var has = IsExistsHuaWeiADBDriver(device);
            //install failed then reconnect
            if (!has)
            {
                bool ret = await PublishConnectFailedEventAsync(new ArgsConnectFailed
                {
                    Device = device,
                    Type = ConnectFailedType.OpenUSBDebug
                });
                if (ret)
                {
                    ret = await PublishConnectFailedEventAsync(new ArgsConnectFailed
                    {
                        Device = device,
                        Type = ConnectFailedType.OpenMTP
                    });
                }
                if (ret && tryCount > 0)
                {
                    await Task.Delay(300);
                    await ConnectDevice(device, --tryCount);
                }
                else
                {
                    device.SubmitTracing("Android Connection Result", "Result: Failure, Not Open USB Debug HuaWei");
                }
                res = false;
            }
            return res;
        }
        /// <summary>
        /// Scans every PnP entity for one with the checked vendor ID whose caption or description
        /// mentions ADB. An entity without one of these properties throws, which is caught and also
        /// ends in false. Every false result submits a failure trace, even when a retry follows.
        /// </summary>
        private bool IsExistsHuaWeiADBDriver(AdbDevice device)
        {
            try
            {
                using (var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity"))
                {
                    foreach (var mo in searcher.Get())
                    {
                        var match = Regex.Match(mo["PNPDeviceID"].ToString(), "VID_[0-9|A-Z]{4}");
                        if (match.Success)
                        {
                            if (match.Value == "VID_12D1")
                            {
                                if (mo["Caption"].ToString().Contains("ADB Interface") || mo["Description"].ToString().Contains("ADB"))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("check has huawei adb driver exception: " + ex.Message);
            }
            device.SubmitTracing("Android Connection Result", "Result: Failure, Not Install ADB Driver HuaWei");
            return false;
        }
        /// <summary>
        /// Finds the device in adb devices output, whose lines are "serial&lt;TAB&gt;state". An
        /// unauthorized state asks the user up to three times; each accepted prompt restarts the
        /// adb server and reruns the whole check while tryCount lasts. An offline state sends key
        /// event 26 and reruns once. Any other state counts as present. A device absent from the
        /// output is listed at most twice, 400 ms apart. The counters are not reset between reruns.
        /// </summary>
        private async Task<bool> IsExistsDevice(AdbDevice device)
        {
            int tryCount = 3;
            int tryAutoOffLineCount = 1;
            int tryListCount = 1;
            bool ret = false;
            bool isRetry = true;

            string result = "";
            while (isRetry)
            {
                isRetry = false;
                while (true)
                {
                    result = ExecuteCmd(cmd_ListDevice);

                    // Matching is case-insensitive and by substring, so the listing line is
                    // located even if it differs in case from the USB serial.
                    if (result.ToLower().Contains(device.SerialNumber.ToLower()))
                    {
                        var splits = result.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                        foreach (var split in splits)
                        {
                            if (split.ToLower().Contains(device.SerialNumber.ToLower()))
                            {
                                string serialNumber = string.Empty;
                                string status = string.Empty;

                                string[] status_serial = split.Split(new char[] { '\t' });
                                serialNumber = status_serial[0];
                                // A matching line without a tab carries no state and is skipped.
                                if (status_serial.Length == 1)
                                {
                                    continue;
                                }
                                if (status_serial.Length >= 2)
                                {
                                    status = status_serial[1];
                                }

                                // The serial is replaced by adb's own spelling, which later adb -s
                                // commands use.
                                device.SerialNumber = serialNumber;
                                if (status.Equals("unauthorized", StringComparison.OrdinalIgnoreCase))
                                {
                                    int trustTryCount = 3;
                                    bool isContinue = true;
                                    while (isContinue && trustTryCount-- > 0)
                                    {
                                        isContinue = await PublishConnectFailedEventAsync(new ArgsConnectFailed
                                        {
                                            Device = device,
                                            Type = ConnectFailedType.Untrusted
                                        });
                                        if (isContinue)
                                        {
                                            ExecuteCmd("adb kill-server");
                                            ExecuteCmd("adb start-server");
                                            await Task.Delay(100);

                                            // The server restart always ends the prompt loop; a
                                            // rerun is scheduled only while tryCount lasts, and
                                            // otherwise the "Not Trust Device" trace is submitted.
                                            if (tryCount-- > 0)
                                            {
                                                isRetry = true;
                                            }
                                            break;
                                        }
                                    }
                                    if (!isRetry)
                                    {
                                        device.SubmitTracing("Android Connection Result", "Result: Failure, Not Trust Device");
                                    }
                                    break;
                                }
                                else if (status.Equals("offline", StringComparison.OrdinalIgnoreCase))
                                {
                                    ExecuteCmd("adb.exe -s " + serialNumber + " shell input keyevent 26");
                                    PublishConnectFailedEventAsync(new ArgsConnectFailed
                                    {
                                        Device = device,
                                        Type = ConnectFailedType.OffLine
                                    });
                                    if (tryAutoOffLineCount-- > 0)
                                    {
                                        isRetry = true;
                                        break;
                                    }
                                    device.SubmitTracing("Android Connection Result", "Result: Failure, Device Off Line");
                                    break;
                                }
                                else
                                {
                                    ret = true;
                                    break;
                                }
                            }
                        }
                        // A listing that contained the serial is judged only once in this inner
                        // loop; reruns come only from isRetry in the outer loop.
                        break;
                    }
                    else if (tryListCount-- <= 0)
                    {
                        Trace.TraceWarning("check device is exists failed: " + result);
                        break;
                    }
                    await Task.Delay(400);
                }
            }
            WriteDeviceAction("Device Exists", device, string.Format("result: {0}", ret));
            return ret;
        }
        /// <summary>
        /// Lists the package on the device. A "does not have permission to access user" answer is
        /// retried only for Samsung, after asking the user to close the secure folder. Other brands
        /// return false with isConetnue still true, so the caller goes on to install.
        /// </summary>
        private bool IsExistsApp(AdbDevice device, ref bool isConetnue)
        {
            string result = "";

            do
            {
                isConetnue = true;
                result = ExecuteCmd(string.Format(cmd_CheckApp, device.SerialNumber, DeviceConfig.packageName));
                if (result.Contains("does not have permission to access user"))
                {
                    if (device.Brand.ToUpper() != "SAMSUNG")
                    {
                        return false;
                    }
                    isConetnue = DeviceConnection.OnCloseSecureFolderEvent(device);
                }
                else
                {
                    break;
                }
            } while (isConetnue);
            if (!isConetnue)
            {
                return false;
            }

            // The adb server is killed when its output mentions that command, but the package
            // check below still uses the output already read.
            if (result.Contains("adb.exe kill-server"))
            {
                ExecuteCmd("adb.exe kill-server");
            }
            bool ret = result.Contains("package:" + DeviceConfig.packageName);
            WriteDeviceAction("App Exists", device, string.Format("result: {0}", ret));
            return ret;
        }
        /// <summary>
        /// Runs adb install with the APK path relative to the base directory. This works because
        /// ExecuteCmd starts cmd.exe in that directory. A missing APK publishes ApkNotExists and
        /// fails without running adb.
        /// </summary>
        private async Task<bool> InstallApp(AdbDevice device)
        {
            return await Task.Run(() =>
            {
                if (!File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, DeviceConfig.appPath)))
                {
                    PublishConnectFailedEventAsync(new ArgsConnectFailed
                    {
                        Device = device,
                        Type = ConnectFailedType.ApkNotExists
                    });
                    return false;
                }
                var result = ExecuteCmd(string.Format(cmd_InstallApk, device.SerialNumber, DeviceConfig.appPath));
                bool ret = result.Contains(cmd_InstallApk_MatchResult_Success1) || result.Contains(cmd_InstallApk_MatchResult_Success2);
                WriteDeviceAction("Install App", device, string.Format("result: {0}<{1}>", ret, result));
                return ret;

            });
        }
        private async Task<bool> StartupApp(AdbDevice device, int waitTimeAfterExecuted)
        {
            return await StartupApp(device.SerialNumber, waitTimeAfterExecuted);
        }
        /// <summary>
        /// Launches the app's activity with am start and then waits waitTimeAfterExecuted
        /// milliseconds, clamped at zero. The wait applies whether the launch succeeded or not.
        /// When the backup flag is set, it first sleeps ten seconds.
        /// </summary>
        public async Task<bool> StartupApp(string serialNumber, int waitTimeAfterExecuted)
        {
            return await Task.Run(async () =>
            {
                Trace.TraceInformation("BackupWhatsAppData type = {0}", BackupWhatsAppData);
                if (BackupWhatsAppData)
                {
                    Thread.Sleep(10000);
                }
                var result = ExecuteCmd(string.Format(cmd_RunApp, serialNumber, DeviceConfig.packageName, DeviceConfig.activity));
                await Task.Delay(Math.Max(0, waitTimeAfterExecuted));
                var isSuccess = result.Contains(cmd_RunApp_MatchReult_Success);
                string msg = isSuccess ? "startup app successfully" : "startup app failed:" + result;
                Trace.TraceInformation(msg);
                return isSuccess;
            });
        }
        /// <summary>
        /// Runs one command line through cmd.exe in the base directory so relative adb.exe and APK
        /// paths resolve. The trailing "&amp;exit" ends the shell once the command finishes. The
        /// result is stdout and stderr joined by a space, so callers' substring checks see both
        /// streams, and the result always contains at least that space.
        /// </summary>
        private string ExecuteCmd(string cmd)
        {
            // The watchdog kills adb processes if this command hangs, which lets ReadToEnd below
            // return.
            StartADBTimer();

            Process process = new Process();
            process.StartInfo.FileName = "cmd.exe";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;
            process.Start();
            process.StandardInput.WriteLine(cmd + "&exit");
            process.StandardInput.AutoFlush = true;

            // Standard error is drained in the background while standard output is read to the end.
            var errTask = process.StandardError.ReadToEndAsync();
            // Reading stdout while stderr drains separately keeps a full stderr pipe from blocking
            // the child process.
            var ret = process.StandardOutput.ReadToEnd();
            var err = errTask.Result;
            process.WaitForExit();
            process.Close();


            Trace.TraceInformation("cmd parameter: <" + cmd + ">, result: " + ret);
            if (!string.IsNullOrEmpty(err))
            {
                Trace.TraceInformation("cmd parameter: <" + cmd + ">, error: " + err);
            }

            StopADBTimer();
            return ret + " " + err;
        }

        /// <summary>
        /// A single timer field is shared by all ExecuteCmd calls; starting a new one stops
        /// whichever timer was running.
        /// </summary>
        private System.Timers.Timer cmdTimer;
        void StartADBTimer()
        {
            StopADBTimer();
            cmdTimer = new System.Timers.Timer();
            cmdTimer.Elapsed += CmdTimer_Elapsed;
            // 2 * 60 * 1000 = 120000 ms, two minutes.
            cmdTimer.Interval = 2 * 60 * 1000;
            cmdTimer.Start();
        }
        void StopADBTimer()
        {
            if (cmdTimer != null)
            {
                cmdTimer.Elapsed -= CmdTimer_Elapsed;
                cmdTimer.Close();
            }
        }
        /// <summary>
        /// The handler stops its own timer so it fires only once, then kills every process named
        /// adb. ProcessName carries no ".exe".
        /// </summary>
        void CmdTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            StopADBTimer();
            KillProcess("adb");
        }

        /// <summary>
        /// An exception from any process, for example one that exited or is denied, ends the loop.
        /// The remaining matching processes are then not killed.
        /// </summary>
        void KillProcess(string exe)
        {
            try
            {
                Process[] vProcesses = Process.GetProcesses();

                foreach (Process vProcess in vProcesses)
                {
                    if (vProcess.ProcessName == exe)
                    {
                        vProcess.Kill();
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// other is appended only when non-empty, so a null or empty value leaves the line without
        /// ", Other:".
        /// </summary>
        private void WriteDeviceAction(string action, AdbDevice device, string other = null)
        {
            string msg = "Connect Action: " + action + ",Info: Vid<" + device.VID + ">, Pid<" + device.PID + ">, SerialNumber<" + device.SerialNumber + ">";
            if (!string.IsNullOrEmpty(other))
            {
                msg += ", Other: " + other;
            }
            Trace.TraceInformation(msg);
        }

        /// <summary>
        /// Registers WMI event queries polled every second for creation and deletion of
        /// Win32_USBControllerDevice in root\CIMV2. A failure while registering publishes
        /// USB_RegistConnectionFailed and leaves the watchers unset or partly started.
        /// </summary>
        private void AttachUSBChangEvent()
        {
            try
            {
                var interval = new TimeSpan(0, 0, 1);
                ManagementScope scope = new ManagementScope(@"root\CIMV2"); scope.Options.EnablePrivileges = true;

                var insertQuery = new WqlEventQuery("__InstanceCreationEvent", interval, "TargetInstance isa 'Win32_USBControllerDevice'");
                insertWatcher = new ManagementEventWatcher(scope, insertQuery);
                insertWatcher.EventArrived += USBArrived;
                insertWatcher.Start();

                var removeQuery = new WqlEventQuery("__InstanceDeletionEvent", interval, "TargetInstance isa 'Win32_USBControllerDevice'");
                removeWatcher = new ManagementEventWatcher(scope, removeQuery);
                removeWatcher.EventArrived += USBRemoved;
                removeWatcher.Start();
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("regist usb connectoin event error:" + ex.Message);
                PublishMonitorErrorEventAsync(new ArgsMonitor
                {
                    Type = MonitorErrorType.USB_RegistConnectionFailed
                });
            }

        }
        //usb device remove event
        private void USBRemoved(object sender, EventArrivedEventArgs e)
        {
            // The returned task is not awaited, so the WMI callback returns at once and each event
            // is processed concurrently.
            HandleUSBChangedEvent(e, true);
        }
        //usb device plug event
        private void USBArrived(object sender, EventArrivedEventArgs e)
        {
            HandleUSBChangedEvent(e, false);
        }

    }

}
