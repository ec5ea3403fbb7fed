/*
 * Base class for photo-sync thumbnail builders. A constructor binds the source device, or a source
 * and target pair, and reads one device's iOS version to fill thumbDict with nine size codes, each
 * flagged on or off for subclasses to consult when saving. The GDI+ helpers turn a decoded Image
 * into fixed-size Bitmaps that are cropped, stretched, inset or centred, and GetByteData flattens
 * a Bitmap into raw pixel bytes. GetAirLockImageId turns an asset ID string into an integer, and
 * ReverseByte turns an integer into big-endian bytes. Subclasses implement CreateSyncImage,
 * UpdateSyncPhotoItem and UpdateSyncPhotoPath, and can report written bytes through
 * OnWritePhotoProgressEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GarviVo.ZenteVanDevice;
using System.Drawing;

using IPhoneConnector;
using GarviVo.ZenteVanDevice.FileSystems;

namespace GarviVo.Transfer.Util.Photo
{
    /// <summary>
    /// 照片同步通用的Class
    /// </summary>
    public abstract class AbstractPhotoThmb
    {
        #region set/get
        //源设备
        public ZenteVan _zentevan;
        //目标设备
        public ZenteVan _targetZenteVan;
        //源设备的IPhone对象
        public IPhone _iphone;
        //目标设备的IPhone对象
        public IPhone _targetIPhone;
        //输出同步文件文件夹根目录
        public string OutPutFolder = @"C:\Users\jdoe\Desktop\Out Put\{0}";
        //是否输出缩略图文件,默认为False
        public bool IsOutPut = false;
        //是否是Pad设备，用于判定小图是否填充黑色背景
        public bool IsPadDevices = false;
        //是否要自动生成PhotoData文件
        public bool IsCreateThumData = false;
        //缩略图生成的尺寸的字典(设备协议)
        public Dictionary<int, bool> thumbDict = new Dictionary<int, bool>();
        //是否生成完整的缩略图(根据IOS系统版本)
        public bool isFullCreate = true;
        //标注是否将ipod的数据同步到手机上
        protected bool _isToDevice = false;


        #endregion

        #region 事件初始化

        /// <summary>
        /// Progress callback signature; the argument is whatever byte count a subclass passes to
        /// OnWritePhotoProgressEvent.
        /// </summary>
        public delegate void WritePhotoProgressHandler(long writeByte);
        public event WritePhotoProgressHandler WritePhotoProgressEvent;

        #endregion

        /// <summary>
        /// 设置device的参数
        /// </summary>
        /// <param name="zentevan">源设备</param>
        public AbstractPhotoThmb(ZenteVan zentevan)
        {
            // Both device fields are set before CreateDeviceThumType runs, and in this constructor
            // thumbDict is filled from the source device's version.
            _zentevan = zentevan;
            _iphone = _zentevan.iPhoneObject;
            this.CreateDeviceThumType(zentevan);
            if (IsOutPut)
            {
                // Formatting with an empty argument removes the {0} placeholder, leaving the root
                // output folder path with a trailing separator.
                string outFolder = string.Format(OutPutFolder, "");
                if (!Directory.Exists(outFolder))
                {
                    Directory.CreateDirectory(outFolder);
                }
            }
        }

        /// <summary>
        /// 设置device的参数
        /// </summary>
        /// <param name="zentevan">源设备</param>
        /// <param name="targetZentevan">目标设备</param>
        public AbstractPhotoThmb(ZenteVan zentevan, ZenteVan targetZentevan)
        {
            _zentevan = zentevan;
            _iphone = _zentevan.iPhoneObject;
            _targetZenteVan = targetZentevan;
            // targetZentevan must not be null, because its iPhoneObject is read before
            // CreateDeviceThumType's null check can apply.
            _targetIPhone = _targetZenteVan.iPhoneObject;
            // Here thumbDict is built from the target device's iOS version rather than the
            // source's, and no output folder is created.
            this.CreateDeviceThumType(_targetZenteVan);
        }

        /// <summary>
        /// 根据设备创建缩略图文件夹
        /// </summary>
        /// <param name="zentevan"></param>
        private void CreateDeviceThumType(ZenteVan zentevan)
        {
            // With a null device, thumbDict stays empty and isFullCreate keeps its default of
            // true.
            if (zentevan == null)
            {
                return;
            }
            //首先判定ipod的设备是否创建完整的thumb,以及判定设备的类型
            string iosVersion = zentevan.DeviceInfo.Version;
            try
            {
                // An empty version string skips SetNoCreateType, so isFullCreate stays true and
                // the block below fills all nine codes with true.
                if (!string.IsNullOrEmpty(iosVersion))
                {
                    // Adds all nine keys as false before parsing, so when full creation ends up
                    // off, the dictionary already holds its final state.
                    SetNoCreateType();
                    // Version needs at least two numeric parts: "10.3.1" gives isFullCreate false,
                    // "6.1.3" gives true, and "7" throws and lands in the catch.
                    Version currVersion = new Version(iosVersion);
                    // Every branch from 7.0.0 up turns full creation off, and only below 7.0.0
                    // keeps it on. The 7.0 bounds use two parts, so "7.0" counts as 7.0 and not
                    // as older.
                    if (currVersion >= new Version("9.0.0"))  //IOS9 
                    {
                        this.isFullCreate = false;
                    }
                    else if (currVersion >= new Version("8.0.0") && currVersion < new Version("9.0.0"))
                    {
                        this.isFullCreate = false;
                    }
                    else if (currVersion >= new Version("7.0") && currVersion < new Version("8.0.0"))
                    {
                        this.isFullCreate = false;
                    }
                    else if (currVersion < new Version("7.0"))
                    {
                        this.isFullCreate = true;
                    }
                }
            }
            catch
            {
                // Any parse failure falls back to building every thumbnail size.
                isFullCreate = true;
            }
            if (isFullCreate)
            {
                // Clear is needed because SetNoCreateType may already have added these keys, for
                // example when the version failed to parse, and Dictionary.Add would throw on the
                // first duplicate.
                thumbDict.Clear();
                thumbDict.Add(3141, true);  //苹果缩略图Top10
                thumbDict.Add(4040, true);  //苹果缩略图Retina
                thumbDict.Add(4031, true);  //苹果缩略图FirstNonRetina
                thumbDict.Add(4032, true);  //苹果缩略图SecondNonRetina
                thumbDict.Add(32, true);    //苹果缩略图IPhone2/3/3GS
                thumbDict.Add(120, true);   //苹果缩图IPhone4
                thumbDict.Add(4140, true);  //标准Logo横向Top10
                thumbDict.Add(4131, true);  //标准Logo横向Top11
                thumbDict.Add(4132, true);  //标准Logo横向Top11IR
            }
            //存储图片的时候可以根据thumbDict字典中的KEY来设定要存储的文件格式
        }

        /// <summary>
        /// Uses Add, so calling it on a thumbDict that already holds these keys throws
        /// ArgumentException; CreateDeviceThumType calls it once, inside its try block.
        /// </summary>
        private void SetNoCreateType()
        {
            thumbDict.Add(3141, false);  //苹果缩略图Top10
            thumbDict.Add(4040, false);  //苹果缩略图Retina
            thumbDict.Add(4031, false);  //苹果缩略图FirstNonRetina
            thumbDict.Add(4032, false);  //苹果缩略图SecondNonRetina
            thumbDict.Add(32, false);    //苹果缩略图IPhone2/3/3GS
            thumbDict.Add(120, false);   //苹果缩图IPhone4
            thumbDict.Add(4140, false);  //标准Logo横向Top10
            thumbDict.Add(4131, false);  //标准Logo横向Top11
            thumbDict.Add(4132, false);  //标准Logo横向Top11IR
        }

        #region WritePhotoProgressEvent
        /// <summary>
        /// Raises the progress event with the caller's byte count and does nothing when no handler
        /// is attached.
        /// </summary>
        public void OnWritePhotoProgressEvent(Int64 writeByte)
        {
            if (this.WritePhotoProgressEvent != null)
            {
                WritePhotoProgressEvent(writeByte);
            }
        }
        #endregion

        /// <summary>
        /// 创建正确的AirlockImageId
        /// </summary>
        /// <param name="AssetID"></param>
        /// <returns></returns>
        public int GetAirLockImageId(string AssetID)
        {
            // Every failure path returns 0: null or empty input, unparsable text, or a value
            // outside Int32 range, which Convert throws on and the catch logs.
            int ImageId = 0;
            try
            {
                if (!String.IsNullOrEmpty(AssetID))
                {
                    // Leading '0' and '-' characters are stripped first, so "000-1A" becomes "1A",
                    // and a string made only of zeros and dashes becomes "0".
                    AssetID = GetNumberAssetID(AssetID);
                    if (AssetID == "0")
                    {
                        ImageId = 0;
                    }
                    // Anything not made only of numeric characters is parsed as hexadecimal, with
                    // the 0x prefix that Convert.ToInt32 accepts in base 16: "1A" gives 26,
                    // "FFFFFFFF" gives -1, and a non-hex letter throws into the catch.
                    if (!CheckIsNumber(AssetID))
                    {
                        AssetID = "0x" + AssetID;
                        ImageId = Convert.ToInt32(AssetID, 16);
                    }
                    else
                    {
                        // All-numeric text is read as decimal, so "00123" is stripped to "123" and
                        // gives 123, and "10" means ten here, not sixteen.
                        ImageId = Convert.ToInt32(AssetID);
                    }
                }
                else
                {
                    ImageId = 0;
                }
            }
            catch (Exception ex)
            {
                ImageId = 0;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }
            return ImageId;
        }

        /// <summary>
        /// 检查是否是数字
        /// </summary>
        /// <param name="CheckValues"></param>
        /// <returns></returns>
        public bool CheckIsNumber(string CheckValues)
        {
            // Null or empty input returns true, and char.IsNumber accepts any Unicode numeric
            // character, not only 0 to 9.
            bool Flag = true;
            if (!String.IsNullOrEmpty(CheckValues))
            {
                int Length = CheckValues.Length;
                for (int index = 0; index < Length; index++)
                {
                    if (!char.IsNumber(CheckValues[index]))
                    {
                        Flag = false;
                        break;
                    }
                }
            }
            return Flag;
        }

        /// <summary>
        /// 获取ImageId中的数字
        /// </summary>
        /// <param name="FormatString"></param>
        /// <returns></returns>
        private string GetNumberAssetID(string FormatString)
        {
            // Null or empty input returns the empty string; GetAirLockImageId checks for that
            // before calling, so it only passes non-empty text.
            string Str = "";
            if (!String.IsNullOrEmpty(FormatString))
            {
                // Location stays -1 until the first character that is neither '0' nor '-'; later
                // zeros and dashes are kept, so "0-10" yields "10".
                int Location = -1;
                for (int iLoop = 0; iLoop < FormatString.Length; iLoop++)
                {
                    if (FormatString[iLoop].ToString() != "0")
                    {
                        if (FormatString[iLoop].ToString()!="-")
                        {
                            Location = iLoop;
                            break;
                        }
                    }
                }
                if (Location >= 0)
                {
                    Str = FormatString.Substring(Location, FormatString.Length - Location);
                }
                else
                {
                    Str = "0";
                }
            }
            return Str;
        }

        /// <summary>
        /// 反转变10进制为Byte
        /// </summary>
        /// <param name="Values">10进制数</param>
        /// <param name="length">转换Byte后的长度</param>
        /// <returns>byte</returns>
        public byte[] ReverseByte(int Values, int length)
        {
            // Produces the low length bytes of Values in big-endian order. The int widens to
            // ulong, so negative values sign-extend to all-ones high bytes; BitConverter gives the
            // bytes in machine order, reversing makes them big-endian on a little-endian machine,
            // and the copy keeps the last length bytes. For Values 258 and length 2 the result is
            // {0x01, 0x02}; length must be 0 to 8 or Array.Copy throws.
            byte[] resultBytes = new byte[length];
            Array.Copy(BitConverter.GetBytes((ulong)Values).AsEnumerable().Reverse().ToArray(), sizeof(ulong) - length, resultBytes, 0, length);
            return resultBytes;
        }

        /// <summary>
        /// 转换Image位图Byte[]
        /// </summary>
        /// <param name="bmp">Image位图</param>
        /// <returns>Byte[]</returns>
        public byte[] GetByteData(Bitmap bmp)
        {
            // Locks the whole bitmap in its own pixel format and copies Stride times Height bytes,
            // so each row includes any padding that aligns the stride, and the byte layout follows
            // bmp.PixelFormat.
            System.Drawing.Imaging.BitmapData bitmapData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, bmp.PixelFormat);
            byte[] resultBytes = new byte[bitmapData.Stride * bitmapData.Height];
            System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, resultBytes, 0, resultBytes.Length);
            // UnlockBits must come after the copy, because Scan0 is only valid while the bits are
            // locked.
            bmp.UnlockBits(bitmapData);
            return resultBytes;
        }

        /// <summary>
        /// 检查当前手机类型
        /// </summary>
        /// <returns></returns>
        public DeviceTypeEnum CheckDeviceType()
        {
            // Reads the source device even when a target is set. "iPad" is tested first, and any
            // other family is treated as an zenteVan.
            string deviceFamily = _zentevan.DeviceInfo.Family.ToString();
            if (deviceFamily.Contains("iPad"))
            {
                return DeviceTypeEnum.iPad;
            }
            else if (deviceFamily.Contains("iPhone"))
            {
                return DeviceTypeEnum.iPhone;
            }
            else
            {
                return DeviceTypeEnum.zenteVan;
            }
        }

        /// <summary>
        /// 调整原图缩略图的方法
        /// </summary>
        /// <param name="originalImage"></param>
        /// <param name="formatWidth"></param>
        /// <param name="formatHeigth"></param>
        /// <param name="outputPath"></param>
        /// <param name="pixelformat"></param>
        /// <param name="cuttype">截取类型，H高，W宽</param>
        /// <param name="IsAddline"></param>
        /// <returns></returns>
        public Bitmap GenerateResizedImage(Image originalImage, int formatWidth, int formatHeigth, string outputPath, System.Drawing.Imaging.PixelFormat pixelformat, string cuttype, bool IsAddline)
        {
            try
            {
                // The result is a formatWidth by formatHeigth bitmap in the requested pixel
                // format; on any exception the error is logged and null is returned, so callers
                // must check for null.
                int Width = formatWidth;
                int Height = formatHeigth;
                Bitmap TheFirstImage = new Bitmap(Width, Height, pixelformat);
                Graphics graphic = System.Drawing.Graphics.FromImage(TheFirstImage);
                graphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                graphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                graphic.DrawRectangle(new Pen(Color.Black), 0, 0, TheFirstImage.Width, TheFirstImage.Height);
                int Points = Width;
                int Pointd = Height;
                Rectangle rec;
                // With IsAddline the drawn image is inset by one pixel at the top and left and
                // shrunk by three, leaving the black background visible as a border; for 120x120
                // the image lands in (1, 1, 117, 117).
                if (IsAddline)
                {
                    rec = new Rectangle(1, 1, Points - 3, Pointd - 3);
                }
                else
                {
                    rec = new Rectangle(0, 0, Points, Pointd);
                }
                graphic.FillRectangle(Brushes.Black, 0, 0, Width, Width);
                int cutLocationWidth, cutLocationHeigth, cutwidth, cutHeight;
                int Originals = 0;
                // cuttype picks the source rectangle. For "H" it starts at x = (original width -
                // target height) / 2, takes its width from the original height, and takes its
                // height as the original height times target height / target width. Any other
                // value starts at y = (original height - target width) / 2 and uses the original
                // width instead. Example: a 400x300 original drawn into 120x120 with "H" reads
                // (140, 0, 300, 300).
                if (cuttype == "H")
                {
                    cutLocationWidth = (originalImage.Width - Pointd) / 2;
                    cutLocationHeigth = 0;
                    Originals = originalImage.Height;
                    cutHeight = originalImage.Height * Pointd / Points;
                }
                else
                {
                    cutLocationWidth = 0;
                    cutLocationHeigth = (originalImage.Height - Points) / 2;
                    Originals = originalImage.Width;
                    cutHeight = originalImage.Width * Pointd / Points;
                }
                // DrawImage scales the source rectangle into rec, so the aspect ratio is kept only
                // when the two rectangles share a shape.
                graphic.DrawImage(originalImage, rec, new Rectangle(cutLocationWidth, cutLocationHeigth, Originals, cutHeight), GraphicsUnit.Pixel);
                // The file is written only when IsOutPut is on and a path is given, and any
                // existing file at that path is deleted first.
                if (IsOutPut && !string.IsNullOrEmpty(outputPath))
                {
                    if (File.Exists(outputPath))
                    {
                        File.Delete(outputPath);
                    }
                    TheFirstImage.Save(outputPath);
                }
                return TheFirstImage;
            }
            catch (Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                return null;
            }
        }

        /// <summary>
        /// 生成网格类型缩放图片
        /// </summary>
        /// <param name="originalImage">原图</param>
        /// <param name="scalwidth">缩放宽度</param>
        /// <param name="scalheight">缩放高度</param>
        /// <param name="isFillRectangle">是否生成背景为网格的图片</param>
        /// <returns></returns>
        public Bitmap SuchAsScalingImage(Image originalImage, int scalwidth, int scalheight, bool isFillRectangle)
        {
            // The output is always 16bpp RGB555, so colour depth drops and any alpha is lost.
            Bitmap SuchImage = new Bitmap(scalwidth, scalheight, System.Drawing.Imaging.PixelFormat.Format16bppRgb555);
            Graphics graphic = System.Drawing.Graphics.FromImage(SuchImage);
            graphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
            graphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
            graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            graphic.DrawRectangle(new Pen(Color.White), 0, 0, scalwidth, scalheight);
            Rectangle rec;
            // With isFillRectangle the canvas is painted white and the image is stretched into a
            // top-left rectangle 9 pixels narrower and 8 shorter, leaving a white strip on the
            // right and bottom; a 500x500 target puts the image in 491x492. Otherwise the whole
            // original is stretched to the full canvas, ignoring its aspect ratio.
            if (isFillRectangle)
            {
                graphic.FillRectangle(Brushes.White, 0, 0, SuchImage.Width, SuchImage.Height);
                rec = new Rectangle(0, 0, scalwidth - 9, scalheight - 8);//500小图 命名10 
            }
            else
            {
                rec = new Rectangle(0, 0, scalwidth, scalheight);//120
            }

            graphic.DrawImage(originalImage, rec, new Rectangle(0, 0, originalImage.Width, originalImage.Height), GraphicsUnit.Pixel);
            return SuchImage;
        }

        /// <summary>
        /// 生成iPad缩放图片
        /// </summary>
        /// <param name="originalImage">原图</param>
        /// <param name="scalwidth">缩放宽度</param>
        /// <param name="scalheight">缩放高度</param>
        /// <returns></returns>
        public Bitmap iPadSuchAsScalingImage(Image originalImage, int scalwidth, int scalheight)
        {
            Bitmap SuchImage = new Bitmap(scalwidth, scalheight, System.Drawing.Imaging.PixelFormat.Format16bppRgb555);
            Graphics graphic = System.Drawing.Graphics.FromImage(SuchImage);
            graphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
            graphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
            graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            // The whole original is stretched to exactly scalwidth by scalheight with no
            // background or border, so a different aspect ratio distorts the image.
            Rectangle rec = new Rectangle(0, 0, scalwidth, scalheight);
            graphic.DrawImage(originalImage, rec, new Rectangle(0, 0, originalImage.Width, originalImage.Height), GraphicsUnit.Pixel);
            return SuchImage;
        }

        /// <summary>
        /// 生成居中放置在背景上的小图
        /// </summary>
        /// <param name="originalImage">原图</param>
        /// <param name="scalwidth">缩放宽度</param>
        /// <param name="scalheight">缩放高度</param>
        /// <returns></returns>
        public Bitmap SuchAsScalingSmallImage(Image originalImage, int scalwidth, int scalheight)
        {
            Bitmap SuchImage = new Bitmap(scalwidth, scalheight, System.Drawing.Imaging.PixelFormat.Format16bppRgb555);
            Graphics graphic = System.Drawing.Graphics.FromImage(SuchImage);
            graphic.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            graphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            graphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            // IsPadDevices sets the background colour, black for Pad devices and white otherwise,
            // and it shows around the centred image.
            if (IsPadDevices)
            {
                graphic.DrawRectangle(new Pen(Color.Black), 0, 0, scalwidth, scalheight);
                graphic.FillRectangle(Brushes.Black, 0, 0, scalwidth, scalheight);
            }
            else
            {
                graphic.DrawRectangle(new Pen(Color.White), 0, 0, scalwidth, scalheight);
                graphic.FillRectangle(Brushes.White, 0, 0, scalwidth, scalheight);
            }

            // The offsets centre the original within the canvas: a 120x120 canvas and an 80x60
            // original give (20, 30). If the original is larger, the offsets go negative and its
            // edges are cut.
            int locationWidth = (scalwidth - originalImage.Width) / 2;
            int locationHeigth = (scalheight - originalImage.Height) / 2;
            // The source and destination rectangles are the same scalwidth square, so pixels are
            // copied one to one without scaling.
            Rectangle rec = new Rectangle(locationWidth, locationHeigth, scalwidth, scalwidth);
            graphic.DrawImage(originalImage, rec, new Rectangle(0, 0, scalwidth, scalwidth), GraphicsUnit.Pixel);
            return SuchImage;
        }

        /// <summary>
        /// 文件路径转换成IPod路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string FilterImagePath(string path)
        {
            // Turns a Windows-style relative path into a rooted forward-slash path: "Photos\a.jpg"
            // becomes "/Photos/a.jpg", and a path already starting with a backslash or slash gets
            // no second slash. Null or empty input returns the empty string.
            if (string.IsNullOrEmpty(path))
            {
                return "";
            }
            path = path.Replace(@"\", "/");
            if (path[0].ToString() != "/")
            {
                path = "/" + path;
            }
            return path;
        }

        /// <summary>
        /// 生成缩略图的方法
        /// </summary>
        /// <param name="targetPath"></param>
        /// <returns></returns>
        public abstract bool CreateSyncImage(string targetPath);

        /// <summary>
        /// 更新单个照片
        /// </summary>
        /// <param name="photoItem"></param>
        public abstract void UpdateSyncPhotoItem(Parsers.iTunesCDB.Sync.PhotoModel photoItem, string AssetID);

        /// <summary>
        /// 更新原图
        /// </summary>
        /// <param name="photoSource"></param>
        public abstract void UpdateSyncPhotoPath(string photoSource, string AssetID);
    }
}
