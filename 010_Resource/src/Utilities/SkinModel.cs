/*
 * Holds one theme pack as ThemeSwitchTool reads it from an assembly's static Config fields, with
 * the dictionary to merge, the file it came from and an optional embedded picture.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Resource.Utilities
{
    public class SkinModel
    {
        public string LName { get; set; }

        public string LKey { get; set; }

        public SkinType SkinType { get; set; }

        internal int LIndex = 0;

        public ResourceDictionary LResource { get; set; }

        public string AssmeblyPath { get; set; }

        /// <summary>
        /// 国旗图片名称
        /// </summary>
        public string LImageName { get; internal set; }

        /// <summary>
        /// 国旗图片
        /// </summary>
        public BitmapSource LImageSource { get; internal set; }
    }
}
