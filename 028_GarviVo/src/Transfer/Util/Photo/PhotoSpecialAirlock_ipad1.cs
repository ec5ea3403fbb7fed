/*
 * Builds one iPad thumbnail file for a single photo, either from a local source file or from a
 * file on the device, and writes it with IPhoneFile. CreateSyncImage first loads the whole source
 * into imgByte, crops it to a square and scales it to at most 300 pixels. It then renders the
 * smaller sizes whose thumbDict flag is set and writes the original bytes, the sized images and a
 * fixed trailer of format ids, lengths, offsets, image id and total size. An Update method must
 * run before CreateSyncImage, because it sets the image id and source path that CreateSyncImage
 * checks.
 */
using System;
using System.Text;
using IPhoneConnector;
using GarviVo.Parsers.iTunesCDB.Sync;
using System.IO;
using ToolsHelper.SysLog;
using System.Drawing;
using GarviVo.Transfer.MediaTrans;

namespace GarviVo.Transfer.Util.Photo
{
    /// <summary>
    /// ipad1 照片缩略图生成
    /// </summary>
    public class PhotoSpecialAirlock_ipad1 : AbstractPhotoThmb
    {
        /// <summary>
        /// Set from the AssetID by GetAirLockImageId and written into the trailer; zero makes
        /// CreateSyncImage fail before any file work.
        /// </summary>
        private int _airlockImgId;
        /// <summary>
        /// Local path, or device path in to-device mode; ReadOriginalImageData may replace it with
        /// the FilterImagePath form.
        /// </summary>
        private string _sourceImgPath = "";

        private AirSync _photoSync;
        PhotoAirSync _photoAirSync;
        PhotoModel _photoItem;

        /// <summary>
        /// Byte length of the last source image read; the trailer offsets start from it.
        /// </summary>
        int sourceoffset = 0;
        /// <summary>
        /// Raw source bytes filled by ReadOriginalImageData and later written unchanged at the
        /// start of the output, so the read must run before the write in the same call.
        /// </summary>
        byte[] imgByte;
        /// <summary>
        /// Sync from the local computer: the source is a local file and the output goes to _iphone.
        /// </summary>
        public PhotoSpecialAirlock_ipad1(ZenteVan zentevan, AirSync airSync)
            : base(zentevan)
        {
            this.IsPadDevices = true;
            _photoSync = airSync;
        }

        /// <summary>
        /// Same local-source mode as the AirSync constructor, but it keeps a PhotoAirSync instead.
        /// </summary>
        public PhotoSpecialAirlock_ipad1(ZenteVan zentevan, PhotoAirSync airSync)
            : base(zentevan)
        {
            IsPadDevices = true;
            _photoAirSync = airSync;
        }

        /// <summary>
        /// Device-to-device mode: passes the target device to the base and sets _isToDevice, so the
        /// source is read from _iphone and the output is written to _targetIPhone.
        /// </summary>
        public PhotoSpecialAirlock_ipad1(ZenteVan zentevan, ZenteVan targetiPod, AirSync airSync)
            : base(zentevan, targetiPod)
        {
            this.IsPadDevices = true;
            _photoSync = airSync;
            _isToDevice = true;
        }

        /// <summary>
        /// 设置待同步的照片
        /// </summary>
        /// <param name="photoItem">照片对象</param>
        public override void UpdateSyncPhotoItem(PhotoModel photoItem, string AssetID)
        {
            // The id comes from the AssetID; a result of zero is rejected later by
            // CreateSyncImage.
            _airlockImgId = GetAirLockImageId(AssetID);
            _photoItem = photoItem;
            this._sourceImgPath = photoItem.PhotoPath;
        }

        public override void UpdateSyncPhotoPath(string photoSource, string AssetID)
        {
            // Switches this instance into to-device mode with the current device as both source
            // and target.
            _airlockImgId = GetAirLockImageId(AssetID);
            this._sourceImgPath = photoSource;
            this._isToDevice = true;
            // Source and target then name the same device, so the photo is read from it and its
            // thumbnail written back to it.
            _targetZenteVan = _zentevan;
            _targetIPhone = _zentevan.iPhoneObject;
        }

