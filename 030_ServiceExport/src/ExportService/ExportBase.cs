/*
 * Defines the base for export jobs that run under ThreadControl, plus the static folder layout
 * they write into. StartExport runs the subclass's OnStartExport synchronously and then reports
 * the result at most once through ExportFinishedEvent: false if an exception escaped, otherwise
 * the negation of base.IsSkip. While OnStartExport runs, subclasses raise category, progress and
 * item-name events through the protected On... helpers. ExportPath is static and shared by every
 * exporter. BeginTransmission fixes a time-stamped session folder, and GetExportPath maps a
 * DataCategory to a localized subfolder under it, creating that folder on demand.
 */
using System;
using System.Collections.Generic;
using Utilities.ThreadOperation;
using Project.Enums.Data;
using Utilities.Extensions;
using Resource.Utilities;
using Utilities.Config;
using System.IO;

namespace Service.Export.ExportService
{
    public abstract class ExportBase : ThreadControl
    {

        /// <summary>
        /// Each event is invoked synchronously on whichever thread calls its On... helper, so
        /// handlers that touch UI must marshal themselves.
        /// </summary>
        public event Action<DataCategory> ExportCategoryEvent;

        /// <summary>
        /// The value is passed through unchanged; its scale is decided by the subclass that raises
        /// it.
        /// </summary>
        public event Action<double> ExportProgressChangedEvent;
        public event Action<string> ExportItemNameEvent;

        /// <summary>
        /// Fires at most once per instance; true means OnStartExport returned normally and the run
        /// was not skipped.
        /// </summary>
        public event Action<bool> ExportFinishedEvent;

        /// <summary>
        /// Never reset, so calling StartExport a second time on the same instance raises no further
        /// finish event.
        /// </summary>
        private bool _isFinished = false;

        protected string _deviceNumber;

        /// <summary>
        /// Values are typed as object so each category's list can hold its own model type.
        /// </summary>
        protected Dictionary<DataCategory, List<object>> _exportData;

        /// <summary>
        /// Does the actual work; any exception thrown here is caught by StartExport and becomes a
        /// failed finish.
        /// </summary>
        protected abstract void OnStartExport();

        public void StartExport()
        {
            try
            {
                this.OnStartExport();
            }
            catch (Exception err)
            {
                // Concatenating the exception writes its full ToString text, including the stack
                // trace, to the trace listeners.
                System.Diagnostics.Trace.TraceError("transfer Error:" + err);
                this.OnExportFinishEvent(false);
                // Returning here keeps the success report below from running after a failure.
                return;
            }
            // If the subclass already raised the finish event itself, this call does nothing; a
            // skipped run reports false even though nothing threw.
            this.OnExportFinishEvent(!base.IsSkip);
        }

        protected void OnExportCategoryEvent(DataCategory value)
        {
            ExportCategoryEvent?.Invoke(value);
        }

        protected void OnExportProgressChangedEvent(double value)
        {
            ExportProgressChangedEvent?.Invoke(value);
        }

        protected void OnExportFinishEvent(bool success)
        {
            // The flag is set only after the handlers run, so if a handler throws or re-enters, a
            // later call can fire the event again.
            if (this._isFinished) { return; }
            ExportFinishedEvent?.Invoke(success);
            this._isFinished = true;
        }
        protected void OnExportItemNameEvent(string name)
        {
            ExportItemNameEvent?.Invoke(name);
        }


        /// <summary>
        /// Only BeginTransmission assigns it, and it stays set until the next BeginTransmission
        /// call.
        /// </summary>
        public static string ExportPath { get; private set; }

        /// <summary>
        /// Call this once per export session before any GetExportPath call; calling it again starts
        /// a new session folder.
        /// </summary>
        public static void BeginTransmission()
        {
            ExportPath = ConfigTool.Instance.GetValueOfSecondNode<string>(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath);
            if (string.IsNullOrEmpty(ExportPath))
            {
                // The fallback is written back to config, so later sessions read it directly.
                ExportPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                ConfigTool.Instance.SetValueOfSecondNode(CRootKey.Setting, CSecondNodeKey.DefaultExportFolderPath, ExportPath, true);
            }
            // The suffix is a 14-digit local time stamp to the second, so two sessions started in
            // the same second share one folder; the folder is not created here.
            ExportPath = ExportPath.Combine("DroidKit - " + DateTime.Now.ToString("yyyyMMddHHmmss"));
        }

        /// <summary>
        /// Returns the created category directory and lazily starts a session if none exists yet.
        /// </summary>
        public static string GetExportPath(DataCategory dataCategory)
        {
            if (string.IsNullOrEmpty(ExportPath))
            {
                BeginTransmission();
            }
            var dataCategoryString = string.Empty;
            // Several enum members share one folder; for example, Photo, LocalPhoto and
            // Photo_SamsungGallery all resolve to the Data_Category_Photo name.
            switch (dataCategory)
            {
                case DataCategory.LocalPhoto:
                case DataCategory.Photo:
                case DataCategory.Photo_SamsungGallery:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_Photo");
                    break;
                case DataCategory.Music:
                case DataCategory.Audio:
                case DataCategory.Music_SamsungMyFiles:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_Music");
                    break;
                case DataCategory.Video:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_Video");
                    break;
                case DataCategory.Document:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_Document");
                    break;
                case DataCategory.Messages:
                case DataCategory.Message:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_Message");
                    break;
                case DataCategory.Message_Attachment:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_MessageAttachment");
                    break;
                case DataCategory.Calendar:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_Calendar");
                    break;
                case DataCategory.Contact:
                case DataCategory.SIMContact:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_Cotact");
                    break;
                case DataCategory.CallLog:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_CallLog");
                    break;
                case DataCategory.Line:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_Line");
                    break;
                case DataCategory.Line_Attachment:
                case DataCategory.LineAttachment:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_LineAttachment");
                    break;
                case DataCategory.WhatsApp:
                case DataCategory.WhatsAppTransfer:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_WhatsApp");
                    break;
                case DataCategory.WhatsApp_Attachment:
                case DataCategory.WhatsAppAttachment:
                case DataCategory.WhatsAppMedia:
                case DataCategory.WhatsApp_Restore_Atteachment:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_WhatsAppAttachment");
                    break;
                case DataCategory.APK:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_APK");
                    break;
                case DataCategory.App:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_App");
                    break;
                case DataCategory.Books:
                case DataCategory.Book:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_Books");
                    break;
                case DataCategory.Zip:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_Zip");
                    break;
                case DataCategory.WiFi:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_WiFi");
                    break;
                case DataCategory.File:
                case DataCategory.OtherFiles:
                    // File and OtherFiles reuse a page-title resource as their folder name.
                    dataCategoryString = ResourceManager.GetResourceValue("Device_MainPage_Files_Title");
                    break;
                case DataCategory.MediaDocuments_Ringtone:
                    dataCategoryString = ResourceManager.GetResourceValue("Data_Category_Ringtone");
                    break;
            }
            // Categories without a case, and resource lookups that return empty, all land in a
            // folder named Unknown.
            if (dataCategoryString.IsNullOrEmpty())
            {
                dataCategoryString = "Unknown";
            }

            var dataCategoryPath = ExportPath.Combine(dataCategoryString);
            // CreateDirectory also creates ExportPath if needed and does nothing when the folder
            // already exists; for example, Video yields ExportPath joined with the localized video
            // name.
            Directory.CreateDirectory(dataCategoryPath);
            return dataCategoryPath;
        }
    }
}
