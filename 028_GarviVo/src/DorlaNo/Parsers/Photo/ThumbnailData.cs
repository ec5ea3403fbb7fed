/*
 * Turns a WPF BitmapImage into a small square JPEG. GenerateThumbnail crops the largest centred
 * square, copies its pixels, rebuilds a bitmap from them, scales it to ThumbnailWidth pixels wide
 * and encodes the result to a byte array. A null bitmap makes the constructor return at once.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;

namespace DorlaNo.Parsers.Photo
{
    /// <summary>
    /// 缩略图转换
    /// </summary>
    public class ThumbnailData
    {
        /// <summary>
        /// 缩略图宽度
        /// </summary>
        public const int ThumbnailWidth = 140;

        private byte[] _imageBytes = null;
        public byte[] ImageBytes
        {
            get { return _imageBytes; }
            set { _imageBytes = value; }
        }

        private Int32Rect _sourceRect;
        public Int32Rect SourceRect
        {
            get { return _sourceRect; }
            set { _sourceRect = value; }
        }

        private int _stride;
        public int Stride
        {
            get { return _stride; }
            set { _stride = value; }
        }

        public ThumbnailData(BitmapImage sourceBitmap)
        {
            if (sourceBitmap == null)
                return;
                
            CreateCropedSquareRect(sourceBitmap);

            GetStride(sourceBitmap);

            GetPixelData(sourceBitmap);
        }
        private void GetPixelData(BitmapImage sourceBitmap)
        {
        }

        private void GetStride(BitmapImage sourceBitmap)
        {
        }

        private void CreateCropedSquareRect(BitmapImage sourceBitmap)
        {
        }

        /// <summary>
        /// 转换图片
        /// </summary>
        /// <param name="sourceBitmap"></param>
        /// <returns></returns>
        public byte[] GenerateThumbnail(BitmapImage sourceBitmap)
        {
            //创建一个裁剪区域
            Int32Rect sourceRect = new Int32Rect();
            // sourceBitmap must be non-null because it is read at once. The larger side is cropped
            // to the smaller for a centred square; e.g. 1000x600 gives X = 200, Y = 0 and side
            // 600. The offset is computed in integer arithmetic before it becomes a double, so an
            // odd difference rounds down and 1001x600 also gives X = 200. A square image takes the
            // else branch with Y = 0.
            if (sourceBitmap.PixelWidth > sourceBitmap.PixelHeight)
            {
                double x = (sourceBitmap.PixelWidth - sourceBitmap.PixelHeight) / 2;
                sourceRect.X = Convert.ToInt32(x);
                sourceRect.Y = 0;
                sourceRect.Width = Convert.ToInt32(sourceBitmap.PixelHeight);
                sourceRect.Height = Convert.ToInt32(sourceBitmap.PixelHeight);
            }
            else
            {
                double y = (sourceBitmap.PixelHeight - sourceBitmap.PixelWidth) / 2;
                sourceRect.X = 0;
                sourceRect.Y = Convert.ToInt32(y);
                sourceRect.Width = Convert.ToInt32(sourceBitmap.PixelWidth);
                sourceRect.Height = Convert.ToInt32(sourceBitmap.PixelWidth);
            }
            //获得原图的像素点集合
            int byteNumber = sourceBitmap.Format.BitsPerPixel * sourceRect.Width / 8;
            byte[] pixels = new byte[sourceRect.Height * byteNumber];
            // The pixels are read back in the source format below, and the result is scaled
            // to ThumbnailWidth.
            sourceBitmap.CopyPixels(sourceRect, pixels, byteNumber, 0);
            if (pixels == null || byteNumber == 0)
                return null;
            //创建图片
            //stride应该是储存图片的标准格式的，根据当前像素类型而定
            BitmapSource croppedBitmap = BitmapSource.Create(sourceRect.Width, sourceRect.Height, 0, 0, sourceBitmap.Format, sourceBitmap.Palette, pixels, byteNumber);
            // The same factor on both axes keeps the image square. A 600-pixel side scales by
            // 140/600, about 0.233, to a 140x140 thumbnail, and crops narrower than 140 are scaled
            // up.
            double scale = (double)ThumbnailWidth / sourceRect.Width;
            BitmapFrame thumbnailBitmap = BitmapFrame.Create(new TransformedBitmap(croppedBitmap, new ScaleTransform(scale, scale)));
            JpegBitmapEncoder enc = new JpegBitmapEncoder();
            enc.Frames.Add(thumbnailBitmap);
            // ToArray copies the encoded bytes out, so the stream can be disposed before the
            // result is returned.
            MemoryStream stream = new MemoryStream();
            enc.Save(stream);
            byte[] result = stream.ToArray();
            stream.Dispose();
            thumbnailBitmap = null;
            stream = null;
            return result;
        }
    }
}