        /// <summary>
        /// Returns false on any failed check, read, crop, format step or open. On success the file
        /// at the filtered targetPath is replaced and true is returned.
        /// </summary>
        public override bool CreateSyncImage(string targetPath)
        {
            // In to-device mode both the source device and the target device must be set;
            // otherwise only the source device is needed.
            if (_isToDevice)
            {
                if (null == _iphone)
                {
                    LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - iphone IsNull!");
                    return false;
                }
                if (null == _targetIPhone)
                {
                    LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - target iphone IsNull!");
                    return false;
                }
            }
            else
            {
                if (null == _iphone)
                {
                    LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - iphone IsNull!");
                    return false;
                }
            }
            // Zero is the value an unset or failed GetAirLockImageId leaves, and it ends the call
            // before anything is read.
            if (_airlockImgId == 0)
            {
                LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - AirlockImgId IsNull!");
                return false;
            }
            if (string.IsNullOrEmpty(this._sourceImgPath))
            {
                LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - SourceImgPath IsNull!");
                return false;
            }

            //图片读取                       
            Image originalImage = ReadOriginalImageData();
            // A null here means the source was missing, empty, unreadable or not a decodable
            // image; ReadOriginalImageData has already logged the reason.
            if (originalImage == null)
            {
                return false;
            }
            // Every sized thumbnail below is made from this at-most-300-pixel square, not from the
            // full original.
            Image wordSlidingImage = GetOriginalCutScalingThumb(originalImage, 300, 300);
            if (wordSlidingImage == null)
            {
                return false;
            }
            #region 格式化图片
            // A format whose thumbDict flag is off keeps this empty array, so it adds zero bytes
            // to the image data and its length field in the trailer is written as zero.
            byte[] ImageByte_3141 = new byte[] { };
            if (thumbDict[3141])
            {
                ImageByte_3141 = Createithmb_3141_Image(wordSlidingImage);
                if (ImageByte_3141 == null || ImageByte_3141.Length == 0)
                {
                    LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '3141' failure!");
                    return false;
                }
            }

            byte[] ImageByte_4040 = new byte[] { };
            if (thumbDict[4040])
            {
                ImageByte_4040 = Createithmb_4040_Image(wordSlidingImage);
                if (ImageByte_4040 == null || ImageByte_4040.Length == 0)
                {
                    LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '4040' failure!");
                    return false;
                }
            }

            byte[] ImageByte_4031 = new byte[] { };
            if (thumbDict[4031])
            {
                ImageByte_4031 = Createithmb_4031_Image(wordSlidingImage);
                if (ImageByte_4031 == null || ImageByte_4031.Length == 0)
                {
                    LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '4031' failure!");
                    return false;
                }
            }
            byte[] ImageByte_4032 = new byte[] { };
            if (thumbDict[4032])
            {
                ImageByte_4032 = Createithmb_4032_Image(wordSlidingImage);
                if (ImageByte_4032 == null || ImageByte_4032.Length == 0)
                {
                    LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '4032' failure!");
                    return false;
                }
            }
            byte[] ImageByte_32 = new byte[] { };
            if (thumbDict[32])
            {
                ImageByte_32 = Createithmb_32_Image(wordSlidingImage);
                if (ImageByte_32 == null || ImageByte_32.Length == 0)
                {
                    LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '32X32' failure!");
                    return false;
                }
            }            
#endregion
            //清理原图和预览图
            wordSlidingImage.Dispose();
            // The source bytes are still held in imgByte, so only the decoded images are released
            // here.
            wordSlidingImage = null;
            originalImage.Dispose();
            originalImage = null;

            // The existence check and the delete use targetPath as passed in; the write below uses
            // the path returned by FilterImagePath.
            if (_isToDevice)
            {
                if (_targetIPhone.ItemExists(targetPath))
                {
                    _targetIPhone.DeleteFile(targetPath);
                }
            }
            else
            {
                if (_iphone.ItemExists(targetPath))
                {
                    _iphone.DeleteFile(targetPath);
                }
            }
            targetPath = FilterImagePath(targetPath);
            IPhoneConnector.IPhoneFile hf = null;
            //图片写入
            if (_isToDevice)
            {
                hf = new IPhoneConnector.IPhoneFile(_targetIPhone, targetPath, IPhoneConnector.OpenMode.WriteNew);
            }
            else
            {
                hf = new IPhoneConnector.IPhoneFile(_iphone, targetPath, IPhoneConnector.OpenMode.WriteNew);
            }
            // A nonzero open state ends the call with false before any byte is written.
            if (hf._openState != 0)
            {
                return false;
            }
            // Image data order is the original bytes, then 3141, 4040, 4031, 4032 and 32, which is
            // the order the offsets below add up in.
            hf.Write(imgByte, 0, imgByte.Length);
            // The three progress calls add up to imgByte.Length: with a 1000-byte source, 200-byte
            // 3141 and 300-byte 4040, they report 500, 200 and 300.
            OnWritePhotoProgressEvent(imgByte.Length - ImageByte_3141.Length - ImageByte_4040.Length);//宣示照片转移进度

            hf.Write(ImageByte_3141, 0, ImageByte_3141.Length);
            OnWritePhotoProgressEvent(ImageByte_3141.Length);//宣示照片转移进度
            hf.Write(ImageByte_4040, 0, ImageByte_4040.Length);
            OnWritePhotoProgressEvent(ImageByte_4040.Length);//宣示照片转移进度            
            // No progress is reported for these last three images.
            hf.Write(ImageByte_4031, 0, ImageByte_4031.Length);
            hf.Write(ImageByte_4032, 0, ImageByte_4032.Length);
            hf.Write(ImageByte_32, 0, ImageByte_32.Length);

            #region
            // The trailer fields after the image data are 4-byte values made by ReverseByte. The
            // original entry comes first, as a format id, four zero bytes for its offset and then
            // its length.
            byte[] formatIDByte = ReverseByte(4035, 4);
            hf.Write(formatIDByte, 0, formatIDByte.Length); ;

            byte[] originalOffsetByte = new byte[4];
            hf.Write(originalOffsetByte, 0, originalOffsetByte.Length);


            // This length field is written twice: once here and once after the 3041 id.
            byte[] originalLengthByte = ReverseByte((int)imgByte.Length, 4);
            hf.Write(originalLengthByte, 0, originalLengthByte.Length);

            byte[] imageFormatIDByte_3041 = ReverseByte(3041, 4);
            hf.Write(imageFormatIDByte_3041, 0, imageFormatIDByte_3041.Length);

            hf.Write(originalLengthByte, 0, originalLengthByte.Length);

            // For each sized image the trailer holds its length, then its format id, then an
            // offset.
            byte[] byteLength_3141 = ReverseByte((int)ImageByte_3141.Length, 4);
            hf.Write(byteLength_3141, 0, byteLength_3141.Length);


            byte[] formatIDByte_3141 = ReverseByte(3141, 4);
            hf.Write(formatIDByte_3141, 0, formatIDByte_3141.Length);


            // The offset adds this image's own length to the source length: with a 1000-byte
            // source and a 200-byte 3141 image the value written is 1200.
            int imageOffSet_3141 = sourceoffset + ImageByte_3141.Length;

            byte[] imageOffSetByte_3141 = ReverseByte((int)imageOffSet_3141, 4);
            hf.Write(imageOffSetByte_3141, 0, imageOffSetByte_3141.Length);

            byte[] byteLength_4040 = ReverseByte((int)ImageByte_4040.Length, 4);
            hf.Write(byteLength_4040, 0, byteLength_4040.Length);


            byte[] formatIDByte_4040 = ReverseByte(4040, 4);
            hf.Write(formatIDByte_4040, 0, formatIDByte_4040.Length);


            // Each later offset builds on the one before; continuing the example with a 300-byte
            // 4040 image gives 1500.
            int imageOffSet_4040 = imageOffSet_3141 + ImageByte_4040.Length;

            byte[] imageOffSetByte_4040 = ReverseByte((int)imageOffSet_4040, 4);
            hf.Write(imageOffSetByte_4040, 0, imageOffSetByte_4040.Length);

            byte[] byteLength_4031 = ReverseByte((int)ImageByte_4031.Length, 4);
            hf.Write(byteLength_4031, 0, byteLength_4031.Length);


            byte[] formatIDByte_4031 = ReverseByte(4031, 4);
            hf.Write(formatIDByte_4031, 0, formatIDByte_4031.Length);


            int imageOffSet_4031 = imageOffSet_4040 + ImageByte_4031.Length;

            byte[] imageOffSetByte_4031 = ReverseByte((int)imageOffSet_4031, 4);
            hf.Write(imageOffSetByte_4031, 0, imageOffSetByte_4031.Length);

            byte[] byteLength_4032 = ReverseByte((int)ImageByte_4032.Length, 4);
            hf.Write(byteLength_4032, 0, byteLength_4032.Length);


            byte[] formatIDByte_4032 = ReverseByte(4032, 4);
            hf.Write(formatIDByte_4032, 0, formatIDByte_4032.Length);


            int imageOffSet_4032 = imageOffSet_4031 + ImageByte_4032.Length;

            byte[] imageOffSetByte_4032 = ReverseByte((int)imageOffSet_4032, 4);
            hf.Write(imageOffSetByte_4032, 0, imageOffSetByte_4032.Length);



            // Fields for the 32 entry, written as its name value, four zero bytes, its height,
            // four zero bytes, its width value and its std value.
            int formatNAME_32 = 2048;
            byte[] formatNAMEPadByte_32 = new byte[4];

            int formatHeight_32 = 32;
            byte[] formatHeightPadByte_32 = new byte[4];

            int formatWidth_32 = 6;

            int formatstd_32 = 12;

            byte[] formatNAMEByte_32 = ReverseByte(formatNAME_32, 4);
            hf.Write(formatNAMEByte_32, 0, formatNAMEByte_32.Length);
            hf.Write(formatNAMEPadByte_32, 0, formatNAMEPadByte_32.Length);
            byte[] formatHeightByte_32 = ReverseByte(formatHeight_32, 4);
            hf.Write(formatHeightByte_32, 0, formatHeightByte_32.Length);
            hf.Write(formatHeightPadByte_32, 0, formatHeightPadByte_32.Length);
            byte[] formatWidthByte_32 = ReverseByte(formatWidth_32, 4);
            hf.Write(formatWidthByte_32, 0, formatWidthByte_32.Length);
            byte[] formatstdByte_32 = ReverseByte(formatstd_32, 4);
            hf.Write(formatstdByte_32, 0, formatstdByte_32.Length);



            // The fields written after the image data come to 124 bytes when "imth" encodes to
            // four bytes. In that case headerLength equals the whole file length: original 1000,
            // images 200, 300, 0, 0 and 0 give 1624.
            int headerLength = imgByte.Length + ImageByte_3141.Length + ImageByte_4040.Length + ImageByte_4031.Length + ImageByte_4032.Length + ImageByte_32.Length + 124;
            // That is the total of all image data bytes, written as the 32 entry's offset.
            int length_32 = headerLength - 124;
            byte[] offSet32Byte = ReverseByte((int)length_32, 4);
            hf.Write(offSet32Byte, 0, offSet32Byte.Length);

            //总头长度
            int storedfilesize = (int)headerLength;

            #region end

            // Closing block: eight zero bytes, four zero bytes, the image id, the stored file
            // size, an image count and the "imth" marker.
            int ImageId = (int)_airlockImgId;
            byte[] afterSeparatorByte = new byte[8];
            hf.Write(afterSeparatorByte, 0, afterSeparatorByte.Length);

            #region 图片个数 Image Data Length
            byte[] pLength = new byte[4];
            hf.Write(pLength, 0, pLength.Length);
            #endregion

            #region ImageIdByte
            // The id set by the last Update call, made into a 4-byte field by ReverseByte.
            byte[] ImageIdByte = ReverseByte(ImageId, 4);
            hf.Write(ImageIdByte, 0, ImageIdByte.Length);
            #endregion

            #region  storedfilesizeByte
            byte[] storedfilesizeByte = ReverseByte((int)storedfilesize, 4);//更新
            hf.Write(storedfilesizeByte, 0, storedfilesizeByte.Length);

            // The written count is fixed at 2, whatever thumbDict flags are set.
            int imageCount = 2;
            byte[] imageCountByte = ReverseByte(imageCount, 4);//转反序byte
            hf.Write(imageCountByte, 0, imageCountByte.Length);
            #endregion

            #region endstring
            // Encoding.Default decides how many bytes this marker takes and so whether the trailer
            // is exactly 124 bytes.
            byte[] endbyte = System.Text.Encoding.Default.GetBytes("imth");//imth字符转码;
            hf.Write(endbyte, 0, endbyte.Length);
            #endregion
            #endregion

            // Closing the file ends the write; nothing is written after this point.
            hf.Close();

            #region 渣渣
            // Drops the local buffers; imgByte and sourceoffset stay set on the instance until the
            // next read.
            ImageByte_3141 = null;
            ImageByte_4040 = null;
            ImageByte_4031 = null;
            ImageByte_4032 = null;
            ImageByte_32 = null;
            formatNAMEPadByte_32 = null;
            formatHeightPadByte_32 = null;
            formatNAMEByte_32 = null;
            formatHeightByte_32 = null;
            formatWidthByte_32 = null;
            formatstdByte_32 = null;
           
            offSet32Byte = null;

            afterSeparatorByte = null;
            pLength = null;
            ImageIdByte = null;
            storedfilesizeByte = null;
            imageCountByte = null;
            endbyte = null;
            #endregion


            hf = null;
            #endregion
            return true;
        }

