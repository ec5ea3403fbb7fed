using System;
using System.Collections.Generic;
using Resource.Utilities;
using Utilities.ThreadOperation;

namespace Service.Export.ExportFormat
{
    /// <summary>
    /// Base of the format writers made by EFormatService: StartExport writes the list to savePath
    /// and reports item names, progress (0-100) and items that failed; SuccessCount holds how many
    /// were written.
    /// </summary>
    public abstract class EFormatBase : ThreadControl
    {
        public event Action<string> ExportNameEvent;
        public event Action<double> ExportProgressEvent;
        public event Action<object> ExportSignleFailedEvent;

        public double TotalCount { get; protected set; }

        public double SuccessCount { get; protected set; }

        public abstract void StartExport<T>(List<T> data, string savePath);

        protected void OnExportNameEvent(string name)
        {
            ExportNameEvent?.Invoke(name);
        }

        protected void OnExportProgressEvent(double progress)
        {
            ExportProgressEvent?.Invoke(progress);
        }

        protected void OnExportSignleFailedEvent(object item)
        {
            ExportSignleFailedEvent?.Invoke(item);
        }

        /// <summary>
        /// The localized text of key; where WPF is absent (Mono) the key itself stands in.
        /// </summary>
        protected string GetResourceValue(string key)
        {
            try
            {
                return ResourceManager.GetResourceValue(key);
            }
            catch (System.IO.FileNotFoundException)
            {
                return key;
            }
        }

        /// <summary>
        /// One CSV cell of free text: quoted, inner quotes doubled, so commas and line breaks stay
        /// inside the cell; null gives an empty cell.
        /// </summary>
        protected string ReplaceExcelTextSpecialChar(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return "";
            }
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// One CSV cell of a formatted time; null (no time) gives an empty cell.
        /// </summary>
        protected string ReplaceExcelTimeSpecialChar(string time)
        {
            return ReplaceExcelTextSpecialChar(time);
        }
    }
}
