/*
 * Writes a photo file to a connected device: the source image's bytes are copied unchanged, then
 * up to two square thumbnail blocks, then a trailer of fixed-width fields that records their
 * lengths, offsets, type numbers and the airlock image id. A constructor fixes the direction,
 * either local disk to device or one device to another. UpdateSyncPhotoItem or UpdateSyncPhotoPath
 * then loads per-photo state, so one of them must run before each CreateSyncImage. CreateSyncImage
 * calls ReadOriginalImageData, which fills imgByte and sourceoffset and returns a decoded working
 * image; that image is cropped, scaled and turned into the thumbnails. The imgByte buffer is
 * shared across these steps and released after a successful write.
 */
using System;
using System.Text;
using GarviVo.Parsers.iTunesCDB.Sync;
using GarviVo.Transfer.MediaTrans;

namespace GarviVo.Transfer.Util.Photo
{
    public class PhotoSpecialAirlock : AbstractPhotoThmb
    {
        private string _sourceImgPath = "";
        private int sourceoffset;
        private byte[] imgByte;
        private int _airlockImgId;
        private AirSync _photoSync;
        private PhotoAirSync _photoAirSync;
        private PhotoModel _photoItem;

        /// <summary>
        /// for Upload
        /// </summary>
        public PhotoSpecialAirlock(ZenteVan zentevan, AirSync airSync) : base(zentevan)
        {
            this._photoSync = airSync;
            // False means the source is read from the local file system and written to _iphone;
            // CreateSyncImage and ReadOriginalImageData both branch on this flag.
            _isToDevice = false;
        }
        public PhotoSpecialAirlock(ZenteVan zentevan, PhotoAirSync airSync) : base(zentevan)
        {
            // Same upload direction as the AirSync overload; only the stored sync object differs.
            this._photoAirSync = airSync;
            _isToDevice = false;
        }
        /// <summary>
        /// for PhoneToPhone
        /// </summary>
        public PhotoSpecialAirlock(ZenteVan zentevan, ZenteVan targetiPod, AirSync airSync) : base(zentevan, targetiPod)
        {
            this._photoSync = airSync;
            // True means the source is read from _iphone and the result is written to
            // _targetIPhone, so CreateSyncImage needs both to be non-null.
            _isToDevice = true;
        }
        public override void UpdateSyncPhotoItem(PhotoModel photoItem, String AssetID)
        {
            // An id of 0 counts as missing: CreateSyncImage refuses to write while _airlockImgId
            // is 0.
            _airlockImgId = GetAirLockImageId(AssetID);
            _photoItem = photoItem;
            _sourceImgPath = photoItem.PhotoPath;
            // Resetting the offset and buffer keeps the previous photo's data out of this one;
            // ReadOriginalImageData refills both.
            sourceoffset = 0;
            imgByte = null;
        }

