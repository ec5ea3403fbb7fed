using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Utilities.WPF.Photo
{
    /// <summary>
    /// Small pictures made from photo files (contact and chat icons).
    /// </summary>
    public static class ImageHelper
    {
        private const int ThumbnailWidth = 96;

        /// <summary>
        /// The photo scaled to a thumbnail, as JPEG bytes; null when the file is missing or is no
        /// picture.
        /// </summary>
        public static byte[] GetPhotoThumbnailData(string photoPath)
        {
            if (string.IsNullOrEmpty(photoPath) || !File.Exists(photoPath))
            {
                return null;
            }
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.DecodePixelWidth = ThumbnailWidth;
                image.UriSource = new Uri(Path.GetFullPath(photoPath));
                image.EndInit();
                var encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(image));
                using (var stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    return stream.ToArray();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A picture file as thumbnail bytes (see GetPhotoThumbnailData), for icons.
        /// </summary>
        public static byte[] GetBitmapSourceBytes(string photoPath)
        {
            return GetPhotoThumbnailData(photoPath);
        }

        /// <summary>
        /// The picture held in bytes, decoded once (frozen, usable from any thread); null when the
        /// bytes are empty or no picture.
        /// </summary>
        public static BitmapSource GetBitMapSource(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }
            try
            {
                var image = new BitmapImage();
                using (var stream = new MemoryStream(bytes))
                {
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = stream;
                    image.EndInit();
                }
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A message attachment's picture file as a thumbnail image; null when it is missing or no
        /// picture.
        /// </summary>
        public static BitmapSource GetSMSAttaThumbnailData(string photoPath)
        {
            return GetBitMapSource(GetPhotoThumbnailData(photoPath));
        }
    }
}