        #region ReadOriginalImageData
        /// <summary>
        /// Loads the whole source into imgByte, sets sourceoffset to its length, then decodes the
        /// bytes as an Image. Returns null, after logging, when the file is missing, empty, fails
        /// to read or fails to decode.
        /// </summary>
        private Image ReadOriginalImageData()
        {
            Image img;
            try
            {
                // In to-device mode the source is read from _iphone with IPhoneFile; otherwise it
                // is read from the local file system.
                if (_isToDevice)
                {
                    if (!_iphone.ItemExists(_sourceImgPath))
                    {
                        LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - SourceImgPath No Exists. failed 2!");
                        return null;
                    }
                    // The existence check uses the stored path, and the filtered path is then
                    // stored back and opened.
                    _sourceImgPath = FilterImagePath(_sourceImgPath);
                    IPhoneFile iphoneFile = new IPhoneFile(_iphone, _sourceImgPath, OpenMode.ReadExisting);
                    // The buffer is sized from the device file length and filled with a single
                    // Read call.
                    imgByte = new byte[iphoneFile.Length];
                    iphoneFile.Read(imgByte, 0, imgByte.Length);
                    iphoneFile.Close();
                }
                else
                {
                    if (!System.IO.File.Exists(_sourceImgPath))
                    {
                        LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - SourceImgPath No Exists. failed 2!");
                        return null;
                    }
                    // FileShare.ReadWrite lets the file be read while another process holds it
                    // open for writing.
                    FileStream fs = new FileStream(_sourceImgPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    BinaryReader br = new BinaryReader(fs);
                    imgByte = br.ReadBytes((int)br.BaseStream.Length);
                    br.Close();
                    fs.Close();
                }

                // A zero-length source is treated as a failure, so sourceoffset is only updated by
                // a nonempty read.
                if (imgByte != null && imgByte.Length != 0)
                {
                    sourceoffset = imgByte.Length;
                }
                else
                {
                    LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Source Image Read Faild!");
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception while opening or reading is logged and turned into a null imgByte,
                // so the method returns null instead of throwing.
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
                imgByte = null;
            }
            if (imgByte == null)
            {
                return null;
            }
            img = null;
            try
            {
                // The stream stays open here; GDI+ needs the stream for as long as the Image built
                // from it is used.
                MemoryStream originalImageStream = new MemoryStream(imgByte);
                img = Image.FromStream(originalImageStream);
            }
            catch (Exception ex)
            {
                img = null;
                LogMessager.WriteInfo("Convet Byte To Image Is Failed. 3141 - UsuallyAirlock, Exception:" + ex.Message);
            }
            return img;
        }
        #endregion

        /// <summary>
        /// Returns a square of side controlWidth when the original is wider than controlWidth.
        /// Otherwise, if it is taller than controlHeight, the side is controlHeight. If it is
        /// neither, the cropped square itself is returned. Returns null if cropping fails.
        /// </summary>
        private Image GetOriginalCutScalingThumb(Image originalImage, int controlWidth, int controlHeight)
        {
            // The result is a square whose side is the shorter side of the original.
            Image cutImage = CutOriginalImage(originalImage);
            if (cutImage == null)
            {
                return null;
            }

            // The branches test the original size, not the cropped one, so scaling can enlarge the
            // crop. A 200×400 photo crops to 200×200, fails the width test, passes the height test
            // and is scaled up to 300×300.
            Image scalingImage = null;
            if (originalImage.Width > controlWidth)
            {
                int width = controlWidth;
                // Height times controlWidth divided by the same height works out to controlWidth,
                // so this branch asks for a controlWidth square: 1024×768 crops to 768×768 and
                // becomes 300×300.
                int heigth = cutImage.Height * controlWidth / cutImage.Height;
                scalingImage = iPadSuchAsScalingImage(cutImage, width, heigth);
            }
            else if (originalImage.Height > controlHeight)
            {
                // In the same way this works out to controlHeight for the width, giving a
                // controlHeight square.
                int width = cutImage.Width * controlHeight / cutImage.Width;
                int heigth = controlHeight;
                scalingImage = iPadSuchAsScalingImage(cutImage, width, heigth);
            }
            else
            {
                // Originals no larger than 300 on both sides keep the cropped square at its own
                // size.
                scalingImage = cutImage;
            }
            return scalingImage;
        }

        /// <summary>
        /// Used when the input is no larger than the target box. It scales with
        /// SuchAsScalingSmallImage to a box six pixels wider, then rescales to an f_heigth square.
        /// Returns null if the first scaling gives null.
        /// </summary>
        private Bitmap CreateSmallImg(Image originalImage, int f_width, int f_heigth, string ImageName)
        {
            Bitmap returnBitMap = null;
            Bitmap bitImage = SuchAsScalingSmallImage(originalImage, f_width + 6, f_heigth);
            if (bitImage != null)
            {
                // Width times f_heigth divided by the same width works out to f_heigth, so the
                // result is square.
                int t_width = bitImage.Width * f_heigth / bitImage.Width;
                int t_heigth = f_heigth;
                returnBitMap = iPadSuchAsScalingImage(bitImage, t_width, t_heigth);
            }
            return returnBitMap;
        }

        #region 裁剪
        /// <summary>
        /// Requests a square from GenerateResizedImage with side equal to the shorter side, in
        /// 16-bit RGB555. The "H" or "W" argument follows which side that was.
        /// </summary>
        private Image CutOriginalImage(Image originalImage)
        {
            Image cutImage = null;
            // A landscape image uses its height as the side; a square or portrait image uses its
            // width.
            if (originalImage.Width > originalImage.Height)
            {
                cutImage = GenerateResizedImage(originalImage, originalImage.Height, originalImage.Height, "", System.Drawing.Imaging.PixelFormat.Format16bppRgb555, "H", false);
            }
            else
            {
                cutImage = GenerateResizedImage(originalImage, originalImage.Width, originalImage.Width, "", System.Drawing.Imaging.PixelFormat.Format16bppRgb555, "W", false);
            }
            return cutImage;
        }
        #endregion

        #region 转换为自定义格式图片
        /// <summary>
        /// Produces the 3141 bytes from the 300-pixel square. Returns null when scaling fails,
        /// which CreateSyncImage treats as a failure of this format.
        /// </summary>
        private byte[] Createithmb_3141_Image(Image originalImage)
        {
            var filename = string.Format(OutPutFolder, "3141_80X80.jpg");
            byte[] ImageByte = null;
            // The box is 79 wide and 78 high; the height test comes first, so a 300×300 input
            // becomes 78×78.
            int width = 80 - 1;
            int height = 78;
            Bitmap bitImage = null;
            if (originalImage.Height > height)
            {
                // Width times 78 divided by the same width is 78, so the branch makes a 78-pixel
                // square.
                int t_width = originalImage.Width * height / originalImage.Width;
                int t_heigth = height;
                bitImage = iPadSuchAsScalingImage(originalImage, t_width, t_heigth);
            }
            else if (originalImage.Width > width)
            {
                int t_width = width;
                // Height times the width limit divided by the same height gives the width limit,
                // so this branch is also square.
                int t_heigth = originalImage.Height * width / originalImage.Height;
                bitImage = iPadSuchAsScalingImage(originalImage, t_width, t_heigth);
            }
            else
            {
                // Reached only when the input fits inside 79×78; CreateSmallImg then makes a
                // 78-pixel square.
                bitImage = CreateSmallImg(originalImage, width, height, "3141_80X80.jpg");
            }
            // With IsOutPut set, the bitmap is also saved under OutPutFolder for inspection.
            if (IsOutPut)
            {
                bitImage.Save(filename);
            }
            if (bitImage != null)
            {
                ImageByte = GetByteData(bitImage);
            }
            return ImageByte;
        }

        /// <summary>
        /// Produces the 4040 bytes with a 159×158 box; a 300-pixel square input becomes 158×158
        /// through the height branch.
        /// </summary>
        private byte[] Createithmb_4040_Image(Image originalImage)
        {
            var filename = string.Format(OutPutFolder, "4040_158X158.jpg");
            int width = 159;
            int height = 158;
            Bitmap bitImage = null;
            if (originalImage.Height > height)
            {
                int t_width = originalImage.Width * height / originalImage.Width;
                int t_heigth = height;
                bitImage = iPadSuchAsScalingImage(originalImage, t_width, t_heigth);
            }
            else if (originalImage.Width > width)
            {
                int t_width = width;
                int t_heigth = originalImage.Height * width / originalImage.Height;
                bitImage = iPadSuchAsScalingImage(originalImage, t_width, t_heigth);
            }
            else
            {
                bitImage = CreateSmallImg(originalImage, width, height, "4040_158X158.jpg");
            }
            if (IsOutPut)
            {
                bitImage.Save(filename);
            }

            return GetByteData(bitImage);
        }

        /// <summary>
        /// Produces the 4031 bytes with a 169×168 box; a 300-pixel square becomes 168×168, and a
        /// 150-pixel square goes through CreateSmallImg to 168×168.
        /// </summary>
        private byte[] Createithmb_4031_Image(Image originalImage)
        {
            var filename = string.Format(OutPutFolder, "4031_168X168.jpg");
            int width = 169;
            int height = 168;
            Bitmap bitImage = null;
            if (originalImage.Height > height)
            {
                int t_width = originalImage.Width * height / originalImage.Width;
                int t_heigth = height;
                bitImage = iPadSuchAsScalingImage(originalImage, t_width, t_heigth);
            }
            else if (originalImage.Width > width)
            {
                int t_width = width;
                int t_heigth = originalImage.Height * width / originalImage.Height;
                bitImage = iPadSuchAsScalingImage(originalImage, t_width, t_heigth);
            }
            else
            {
                bitImage = CreateSmallImg(originalImage, width, height, "4031_168X168.jpg");
            }
            if (IsOutPut)
            {
                bitImage.Save(filename);
            }

            return GetByteData(bitImage);
        }

        /// <summary>
        /// Produces the 4032 bytes with a 120-pixel box; each branch yields a 120-pixel square.
        /// </summary>
        private byte[] Createithmb_4032_Image(Image originalImage)
        {
            var filename = string.Format(OutPutFolder, "4032_120X120.jpg");
            int width = 120;
            int height = 120;
            Bitmap bitImage = null;
            if (originalImage.Height > height)
            {
                int t_width = originalImage.Width * height / originalImage.Width;
                int t_heigth = height;
                bitImage = iPadSuchAsScalingImage(originalImage, t_width, t_heigth);
            }
            else if (originalImage.Width > width)
            {
                int t_width = width;
                int t_heigth = originalImage.Height * width / originalImage.Height;
                bitImage = iPadSuchAsScalingImage(originalImage, t_width, t_heigth);
            }
            else
            {
                bitImage = CreateSmallImg(originalImage, width, height, "4032_120X120.jpg");
            }
            if (IsOutPut)
            {
                bitImage.Save(filename);
            }

            return GetByteData(bitImage);
        }

        /// <summary>
        /// Produces the bytes for the 32 entry as a 32-pixel square. When IsOutPut is set, the
        /// debug copy is saved under the name 4032_32X32.jpg.
        /// </summary>
        private byte[] Createithmb_32_Image(Image originalImage)
        {
            var filename = string.Format(OutPutFolder, "4032_32X32.jpg");
            int width = 32;
            int height = 32;
            Bitmap bitImage = null;
            if (originalImage.Height > height)
            {
                // With a 300-pixel square input this gives 32 for both sides, the same as the
                // other branches.
                int t_width = originalImage.Width * height / originalImage.Width;
                int t_heigth = height;
                bitImage = iPadSuchAsScalingImage(originalImage, t_width, t_heigth);
            }
            else if (originalImage.Width > width)
            {
                int t_width = width;
                int t_heigth = originalImage.Height * width / originalImage.Height;
                bitImage = iPadSuchAsScalingImage(originalImage, t_width, t_heigth);
            }
            else
            {
                bitImage = CreateSmallImg(originalImage, width, height, "4032_32X32.jpg");
            }
            if (IsOutPut)
            {
                bitImage.Save(filename);
            }


            return GetByteData(bitImage);
        }
        #endregion
    }
}