        public override void UpdateSyncPhotoPath(string photoSource, String AssetID)
        {
            _airlockImgId = GetAirLockImageId(AssetID);
            this._sourceImgPath = photoSource;
            sourceoffset = 0;
            imgByte = null;

            // This overload forces device mode with the same ZenteVan as target, so the source is
            // looked up on _iphone and the result goes to this ZenteVan's own iPhoneObject.
            _isToDevice = true;
            _targetZenteVan = this._zentevan;
            _targetIPhone = this._zentevan.iPhoneObject;
        }
        /// <summary>
        /// Returns true only after every block and the trailer are written and the file is closed;
        /// targetPath names the file on the destination device.
        /// </summary>
        public override bool CreateSyncImage(String targetPath)
        {
            #region
            // Validation only: each failure is logged and returns false before any file is
            // touched.
            if (_isToDevice)
            {
                if (_iphone == null)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - iphone IsNull!");
                    return false;
                }
                if (_targetIPhone == null)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - target iphone IsNull!");
                    return false;
                }
            }
            else
            {
                if (_iphone == null)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - iphone IsNull!");
                    return false;
                }
            }
            if (_airlockImgId == 0)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - AirlockImgId IsNull!");
                return false;
            }
            if (string.IsNullOrEmpty(_sourceImgPath))
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - SourceImgPath IsNull!");
                return false;
            }
            #endregion

            // Besides returning the decoded image, this fills imgByte with the complete source
            // file and sets sourceoffset to its length. The decoded image only feeds the
            // thumbnails, while imgByte is what gets written.
            System.Drawing.Image originalImage = ReadOriginalImageData();
            if (originalImage == null)
            {
                return false;
            }
            // Yields a square image, scaled to 200x200 only when the working image is larger. A
            // 4000x3000 photo arrives as a 180x180 crop of the 240x180 preview decode, so it
            // passes through unscaled.
            System.Drawing.Image cutOriginalImage = this.GetOriginalCutScalingThumb(originalImage, 200, 200);
            if (cutOriginalImage == null)
            {
                return false;
            }
            // Empty rather than null, so a disabled thumbnail type writes zero bytes and records a
            // length of 0 in the trailer.
            byte[] thbtype_4031_byte = new byte[0];
            byte[] thbtype_120_byte = new byte[0];

            // thumbDict decides per type number which thumbnail blocks are built; a disabled type
            // is simply left out of the file.
            if (thumbDict[4031])
            {
                thbtype_4031_byte = this.Createithmb_4031_Image(cutOriginalImage);
                if (thbtype_4031_byte == null || (thbtype_4031_byte.Length == 0))
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '4031' failure!");
                    return false;
                }
            }


            if (thumbDict[120])
            {
                thbtype_120_byte = Createithmb_120_Image(cutOriginalImage);
                if (thbtype_120_byte == null || (thbtype_120_byte.Length == 0))
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '120X120' failure!");
                    return false;
                }
            }

            // The old file is removed on the same device that will be written to; this existence
            // check uses targetPath before FilterImagePath is applied.
            if (_isToDevice)
            {
                if (_targetIPhone.ItemExists(targetPath)) { _targetIPhone.DeleteFile(targetPath); }
            }
            else
            {
                if (_iphone.ItemExists(targetPath)) { _iphone.DeleteFile(targetPath); }
            }
            targetPath = FilterImagePath(targetPath);
            IPhoneConnector.IPhoneFile destImgFile = null;
            if (_isToDevice)
                destImgFile = new IPhoneConnector.IPhoneFile(_targetIPhone, targetPath, IPhoneConnector.OpenMode.WRITE | IPhoneConnector.OpenMode.UNKNOWN);
            else
                destImgFile = new IPhoneConnector.IPhoneFile(_iphone, targetPath, IPhoneConnector.OpenMode.WRITE | IPhoneConnector.OpenMode.UNKNOWN);
            // A non-zero _openState means the open failed, and false is returned with nothing
            // written.
            if (destImgFile._openState != 0)
            {
                return false;
            }
            // From here the file is laid out as the source bytes, the 4031 block, the 120 block
            // and then the trailer; the trailer's offsets count from the start of the file.
            destImgFile.Write(imgByte, 0, imgByte.Length);
            OnWritePhotoProgressEvent(imgByte.Length - thbtype_4031_byte.Length - thbtype_120_byte.Length);
            #region
            //4031Img.jpg Tags
            destImgFile.Write(thbtype_4031_byte, 0, thbtype_4031_byte.Length);
            OnWritePhotoProgressEvent(thbtype_4031_byte.Length);
            //120Img.jpg Tags
            destImgFile.Write(thbtype_120_byte, 0, thbtype_120_byte.Length);
            OnWritePhotoProgressEvent(thbtype_120_byte.Length);

            //Thb Number Tags - Dec:4036
            byte[] thbNumberTags = ReverseByte(4036, 4);
            // If every ReverseByte(x, 4) field is four bytes wide, the trailer written from here
            // totals 88 bytes, the figure added in the jump offset below.
            destImgFile.Write(thbNumberTags, 0, thbNumberTags.Length);
            //Third Tags - 00 00 00 00
            byte[] thirdTags = new byte[4];
            destImgFile.Write(thirdTags, 0, thirdTags.Length);
            //ui(2) source image file len offset
            byte[] imgLenTags = ReverseByte((int)imgByte.Length, 4);
            // The source length is written here and again two fields later.
            destImgFile.Write(imgLenTags, 0, imgLenTags.Length);
            //Img number Flag - Dec:3041
            byte[] imgSignTags = ReverseByte(3041, 4);
            destImgFile.Write(imgSignTags, 0, imgSignTags.Length);
            //Total Image bit Len
            byte[] imgtotalbitlenTag = ReverseByte((int)imgByte.Length, 4);
            destImgFile.Write(imgtotalbitlenTag, 0, imgtotalbitlenTag.Length);
            //ui(2) thumb 1 length
            byte[] thumb4031LenTwoTags = ReverseByte((int)thbtype_4031_byte.Length, 4);
            destImgFile.Write(thumb4031LenTwoTags, 0, thumb4031LenTwoTags.Length);
            //ui(3) thumb 1 width type - Dec:4031
            byte[] imgWidthDecTypeTags = ReverseByte(4031, 4);
            destImgFile.Write(imgWidthDecTypeTags, 0, imgWidthDecTypeTags.Length);
            //4031图偏移值（源图偏移 + 4031图长度）
            int current4031ThumbOffset = sourceoffset + (int)thbtype_4031_byte.Length;
            byte[] current4031ThumbOffsetTags = ReverseByte((int)current4031ThumbOffset, 4);
            destImgFile.Write(current4031ThumbOffsetTags, 0, current4031ThumbOffsetTags.Length);

            #region
            //ui(2) Filter 1 - 80 70 00 00
            int filterOne = 0X00007080;
            byte[] filterOneTags = ReverseByte((int)filterOne, 4);
            destImgFile.Write(filterOneTags, 0, filterOneTags.Length);
            //ui(2) Filter 2 - 00 00 00 00
            int filterTwo = 0;
            byte[] filterTwoTags = ReverseByte((int)filterTwo, 4);
            destImgFile.Write(filterTwoTags, 0, filterTwoTags.Length);
            //ui(8) New Filter 1&2 - 20 00 00 00 00 00 00 00
            int nFilter1 = 0X20;
            byte[] nFilterTags = ReverseByte((int)nFilter1, 4);
            destImgFile.Write(nFilterTags, 0, nFilterTags.Length);
            byte[] nLenTags = new byte[4];
            destImgFile.Write(nLenTags, 0, nLenTags.Length);
            //ui(3) Unknown - 03 00 00 00
            int unknown = 3;
            byte[] unknownTags = ReverseByte((int)unknown, 4);
            destImgFile.Write(unknownTags, 0, unknownTags.Length);
            //ui(4) Image Type Flag - 0x0C00 00 00 - Dec:12
            int imgTypeFlag = 0xC;
            byte[] imgTypeTags = ReverseByte((int)imgTypeFlag, 4);
            destImgFile.Write(imgTypeTags, 0, imgTypeTags.Length);
            #endregion

            #region
            // The +88 and -88 cancel, leaving the combined length of the three payloads, which is
            // where the trailer starts: 50,000 + 6,000 + 9,000 gives 65,000.
            int newLocalOffset = imgByte.Length + thbtype_4031_byte.Length + thbtype_120_byte.Length + 88 - 88;
            byte[] newLocalOffsetTags = ReverseByte((int)newLocalOffset, 4);
            destImgFile.Write(newLocalOffsetTags, 0, newLocalOffsetTags.Length);

            //ui(8) 'Airlock Photo ID' placeholder
            Int64 airlockImgId = _airlockImgId;
            // The eight-byte id slot is filled with zeros; the id itself goes into the four-byte
            // field after the next one, cast back to int, which loses nothing since it came from
            // an int.
            byte[] thumbSecondIdTags = new byte[8];
            destImgFile.Write(thumbSecondIdTags, 0, thumbSecondIdTags.Length);
            //ui(4) ? Unknown - 00 00 00 00
            byte[] unknownThirdTags = new byte[4];
            destImgFile.Write(unknownThirdTags, 0, unknownThirdTags.Length);
            //ui(4) 'Airlock Photo ID'
            byte[] thumbFourthIdTags = ReverseByte((int)airlockImgId, 4);
            destImgFile.Write(thumbFourthIdTags, 0, thumbFourthIdTags.Length);
            //ui(4) New local Offset including the 88 byte header
            byte[] newLocalJumpOffsetTags = ReverseByte((int)newLocalOffset + 88, 4);
            // Adding the 88-byte trailer makes this the total file length: 65,000 becomes 65,088.
            destImgFile.Write(newLocalJumpOffsetTags, 0, newLocalJumpOffsetTags.Length);

            int endFlag = 2;
            byte[] endFlagTags = ReverseByte(endFlag, 4);
            destImgFile.Write(endFlagTags, 0, endFlagTags.Length);

            // These four ASCII letters take one byte each in ANSI code pages and in UTF-8, so they
            // close the trailer with four bytes.
            byte[] imageEndTags = System.Text.Encoding.Default.GetBytes("imth");
            destImgFile.Write(imageEndTags, 0, imageEndTags.Length);
            #endregion
            destImgFile.Close();
            // Drops the reference to the full source buffer once it is written;
            // ReadOriginalImageData fills it again on the next call.
            this.imgByte = null;
            thbtype_4031_byte = null;
            thbtype_120_byte = null;
            thbNumberTags = null;
            thirdTags = null;
            imgLenTags = null;
            imgSignTags = null;
            imgtotalbitlenTag = null;
            thumb4031LenTwoTags = null;
            imgWidthDecTypeTags = null;
            current4031ThumbOffsetTags = null;
            #endregion
            return true;

        }
        /// <summary>
        /// Returns the decoded working image, or null on any failure. As a side effect it sets
        /// imgByte and sourceoffset, which CreateSyncImage reads afterwards.
        /// </summary>
        private System.Drawing.Image ReadOriginalImageData()
        {
            #region
            try
            {
                // Upload mode reads the local file; device mode reads the same path from _iphone.
                if (!_isToDevice)
                {
                    if (!System.IO.File.Exists(_sourceImgPath))
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - SourceImgPath No Exists. failed 1");
                        return null;
                    }
                    System.IO.FileStream srcImgFileStream = new System.IO.FileStream(_sourceImgPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    System.IO.BinaryReader srcImgReader = new System.IO.BinaryReader(srcImgFileStream);
                    // Reads the whole file; the cast to int limits a source to int.MaxValue bytes.
                    imgByte = srcImgReader.ReadBytes((int)srcImgReader.BaseStream.Length);
                    srcImgReader.Close();
                    srcImgFileStream.Close();
                }
                else
                {
                    if (!_iphone.ItemExists(_sourceImgPath))
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - SourceImgPath No Exists. failed 2!");
                        return null;
                    }
                    // The filtered path is stored back into _sourceImgPath, so the field keeps the
                    // filtered form after this call. The existence check above used the unfiltered
                    // path.
                    _sourceImgPath = FilterImagePath(_sourceImgPath);
                    IPhoneConnector.IPhoneFile relImgFile = new IPhoneConnector.IPhoneFile(_iphone, _sourceImgPath, IPhoneConnector.OpenMode.READ_SELF);
                    imgByte = new byte[relImgFile.Length];
                    relImgFile.Read(imgByte, 0, imgByte.Length);
                    relImgFile.Close();
                }

                // An empty read counts as failure. Otherwise sourceoffset becomes the source
                // length, which CreateSyncImage uses for the 4031 offset.
                if (imgByte != null && imgByte.Length != 0)
                    sourceoffset = imgByte.Length;
                else
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Source Image Read Faild!");
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any read error leaves imgByte null, which makes the method return null just
                // below.
                imgByte = null;
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
            }
            if (imgByte == null) return null;
            System.Drawing.Image orgImg = null;
            try
            {
                // The reduced, center-cropped preview is tried first; when it yields null, the
                // full image is decoded with System.Drawing instead.
                System.IO.MemoryStream ms = this.GetThumbnailDataFromStream(imgByte);
                if (ms != null)
                {
                    using (System.Drawing.Image decodedImg = System.Drawing.Image.FromStream(ms))
                    {
                        // A System.Drawing image needs its stream kept open for as long as the
                        // image lives. Copying into a new Bitmap detaches the result, so the
                        // stream can be closed here.
                        orgImg = new System.Drawing.Bitmap(decodedImg);
                    }
                    ms.Close();
                    ms.Dispose();
                }
                else
                {
                    using (System.IO.MemoryStream imgMs = new System.IO.MemoryStream(imgByte))
                    {
                        using (System.Drawing.Image decodedImg = System.Drawing.Image.FromStream(imgMs))
                        {
                            orgImg = new System.Drawing.Bitmap(decodedImg);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A decode failure returns null, and CreateSyncImage then returns false.
                orgImg = null;
                ToolsHelper.SysLog.LogMessager.WriteInfo("Convet Byte To Image Is Failed. 3141 - UsuallyAirlock, Exception:" + ex.Message);
            }
            return orgImg;
            #endregion
        }
        /// <summary>
        /// 对原图以默认大小压缩、切割方法
        /// </summary>
        private System.Drawing.Image GetOriginalCutScalingThumb(System.Drawing.Image originalImage, int controlWidth, int controlHeight)
        {
            System.Drawing.Image cutImage = this.CutOriginalImage(originalImage);
            if (cutImage == null)
            {
                return null;
            }
            System.Drawing.Image compressThumb = null;
            // The size test uses the uncropped original; when it fails the square crop is
            // returned unscaled.
            if ((originalImage.Width > controlWidth) || (originalImage.Height > controlHeight))
            {
                // Scales to controlWidth by controlHeight, which is 200x200 from CreateSyncImage.
                // A 3000x4000 portrait arrives as a 240x240 crop, so this branch runs because 240
                // > 200.
                compressThumb = this.iPadSuchAsScalingImage(cutImage, controlWidth, controlHeight);
            }
            else
            {
                compressThumb = cutImage;
            }
            return compressThumb;
        }
        private System.Drawing.Image CutOriginalImage(System.Drawing.Image originalImage)
        {
            string destPath = string.Format(OutPutFolder, "4032_120X120.jpg");
            System.Drawing.Image cutImage = null;
            // Requests a square whose side is the shorter dimension, passing "H" for landscape and
            // "W" otherwise, squares included. A 300x200 image asks for 200x200.
            if (originalImage.Width > originalImage.Height)
            {
                cutImage = this.GenerateResizedImage(originalImage, originalImage.Height, originalImage.Height,
                                                     destPath, System.Drawing.Imaging.PixelFormat.Format16bppRgb555,
                                                     "H", false);
            }
            else
            {
                cutImage = this.GenerateResizedImage(originalImage, originalImage.Width, originalImage.Width,
                                                     destPath, System.Drawing.Imaging.PixelFormat.Format16bppRgb555, "W",
                                                     false);
            }
            return cutImage;
        }
        /// <summary>
        /// iPad Thumb: Dec:4031, Width:79, Height: 79
        /// </summary>
        private byte[] Createithmb_4031_Image(System.Drawing.Image compressImage)
        {
            string destPath = string.Format(OutPutFolder, "4031_168X168.jpg");
            byte[] blockByteArray = null;
            int resizedWidth = 79;
            int resizedHeight = 79;
            // A null result from the resize makes this return null, which CreateSyncImage treats
            // as a failure just like an empty array.
            System.Drawing.Bitmap thumbBmp = SuchAsScalingImage(compressImage, resizedWidth, resizedHeight, false);
            if (thumbBmp != null)
            {
                // IsOutPut only controls a copy saved under OutPutFolder; the returned bytes come
                // from GetByteData either way.
                if (IsOutPut) thumbBmp.Save(destPath);
                blockByteArray = GetByteData(thumbBmp);
            }
            else
            {
                return null;
            }
            return blockByteArray;
        }
        /// <summary>
        /// Photo Thumb Type:120 Width:120 - Height:120
        /// </summary>
        private byte[] Createithmb_120_Image(System.Drawing.Image compressImage)
        {
            string destPath = string.Format(OutPutFolder, "4032_120X120.jpg");
            byte[] blockByteArray = null;
            int resizedWidth = 120;
            int resizedHeight = 120;
            // Same flow as the 4031 block, but at 120x120; null here also aborts CreateSyncImage.
            System.Drawing.Bitmap thumbBmp = SuchAsScalingImage(compressImage, resizedWidth, resizedHeight, false);
            if (thumbBmp != null)
            {
                if (IsOutPut) thumbBmp.Save(destPath);
                blockByteArray = GetByteData(thumbBmp);
            }
            else
            {
                return null;
            }
            return blockByteArray;
        }
        /// <summary>
        /// Returns a JPEG stream holding the centered square of a reduced decode, or null when
        /// decoding or conversion fails.
        /// </summary>
        private System.IO.MemoryStream GetThumbnailDataFromStream(byte[] buffer)
        {
            System.IO.MemoryStream convertStream = null;
            System.Windows.Media.Imaging.BitmapImage sourceBitmap = new System.Windows.Media.Imaging.BitmapImage();
            try
            {
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream(buffer))
                {
                    sourceBitmap.BeginInit();
                    sourceBitmap.StreamSource = stream;
                    // Only the width is fixed, so the decoder keeps the aspect ratio: a 4000x3000
                    // source decodes to 240x180.
                    sourceBitmap.DecodePixelWidth = 240;
                    sourceBitmap.EndInit();
                    sourceBitmap.Freeze();
                    // The pixel copy is taken while the source stream is still open inside the
                    // using block.
                    convertStream = this.ConvertThumbnailImage(sourceBitmap);
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                // Decode errors, such as an unsupported format, are logged and yield null, so
                // ReadOriginalImageData falls back to a full System.Drawing decode.
                ToolsHelper.SysLog.LogMessager.WriteInfo("Convert ThumbnailImage Exception:" + ex.Message);
            }
            return convertStream;
        }
        private System.IO.MemoryStream ConvertThumbnailImage(System.Windows.Media.Imaging.BitmapImage sourceBitmap)
        {
            System.IO.MemoryStream convertStream = null;
            System.Windows.Int32Rect areaOfSource = new System.Windows.Int32Rect();
            // Takes the centered square whose side is the shorter dimension. For 240x180 the shift
            // is (240-180)/2 = 30, giving X=30, Y=0 and a 180x180 area. The subtraction and
            // division are done on integers, so an odd difference drops the half pixel.
            if (sourceBitmap.PixelWidth > sourceBitmap.PixelHeight)
            {
                double width = (sourceBitmap.PixelWidth - sourceBitmap.PixelHeight) / 2;
                areaOfSource.X = Convert.ToInt32(width);
                areaOfSource.Y = 0;
                areaOfSource.Width = Convert.ToInt32(sourceBitmap.PixelHeight);
                areaOfSource.Height = Convert.ToInt32(sourceBitmap.PixelHeight);
            }
            else
            {
                double height = (sourceBitmap.PixelHeight - sourceBitmap.PixelWidth) / 2;
                areaOfSource.X = 0;
                areaOfSource.Y = Convert.ToInt32(height);
                areaOfSource.Width = Convert.ToInt32(sourceBitmap.PixelWidth);
                areaOfSource.Height = Convert.ToInt32(sourceBitmap.PixelWidth);
            }
            // height2 is the row stride in bytes: bits per pixel times the crop width, divided by
            // 8. At 32 bits and width 180 it is 720, and the buffer holds 180 such rows, or
            // 129,600 bytes.
            int height2 = sourceBitmap.Format.BitsPerPixel * areaOfSource.Width / 8;
            byte[] imageBuffer = new byte[areaOfSource.Height * height2];
            try
            {
                sourceBitmap.CopyPixels(areaOfSource, imageBuffer, height2, 0);

                // A zero stride returns null, so the caller falls back to a full decode.
                if ((imageBuffer == null) || (height2 == 0))
                {
                    return null;
                }
                // The copied pixels are rebuilt at 96 DPI and encoded as JPEG into a new
                // MemoryStream, which ReadOriginalImageData decodes and then disposes.
                System.Windows.Media.Imaging.BitmapSource newBitmap = System.Windows.Media.Imaging.BitmapSource.Create
                (areaOfSource.Width, areaOfSource.Height, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, imageBuffer, height2);
                System.Windows.Media.Imaging.JpegBitmapEncoder encoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
                encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(newBitmap));
                convertStream = new System.IO.MemoryStream();
                encoder.Save(convertStream);
                newBitmap = null;
                sourceBitmap = null;
            }
            catch (Exception ex)
            {
                // Errors are logged; when one occurs before the stream is created, the result is
                // null.
                ToolsHelper.SysLog.LogMessager.WriteInfo("get photo data error:" + ex.ToString());
            }
            return convertStream;
        }
    }
}
