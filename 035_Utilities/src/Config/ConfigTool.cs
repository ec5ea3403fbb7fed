using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml.Linq;
using Utilities.AppTool;

namespace Utilities.Config
{
    /// <summary>
    /// The program's settings file (XML): values under a root node, or under a second node of a
    /// root node. Values read back as the type asked for; a missing or unreadable value gives the
    /// built-in default, else the type's default.
    /// </summary>
    public class ConfigTool
    {
        private static readonly Lazy<ConfigTool> _instance = new Lazy<ConfigTool>(() => new ConfigTool(Path.Combine(ApplicationTool.GetAppConfigSaveFolderPath(), "Config.xml")));
        private readonly object _lock = new object();
        private readonly string _configPath;
        private XDocument _document;

        public static ConfigTool Instance => _instance.Value;

        /// <summary>
        /// The settings kept in the file at configPath (read now if it exists).
        /// </summary>
        public ConfigTool(string configPath)
        {
            _configPath = configPath;
            _document = Load(configPath);
        }

        /// <summary>
        /// Set while a module handles the phone's adb connection itself.
        /// </summary>
        public bool IsHandleAdbConnect { get; set; }

        /// <summary>
        /// Whether the main window passes window hook messages on.
        /// </summary>
        public bool IsSendWindowHookMsg { get; set; }

        public T GetValveOfRoot<T>(CRootKey root)
        {
            lock (_lock)
            {
                return Convert<T>(_document.Root.Element(root.ToString())?.Value, root.ToString());
            }
        }

        public void SetValueOfRoot(CRootKey root, object value)
        {
            lock (_lock)
            {
                _document.Root.SetElementValue(root.ToString(), ToText(value));
                Save();
            }
        }

        public T GetValueOfSecondNode<T>(CRootKey root, CSecondNodeKey key)
        {
            lock (_lock)
            {
                return Convert<T>(_document.Root.Element(root.ToString())?.Element(key.ToString())?.Value, key.ToString());
            }
        }

        /// <summary>
        /// Sets the value; isSave false leaves the file to the next write.
        /// </summary>
        public void SetValueOfSecondNode(CRootKey root, CSecondNodeKey key, object value, bool isSave = true)
        {
            lock (_lock)
            {
                XElement node = _document.Root.Element(root.ToString());
                if (node == null)
                {
                    node = new XElement(root.ToString());
                    _document.Root.Add(node);
                }
                node.SetElementValue(key.ToString(), ToText(value));
                if (isSave)
                {
                    Save();
                }
            }
        }

        /// <summary>
        /// The file format chosen for the export setting key (stored as ".NAME" or "NAME");
        /// without a choice, the format named in the key (HTML_PC and SOCIAL_HTML_PC give HTML), else CSV.
        /// </summary>
        public ExportFormatType GetExportFormat(CSecondNodeKey key)
        {
            string value = GetValueOfSecondNode<string>(CRootKey.Setting, key);
            if (string.IsNullOrEmpty(value))
            {
                value = GetValueOfSecondNode<string>(CRootKey.ExportFormatSetting, key);
            }
            if (TryParseFormat(value, out ExportFormatType format))
            {
                return format;
            }
            foreach (var part in key.ToString().Split('_'))
            {
                if (TryParseFormat(part, out format))
                {
                    return format;
                }
            }
            return ExportFormatType.CSV;
        }

        private static bool TryParseFormat(string value, out ExportFormatType format)
        {
            format = ExportFormatType.CSV;
            return !string.IsNullOrEmpty(value) && Enum.TryParse(value.Trim().TrimStart('.'), true, out format) && Enum.IsDefined(typeof(ExportFormatType), format);
        }

        private static XDocument Load(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    var document = XDocument.Load(path);
                    if (document.Root != null)
                    {
                        return document;
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("read settings {0} failed: {1}", path, ex.Message);
            }
            return new XDocument(new XElement("Config"));
        }

        private void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_configPath)));
                _document.Save(_configPath);
            }
            catch (Exception ex)
            {
                Trace.TraceError("write settings {0} failed: {1}", _configPath, ex.Message);
            }
        }

        private static string ToText(object value)
        {
            if (value is DateTime time)
            {
                return time.ToString("o", CultureInfo.InvariantCulture);
            }
            return System.Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
        }

        private static T Convert<T>(string text, string name)
        {
            if (text == null)
            {
                text = GetDefault(name);
                if (text == null)
                {
                    return default(T);
                }
            }
            try
            {
                Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (type == typeof(string))
                {
                    return (T)(object)text;
                }
                if (type == typeof(DateTime))
                {
                    return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                }
                return (T)TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("setting {0} '{1}' unreadable: {2}", name, text, ex.Message);
                return default(T);
            }
        }

        /// <summary>
        /// Values before anything was set: the first run is the first open, exports go to the
        /// user's documents in the format dialog's first choice, and WhatsApp backups are made in
        /// and listed from one folder.
        /// </summary>
        private static string GetDefault(string name)
        {
            switch (name)
            {
                case nameof(CRootKey.FristOpen):
                    return bool.TrueString;
                case nameof(CSecondNodeKey.DefaultExportFolderPath):
                case nameof(CSecondNodeKey.ExportDefaultPath):
                case nameof(CSecondNodeKey.Export_Path):
                case nameof(CSecondNodeKey.ExportFile):
                case nameof(CSecondNodeKey.PRINT_EXPORTPATH):
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                case nameof(CSecondNodeKey.MsgFileFormat):
                case nameof(CSecondNodeKey.CallLogForamt):
                case nameof(CSecondNodeKey.whatsappFileFormat):
                case nameof(CSecondNodeKey.lineFileFormat):
                    return ".HTML";
                case nameof(CSecondNodeKey.ContactForamt):
                    return ".VCF";
                case nameof(CSecondNodeKey.WhatsAppBackup):
                case nameof(CSecondNodeKey.WhatsApp_BackupFilePath):
                    return Path.Combine(ApplicationTool.GetAPPDATAPath(), "WhatsAppBackup");
                default:
                    return null;
            }
        }
    }
}
