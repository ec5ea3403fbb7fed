/*
 * Starts and stops the WPF shell of a Prism application that uses Unity. The constructor sets TLS
 * flags, tracing and an en-US culture. OnStartup exits early if another process with the same name
 * is running. Otherwise it logs startup details, hooks three process-wide exception handlers,
 * queues a scan of recent Windows error events, and runs Init to pick a first-run language and set
 * tracking values. Only after that does Prism's base startup build the container, the module
 * catalog and the shell. OnExit unhooks the handlers, and the Exit event asks ProcessTool to end
 * webview_x86 unless startup stopped as a duplicate.
 */
using Core.Tracing;
using Core.Tracing.Enum;
using Core.Tracing.GA4;
using Module.Base;
using Module.Base.ViewModel;
using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;
using Project.Shell.Utilities;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Utilities.Config;
using Utilities.Log;
using Utilities.ProcessOperation;
using Utilities.Win32;
using Utilities.ThreadInvoke;
using Resource.Utilities;
using Utilities;
using Utilities.AppTool;
using PartitionScan.Utilities;

namespace Project.Shell
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Printed in the header of the crash report built by CurrentDomain_UnhandledException.
        /// </summary>
        string versionText = "";
        string releaseDate = "";
        #region ctor

        public App()
        {
            // The |= keeps any protocols already enabled and adds TLS 1.1 and 1.2.
            // SecurityProtocol is a process-wide setting, so later ServicePointManager-based HTTPS
            // calls from any code in the process see it.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            // From here on, Trace output, including every TraceInformation, TraceWarning and
            // TraceError call in this class, also goes to LogListener. AutoFlush pushes each
            // message out at once, so lines written just before a crash are not left in a buffer.
            Trace.Listeners.Add(new LogListener());
            Trace.AutoFlush = true;
            // Only the constructing thread gets en-US formatting and UI culture here. Other
            // threads keep the defaults they would otherwise have.
            var culture = new System.Globalization.CultureInfo("en-US");
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            // Subscribed here and removed again in OnStartup when a duplicate instance quits. As a
            // result, only an instance that passed the duplicate check ends webview_x86 on exit.
            this.Exit += App_Exit;

        }
        /// <summary>
        /// Any failure from ProcessTool.KillProcess is logged and swallowed, so it cannot interrupt
        /// shutdown.
        /// </summary>
        private void App_Exit(object sender, ExitEventArgs e)
        {
           try
            {
                ProcessTool.KillProcess("webview_x86");
            }
            catch (Exception ex)
            {
                Trace.TraceError("App Exit Event Exception:" + ex.Message);
            }          
        }

        protected override void OnStartup(StartupEventArgs e)
        {

            // Checked before any handler is hooked or any log line is written. A duplicate drops
            // App_Exit so its shutdown leaves webview_x86 alone, requests shutdown, and returns
            // without calling base.OnStartup, so no container, module or shell is created.
            if (ProcessHasBeenlaunched())
            {
                this.Exit -= App_Exit;
                Current.Shutdown();
                return;
            }
            Trace.TraceInformation($"---------------------{AppDomain.CurrentDomain.FriendlyName.Replace(".exe","")} Startup---------------------");
            Trace.TraceInformation($"Is64BitProcess: {Environment.Is64BitProcess}");
            Trace.TraceInformation($"Version: {Resource.Utilities.ResourceManager.GetResourceValue("Product_Version_GA")}");
            Trace.TraceInformation($"Release Date: {Resource.Utilities.ResourceManager.GetResourceValue("Product_ReleaseDate")}");
            // Hooked before Init and base.OnStartup, so failures during configuration, module
            // loading and shell creation are caught and logged.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            this.DispatcherUnhandledException += App_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
            WriteSystemLog();
            Init();
            // Prism's bootstrapping runs only after Init, so language, theme and tracking values
            // are already set when modules and the shell are resolved.
            base.OnStartup(e);
            // The AppStart event is sent only once base.OnStartup has returned without throwing.
            TracingUserAction.Instance.SubmitAction(EventCategory.MainWindow, EventAction.AppStart, Core.Tracing.Enum.EventLabel.Success);
        }

        /// <summary>
        /// Returns true when more than one running process shares this process's name. Example: one
        /// earlier copy plus this one gives a count of 2; the first match whose Id differs from the
        /// current one is passed to Win32API.HandleRunningInstanceForeground, and true is returned.
        /// An exception while listing processes is logged and yields false, so startup continues as
        /// if this were the only instance.
        /// </summary>
        private bool ProcessHasBeenlaunched()
        {
            try
            {
                Process[] pror = Process.GetProcesses();
                string AppProcessName = Process.GetCurrentProcess().ProcessName;
                var pname = pror.Where(p => p.ProcessName == AppProcessName);
                if (pname != null && pname.Count() > 1)
                {
                    Trace.TraceWarning("program has started");
                    Process process = pname.FirstOrDefault(p => p.Id != Process.GetCurrentProcess().Id);
                    if (process != null)
                    {
                        Win32API.HandleRunningInstanceForeground(process);
                    }
                    return true;
                }
                
            }
            catch (Exception ex)
            {
                Trace.TraceError("GetDeviceItem Processes Exception, message:" + ex.Message);

            }
            return false;
        }
        private void Init()
        {          
            // Called before GoogleSubmitManager.trackSource is read below, both for the language
            // choice and for the tracking values.
            GoogleSubmitManager.AnalysisStartupArguments();
            string cultureName = "";
            // The flag is written back as false on the first run. That makes the FristOpen event
            // and the language guess below happen once per configuration, not on every start.
            bool isFristOpen = ConfigTool.Instance.GetValveOfRoot<bool>(CRootKey.FristOpen);
            ApplicationTool.IsFristOpen = isFristOpen;
            if (isFristOpen)
            {     
                ConfigTool.Instance.SetValueOfRoot(CRootKey.FristOpen, false);
                TracingUserAction.Instance.SubmitAction(EventCategory.MainWindow, EventAction.FristOpen, Core.Tracing.Enum.EventLabel.Success);
                // The language is chosen by substring tests on the lower-cased track source, in
                // the order shown, and the first hit wins. Example: "Setup_FR" becomes "setup_fr",
                // fails the ar, de and es tests, and matches "fr", giving fr-FR. With no hit, or
                // on any run after the first, cultureName stays as initialised above.
                string lanSource = GoogleSubmitManager.trackSource.ToLower();
                if (lanSource.Contains("ar"))
                {
                    cultureName = "ar-AR";
                }
                else if (lanSource.Contains("de"))
                {
                    cultureName = "de-DE";
                }
                else if (lanSource.Contains("es"))
                {
                    cultureName = "es-MX";
                }
                else if (lanSource.Contains("fr"))
                {
                    cultureName = "fr-FR";
                }
                else if (lanSource.Contains("jp"))
                {
                    cultureName = "ja-JP";
                }
                else if (lanSource.Contains("it"))
                {
                    cultureName = "it-IT";
                }
                else if (lanSource.Contains("br") || lanSource.Contains("pt"))
                {
                    cultureName = "pt-PT";
                }
                else if (lanSource.Contains("kr"))
                {
                    cultureName = "ko-KR";
                }
                else if (lanSource.Contains("tw"))
                {
                    cultureName = "zh-TW";
                }
                else if (lanSource.Contains("nl"))
                {
                    cultureName = "nl-NL";
                }
                else if (lanSource.Contains("tr"))
                {
                    cultureName = "tr-TR";
                }
            }
            // Language and theme are applied on every start, whether or not this is the first run.
            LanguageSwitchTool.Instance.SetLanguage(cultureName);
            ThemeSwitchTool.Instance.SetTheme(SkinType.Normal);
            // TrackVersion and TrackSource are assigned here because SetTraceParameter below reads
            // them back from TracingUserAction.
            TracingUserAction.Instance.AppVersion = Resource.Utilities.ResourceManager.GetResourceValue("Product_Version");
            TracingUserAction.Instance.TrackVersion = Resource.Utilities.ResourceManager.GetResourceValue("Product_Version_GA");
            TracingUserAction.Instance.TrackSource = GoogleSubmitManager.trackSource;

            PartitionTool.Instance.GetFileFilter();
            GA4Service.Instance.SetTraceParameter(TracingUserAction.Instance.TrackVersion, TracingUserAction.Instance.TrackSource, WindowsTool.GetComputerCpuID(false));

        }
        /// <summary>
        /// Copies Error entries from the Windows Application event log into the trace. The loop
        /// starts at the highest index and stops at the first entry written more than four hours
        /// ago, so only a recent tail of the log is examined. Example: at 10:00, an entry written
        /// at 05:59 gives 09:59 &lt; 10:00 and ends the scan.
        /// </summary>
        private void WriteSystemLog()
        {
            // The scan is handed to FunctionInvoke.InvokeByThread as a delegate under the name
            // WriteSystemLogThread, rather than run inline in OnStartup.
            FunctionInvoke.InvokeByThread(new Action(() =>
            {
                StringBuilder details = new StringBuilder();
                var log = new EventLog("Application");
                EventLogEntryCollection col = log.Entries;
                details.AppendLine();
                for (int n = col.Count - 1; n >= 0; n--)
                {
                    EventLogEntry temp = col[n];
                    DateTime tmpTime = temp.TimeWritten;
                    DateTime nowTime = DateTime.Now;
                    if (tmpTime.AddHours(4) < nowTime)
                    {
                        break;
                    }

                    if (temp.EntryType == EventLogEntryType.Error)
                    {
                        details.AppendLine("System log: " + temp.Message);
                        details.AppendLine();
                    }
                }
                if (details.Length > 0)
                {
                    Trace.TraceWarning(details.ToString());
                }

            }), "WriteSystemLogThread");        
        }
        /// <summary>
        /// Logs the task's exception and marks it observed, so the runtime does not escalate it
        /// further.
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Trace.TraceError($"task exception: {e.Exception}");
            e.SetObserved();
        }

        /// <summary>
        /// Setting Handled to true keeps the WPF dispatcher running after logging, so an exception
        /// on the UI thread does not end the application.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Trace.TraceError($"app dispatcher exception: {e.Exception}");
            e.Handled = true;
        }

        /// <summary>
        /// Builds one crash report: a header with versionText, releaseDate,
        /// AppDomainManagerAssembly and ApplicationBase, followed by the exception. IOException and
        /// OutOfMemoryException get only their message and stack trace. TypeInitializationException
        /// and every other exception also include their first InnerException, but not deeper ones.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            StringBuilder sb = new StringBuilder();
            AppDomainSetup info = (sender as AppDomain).SetupInformation;
            sb.AppendLine("Application crash infomation:");
            sb.Append("Version:" + versionText + "    ReleaseDate:" + releaseDate + "\r\n");
            sb.Append("====================================================\r\n");
            sb.Append(info.AppDomainManagerAssembly + "\r\n");
            sb.Append(info.ApplicationBase + "\r\n");
            if (e.ExceptionObject is IOException || e.ExceptionObject is OutOfMemoryException)
            {
                Exception ex = e.ExceptionObject as Exception;
                sb.Append("Exception:" + ex.Message + "\r\n");
                sb.Append("StackTrace:" + ex.StackTrace + "\r\n");
                Trace.TraceError(sb.ToString());

            }
            else
            {
                TypeInitializationException exception = e.ExceptionObject as TypeInitializationException;
                if (exception != null)
                {
                    sb.Append("This is a TypeInitializationException.\r\n");
                    sb.Append("Exception:" + exception.Message + "\r\n");
                    sb.Append("StackTrace:" + exception.StackTrace + "\r\n");
                    if (exception.InnerException != null)
                    {
                        sb.Append("TypeInitializationException.InnerException.\r\n");
                        sb.Append("Exception:" + exception.InnerException.Message + "\r\n");
                        sb.Append("StackTrace:" + exception.InnerException.StackTrace + "\r\n");
                    }
                    Trace.TraceError(sb.ToString());
                }else
                {
                    Exception ex = e.ExceptionObject as Exception;
                    sb.Append("Exception:" + ex.Message + "\r\n");
                    sb.Append("StackTrace:" + ex.StackTrace + "\r\n");
                    if (ex.InnerException != null)
                    {
                        sb.Append("Exception.InnerException.\r\n");
                        sb.Append("Exception:" + ex.InnerException.Message + "\r\n");
                        sb.Append("StackTrace:" + ex.InnerException.StackTrace + "\r\n");
                    }
                    Trace.TraceError(sb.ToString());
                }                               
            }
        }
        #endregion

        #region Overrides

        protected override Window CreateShell()
        {
            // The shell comes from the container, so MainWindow's constructor dependencies are
            // filled from the types registered through RegisterTypes.
            return Container.Resolve<MainWindow>();
        }
        protected override void ConfigureViewModelLocator()
        {
            // Maps MainWindow to MainWindowViewModel explicitly, instead of relying on the
            // locator's name-based convention, before the base configuration runs.
            Prism.Mvvm.ViewModelLocationProvider.Register<MainWindow, MainWindowViewModel>();
            base.ConfigureViewModelLocator();
        }

        //do not modify this segment
        protected override IModuleCatalog CreateModuleCatalog()
        {
            // Directory.CreateDirectory does nothing if the folder already exists. Calling it
            // ensures the DirectoryModuleCatalog has a Modules folder under the executable's base
            // directory to scan for module assemblies.
            var modulePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Modules");
            Directory.CreateDirectory(modulePath);
            return new DirectoryModuleCatalog { ModulePath = modulePath };
        }
        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // All registrations are delegated to a new ModuleContainer instance; the shell adds
            // none of its own here.
            new ModuleContainer().RegisterTypes(containerRegistry);         
        }
        //do not modify this segment

        #endregion

        protected override void OnExit(ExitEventArgs e)
        {
            // Removes the three handlers hooked in OnStartup before base.OnExit runs. The exit
            // line prints the full FriendlyName, while the startup line strips ".exe".
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            this.DispatcherUnhandledException -= App_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException -= TaskScheduler_UnobservedTaskException;
            Trace.TraceInformation($"---------------------{AppDomain.CurrentDomain.FriendlyName} Exit---------------------\r\n");
            base.OnExit(e);
        }
    }
}
