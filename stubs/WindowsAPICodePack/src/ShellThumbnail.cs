// Stands in for the Windows API Code Pack's ShellThumbnail (not served here): a picture of a
// file, handed on to WPF's image decoder for pictures and to Windows Forms' associated icon for
// any other file.
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellThumbnail
    {
        private const int LargeSize = 256;
        private readonly string _path;

        internal ShellThumbnail(string path)
        {
            _path = path;
        }

        public BitmapSource LargeBitmapSource
        {
            get
            {
                try
                {
                    BitmapImage image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.DecodePixelWidth = LargeSize;
                    image.UriSource = new Uri(_path);
                    image.EndInit();
                    image.Freeze();
                    return image;
                }
                catch (NotSupportedException)
                {
                    // Not a picture: the icon the system shows for the file.
                    using (Icon icon = Icon.ExtractAssociatedIcon(_path))
                    {
                        return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    }
                }
            }
        }
    }
}
