using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Utilities.WPF.SystemIcon
{
    /// <summary>
    /// The icons Windows shows for folders and for files of each extension (the file need not
    /// exist), kept once read. Needs WPF and the Windows shell.
    /// </summary>
    public class SystemIconTool
    {
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;
        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_SMALLICON = 0x1;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;

        private static readonly SystemIconTool _instance = new SystemIconTool();
        private readonly Dictionary<string, ImageSource> _icons = new Dictionary<string, ImageSource>(StringComparer.OrdinalIgnoreCase);

        public static SystemIconTool Instance => _instance;

        public ImageSource GetFolderIcon()
        {
            return GetIcon("<folder>", "folder", FILE_ATTRIBUTE_DIRECTORY, null);
        }

        /// <summary>
        /// The icon for files with the extension of fileName; defaultImage when Windows gives
        /// none.
        /// </summary>
        public ImageSource GetFileIcon(string fileName, ImageSource defaultImage)
        {
            string extension = Path.GetExtension(fileName ?? "");
            return GetIcon(extension, "file" + extension, FILE_ATTRIBUTE_NORMAL, defaultImage);
        }

        private ImageSource GetIcon(string key, string path, uint attributes, ImageSource defaultImage)
        {
            lock (_icons)
            {
                if (_icons.TryGetValue(key, out ImageSource cached))
                {
                    return cached ?? defaultImage;
                }
                ImageSource icon = null;
                try
                {
                    var info = new SHFILEINFO();
                    SHGetFileInfo(path, attributes, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | SHGFI_SMALLICON | SHGFI_USEFILEATTRIBUTES);
                    if (info.hIcon != IntPtr.Zero)
                    {
                        var source = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                        source.Freeze();
                        DestroyIcon(info.hIcon);
                        icon = source;
                    }
                }
                catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException || ex is COMException)
                {
                    System.Diagnostics.Trace.TraceWarning("system icon for {0} unreadable: {1}", key, ex.Message);
                }
                _icons[key] = icon;
                return icon ?? defaultImage;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);
    }
}
