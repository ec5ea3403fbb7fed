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
        /// <summary>
        /// The picture file, decoded once (frozen); null when it is missing or no picture.
        /// </summary>
        public static BitmapSource GetBitmapSource(string path)
        {
            return GetThumbnailFromFile(path, 0, 0);
        }

        /// <summary>
        /// The picture held in bytes, decoded at the given width (0 keeps its own size; the
        /// height follows the proportions); null when there is none.
        /// </summary>
        public static BitmapSource GetBitMapSource(byte[] bytes, int decodeWidth)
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
                    image.DecodePixelWidth = decodeWidth;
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
        /// As GetBitMapSource: the picture held in bytes.
        /// </summary>
        public static BitmapSource GetBitmapSource(byte[] bytes)
        {
            return GetBitMapSource(bytes);
        }

        /// <summary>
        /// The picture file decoded at the given size (0 keeps the file's own size for that
        /// side; one side alone keeps the proportions); null when it is missing or no picture.
        /// </summary>
        public static BitmapSource GetThumbnailFromFile(string path, int width, int height)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return null;
            }
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.DecodePixelWidth = Math.Max(0, width);
                image.DecodePixelHeight = Math.Max(0, height);
                image.UriSource = new Uri(Path.GetFullPath(path));
                image.EndInit();
                image.Freeze();
                return image;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The picture in bytes scaled to width x height, as JPEG bytes; the bytes as they were
        /// when they are no picture.
        /// </summary>
        public static byte[] GetScalingImageData(byte[] bytes, int width, int height)
        {
            var source = GetBitMapSource(bytes);
            if (source == null || source.PixelWidth == 0 || source.PixelHeight == 0)
            {
                return bytes;
            }
            var scaled = new TransformedBitmap(source, new System.Windows.Media.ScaleTransform((double)width / source.PixelWidth, (double)height / source.PixelHeight));
            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(scaled));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
