/*
 * Builds an ithmb-style photo file for an iPad Airlock folder from one source photo. The source
 * comes from the local disk or, in device-to-device mode, from the source device. A constructor
 * comes first, then UpdateSyncPhotoItem or UpdateSyncPhotoPath, which set the image id and source
 * path, and then CreateSyncImage. CreateSyncImage calls ReadOriginalImageData, which fills imgByte
 * and sourceoffset, then crops the image to a square capped at 400 pixels and builds up to five
 * square thumbnail byte blocks. The file it writes holds the untouched source bytes, three zero
 * bytes, the thumbnails back to back, and a 124-byte index trailer ending in "imth".
 */
using System;
using System.Text;
using System.IO;
using IPhoneConnector;
using GarviVo.Transfer.Util.Photo;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using Ionic.Zlib;

namespace GarviVo.Transfer.Util.Photo
{
    /// <summary>
    /// 对于使用特殊方法添加到Airlock中但是没有进入通常相册的照片进行处理。
    /// </summary>
    public class PhotoSpecialAirlock_ipad2 : AbstractPhotoThmb
    {
        //照片Airlock 用空的高度信息来判断 纪录的特殊值的Airlock中，有一部份照片是被与特殊信息一起被压入的，需要特殊处理
        string _sourceImgPath = "";
        /// <summary>
        /// Length in bytes of the source file, set by ReadOriginalImageData; the trailer uses it as
        /// the base for every thumbnail offset.
        /// </summary>
        int sourceoffset = 0;
        /// <summary>
        /// Raw bytes of the source photo, copied unchanged to offset 0 of the output file.
        /// </summary>
        byte[] imgByte;
        /// <summary>
        /// Id written into the trailer; 0 is treated as unset and makes CreateSyncImage refuse to
        /// run.
        /// </summary>
        int _airlockImgId;
        /// <summary>
        /// Set by UpdateSyncPhotoItem together with the source path taken from its PhotoPath.
        /// </summary>
        GarviVo.Parsers.iTunesCDB.Sync.PhotoModel _photoItem;
        GarviVo.Transfer.MediaTrans.AirSync _photoSync;//添加照片的信息
        /// <summary>
        /// Each constructor fills only one of the two sync fields, so the other stays null.
        /// </summary>
        GarviVo.Transfer.MediaTrans.PhotoAirSync _photoAirSync;

        public PhotoSpecialAirlock_ipad2(ZenteVan zentevan, GarviVo.Transfer.MediaTrans.AirSync airSync)
            : base(zentevan)
        {
            // Unlike the three-argument constructor, this one does not set _isToDevice itself.
            IsPadDevices = true;
            _photoSync = airSync;
        }
        public PhotoSpecialAirlock_ipad2(ZenteVan zentevan, GarviVo.Transfer.MediaTrans.PhotoAirSync airSync)
            : base(zentevan)
        {
            IsPadDevices = true;
            _photoAirSync = airSync;
        }

        /// <summary>
        /// 设备间调用
        /// </summary>
        /// <param name="zentevan"></param>
        /// <param name="targetZentevan"></param>
        /// <param name="airSync"></param>
        public PhotoSpecialAirlock_ipad2(ZenteVan zentevan, ZenteVan targetZentevan, GarviVo.Transfer.MediaTrans.AirSync airSync)
            : base(zentevan,targetZentevan)
        {
            IsPadDevices = true;
            _photoSync = airSync;
            // Device-to-device mode: CreateSyncImage then requires both _iphone and _targetIPhone,
            // reads the source from _iphone and writes the result to _targetIPhone.
            _isToDevice = true;
        }

        /// <summary>
        /// 将PC转Pod中使用的同一PhotoItem对象转换给此照片特殊处理类
        /// 并将照片Airlock的ID（image_id）存储在AirlockImgId中
        /// </summary>
        /// <param name="photoItem"></param>
        public override void UpdateSyncPhotoItem(GarviVo.Parsers.iTunesCDB.Sync.PhotoModel photoItem,string AssetID)
        {
            // This must run before CreateSyncImage, which stops when the id returned here is 0.
            _airlockImgId = GetAirLockImageId(AssetID);
            _photoItem = photoItem;
            _sourceImgPath = photoItem.PhotoPath;
        }

        /// <summary>
        /// 设备间传输使用(保存从源设备拷贝出的Image_xxx_xxx照片到PC的_tmp文件夹中的路径)
        /// </summary>
        /// <param name="photoSource"></param>
        public override void UpdateSyncPhotoPath(string photoSource,string AssetID)
        {
            // Besides setting the id and path, this switches to device-to-device mode with the
            // target device taken from _zentevan's iPhoneObject.
            _airlockImgId = GetAirLockImageId(AssetID);
            _sourceImgPath = photoSource;
            _isToDevice = true;
            _targetZenteVan = _zentevan;
            _targetIPhone = _zentevan.iPhoneObject;
        }

        #region 生成数据转换成ithmb格式并替代原始的Image文件后返回。
        /// <summary>
        /// 此类中完成所有的ithmb中关于"imth"格式的转换，并且最后将数据保存入传入参数指定的_ithmb文件中。同时也不需要外部的调用SaveOriginalData
        /// targetPath="Airlock/Media/11111xxx.ithmb"
        /// //airlock路径: /private/var/mobile/Media/Airlock/Media
        /// </summary>
        /// <param name="targetPath">目标文件路径</param>
        /// <returns></returns>
        public override bool CreateSyncImage(string targetPath)
        {
            // Guards run before any reading: in device-to-device mode both devices must exist,
            // otherwise only _iphone; each failure is logged and returns false without touching
            // the target file.
            if (_isToDevice)
            {
                if (_iphone == null)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:PhotoSpecialAirlock_ipad2[WriterImage] - iphone IsNull!"); 
                    return false;
                }
                if(_targetIPhone == null)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:PhotoSpecialAirlock_ipad2[WriterImage] - target iphone IsNull!"); 
                    return false;
                }
            }
            else
            {
                if (_iphone == null)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:PhotoSpecialAirlock_ipad2[WriterImage] - iphone IsNull!");
                    return false;
                }
            }

            // Catches a missing Update call, or an asset ID for which GetAirLockImageId gave 0.
            if (_airlockImgId == 0)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Error:PhotoSpecialAirlock_ipad2[WriterImage] - AirlockImgId IsNull!");
                return false;
            }
            if (string.IsNullOrEmpty(_sourceImgPath))
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Error:PhotoSpecialAirlock_ipad2[WriterImage] - SourceImgPath IsNull!");
                return false;
            }

            int f_width = 0;
            int f_heigth = 0;

            // Also fills imgByte and sourceoffset, which the write steps below rely on.
            Image originalImage = ReadOriginalImageData();
            if (originalImage == null)
                return false;
            try
            {
                double a = originalImage.Width ;
                double b = originalImage.Height;
            }
            catch (System.Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Get Original Image Format Exception:" + ex.Message);
            }
            // Crops to a square and caps it at 400 a side; for example a 3000x2000 original
            // becomes a 2000x2000 crop, then 400x400.
            Image compressImage = GetOriginalCutScalingThumb(originalImage, 400, 400);
            if (compressImage == null)
                return false;
            try
            {
                // If reading the size throws, both stay 0, which sends every Createithmb method
                // below into its CreateSmallImg branch.
                f_width = compressImage.Width;
                f_heigth = compressImage.Height;
            }
            catch (System.Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.WriteInfo("Get Compress Image Format Exception:" + ex.Message);
                f_width = 0;
                f_heigth = 0;
            }

            // Empty arrays rather than null, so a size switched off in thumbDict adds 0 to every
            // Length sum and Write below and still gets an index entry.
            byte[] image_4140 = new byte[0];
            byte[] image_4031 = new byte[0];
            byte[] image_4131 = new byte[0];
            byte[] image_4132 = new byte[0];
            byte[] image_32X32 = new byte[0];
            //Format as 4140 image '158X158.jpg'
            if (thumbDict[4140])
            {
                image_4140 = Createithmb_4140_Image(compressImage, f_width, f_heigth);
                if (image_4140 == null || image_4140.Length == 0)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '4140' failure!");
                    return false;
                }
            }
            //Format as 4031 image '336X336.jpg'
            if (thumbDict[4031])
            {
                image_4031 = Createithmb_4031_Image(compressImage, f_width, f_heigth);
                if (image_4031 == null || image_4031.Length == 0)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '4031' failure!");
                    return false;
                }
            }
            //Format as 4131 image '120X120.jpg'
            if (thumbDict[4131])
            {
                image_4131 = Createithmb_4131_Image(compressImage, f_width, f_heigth);
                if (image_4131 == null || image_4131.Length == 0)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '4131' failure!");
                    return false;
                }
            }
            //Format as 4132 image '240X240.jpg'
            if (thumbDict[4132])
            {
                image_4132 = Createithmb_4132_Image(compressImage, f_width, f_heigth);
                if (image_4132 == null || image_4132.Length == 0)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '4132' failure!");
                    return false;
                }
            }
            //Format as '32X32.jpg'
            if (thumbDict[32])
            {
                image_32X32 = Createithmb_32_Image(compressImage, f_width, f_heigth);
                if (image_32X32 == null || image_32X32.Length == 0)
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '32X32' failure!");
                    return false;
                }
            }
            //No More Used Image And Release
            compressImage.Dispose();
            compressImage = null;
            originalImage.Dispose();
            originalImage = null;
            // The existing file is removed from the same device that will be written.
            if (_isToDevice)
            {
                if (_targetIPhone.ItemExists(targetPath))
                    _targetIPhone.DeleteFile(targetPath);
            }
            else
            {
                if (_iphone.ItemExists(targetPath))
                    _iphone.DeleteFile(targetPath);
            }
            targetPath = FilterImagePath(targetPath);
            IPhoneFile targetimageFile = null;
            if (_isToDevice)
                targetimageFile = new IPhoneFile(_targetIPhone, targetPath, OpenMode._write);
            else
                targetimageFile = new IPhoneFile(_iphone, targetPath, OpenMode._write);
            // A non-zero _openState means the open failed; by then any old file at the path has
            // already been deleted.
            if (targetimageFile._openState != 0L)
                return false;
            // File layout: source bytes at offset 0, then 3 zero bytes, then the 4140, 4031, 4131,
            // 4132 and 32 blocks back to back, then the 124-byte trailer.
            targetimageFile.Write(imgByte, 0, imgByte.Length);
            // Progress adds up to the source length: with a 100000-byte source and blocks of 5000
            // and 15000, it reports 80000, then 5000, then 15000. The 4131, 4132 and 32 blocks are
            // not reported.
            OnWritePhotoProgressEvent(imgByte.Length - image_4140.Length - image_4031.Length);
            // Write 3 nulls
            byte[] nulls3 = new byte[3];
            targetimageFile.Write(nulls3, 0, nulls3.Length);
            // Write the thumbnail data
            targetimageFile.Write(image_4140, 0, image_4140.Length);
            OnWritePhotoProgressEvent(image_4140.Length);
            targetimageFile.Write(image_4031, 0, image_4031.Length);
            OnWritePhotoProgressEvent(image_4031.Length);
            targetimageFile.Write(image_4131, 0, image_4131.Length);
            targetimageFile.Write(image_4132, 0, image_4132.Length);
            targetimageFile.Write(image_32X32, 0, image_32X32.Length);
            // The trailer starts here, at imgByte.Length + 3 + total thumbnail length; apart from
            // the closing text, each field is 4 bytes, from ReverseByte or a zero block.
            byte[] byteDT = ReverseByte(4037, 4);
            targetimageFile.Write(byteDT, 0, byteDT.Length);

            byte[] byteDT_Tmp = new byte[4];
            targetimageFile.Write(byteDT_Tmp, 0, byteDT_Tmp.Length);

            // Write Source image offset
            byte[] sourceTmp = ReverseByte(sourceoffset, 4);
            targetimageFile.Write(sourceTmp, 0, sourceTmp.Length);

            // Write '141x' flag
            byte[] x_141 = ReverseByte(3141, 4);
            targetimageFile.Write(x_141, 0, x_141.Length);// "141x"

            #region 4140 #widthxheight#

            // The +3 skips the zero bytes after the source, so a 100000-byte source puts the 4140
            // block at 100003.
            int _zero_byte_sum_4140 = sourceoffset + 3;

            // Write Z1110's offset
            byte[] _4140_Offset = ReverseByte(_zero_byte_sum_4140, 4);
            targetimageFile.Write(_4140_Offset, 0, _4140_Offset.Length);

            // Write Z1110's length
            byte[] _4140_Len = ReverseByte(image_4140.Length, 4);
            targetimageFile.Write(_4140_Len, 0, _4140_Len.Length);

            // Write Z1110' flag
            byte[] _4140_Zilingxy = ReverseByte(4140, 4);
            targetimageFile.Write(_4140_Zilingxy, 0, _4140_Zilingxy.Length);
            #endregion 4140 #widthxheight#

            #region 4031 170x170#
            // Write Z1110's offset
            int _zero_byte_sum_4031 = _zero_byte_sum_4140 + image_4140.Length;
            byte[] _4031_Offset = ReverseByte(_zero_byte_sum_4031, 4);
            targetimageFile.Write(_4031_Offset, 0, _4031_Offset.Length);

            // Write Z1110's length
            byte[] _4031_Len = ReverseByte(image_4031.Length, 4);
            targetimageFile.Write(_4031_Len, 0, _4031_Len.Length);

            // Write Z170 x's flag
            byte[] _4031_Zilingxy = ReverseByte(4031, 4);
            targetimageFile.Write(_4031_Zilingxy, 0, _4031_Zilingxy.Length);
            #endregion 4031 170x170#

            #region 4131 61X61#
            // Write Z1110' b1110 1110The offset
            int _zero_byte_sum_4131 = _zero_byte_sum_4031 + image_4031.Length;
            byte[] _4131_Offset = ReverseByte(_zero_byte_sum_4131, 4);
            targetimageFile.Write(_4131_Offset, 0, _4131_Offset.Length);

            // Write Z1110' b1110 1110The length
            byte[] _4131_Len = ReverseByte(image_4131.Length, 4);
            targetimageFile.Write(_4131_Len, 0, _4131_Len.Length);

            // Write 'Z110' b1110 1110'flag
            byte[] _4131_Zilingxy = ReverseByte(4131, 4);
            targetimageFile.Write(_4131_Zilingxy, 0, _4131_Zilingxy.Length);
            #endregion 4131 61X61#

            #region 4132 106x106#
            // Write Z1110 1110The offset
            int _zero_byte_sum_4132 = _zero_byte_sum_4131 + image_4131.Length;
            byte[] _4132_Offset = ReverseByte(_zero_byte_sum_4132, 4);
            targetimageFile.Write(_4132_Offset, 0, _4132_Offset.Length);

            // Write Z1110 1110The length
            byte[] _4132_Len = ReverseByte(image_4132.Length, 4);
            targetimageFile.Write(_4132_Len, 0, _4132_Len.Length);

            // Write 'Z1110'flag
            byte[] _4132_Zilingxy = ReverseByte(4132, 4);
            targetimageFile.Write(_4132_Zilingxy, 0, _4132_Zilingxy.Length);
            #endregion 4132 106x106#

            #region 8192 60x60
            // Offset of the 32x32 block; unlike the four entries above, it is followed by 8192, a
            // zero field and the tag 32 rather than by its length.
            int _zero_byte_sum_8204 = _zero_byte_sum_4132 + image_4132.Length;
            byte[] _8204_Sum_Bytes = ReverseByte(_zero_byte_sum_8204, 4);
            targetimageFile.Write(_8204_Sum_Bytes, 0, _8204_Sum_Bytes.Length);

            int _8204_Offset = 8192;
            byte[] _8204_Offset_Bytes = ReverseByte(_8204_Offset, 4);
            targetimageFile.Write(_8204_Offset_Bytes, 0, _8204_Offset_Bytes.Length);

            byte[] _8204_Len_Bytes = new byte[4];
            targetimageFile.Write(_8204_Len_Bytes, 0, _8204_Len_Bytes.Length);

            byte[] _8204_Ident_Bytes = ReverseByte(32, 4);
            targetimageFile.Write(_8204_Ident_Bytes, 0, _8204_Ident_Bytes.Length);

            // The zero field and the values 6 and 12 are constants that do not depend on the
            // image.
            byte[] _8204_Tmp_Bytes = new byte[4];
            targetimageFile.Write(_8204_Tmp_Bytes, 0, _8204_Tmp_Bytes.Length);
            byte[] _8204_39256195_Bytes = ReverseByte(6, 4);
            targetimageFile.Write(_8204_39256195_Bytes, 0, _8204_39256195_Bytes.Length);

            byte[] _8204_56_52_Bytes = ReverseByte(12, 4);
            targetimageFile.Write(_8204_56_52_Bytes, 0, _8204_56_52_Bytes.Length);
            #endregion 8192

            #region Write 12 bit offset == '00 00 00 34'
            // 124 is the trailer size: 16 bytes of leading fields, 4 entries of 12, 28 for the
            // 32x32 part, 4 for this field, 20 for the id block and 8 for the closing 2 and
            // "imth". So _Twelve_offset is the full file length and _Twelve_Value is where the
            // trailer starts. For example, a 100000-byte source with 40000 bytes of thumbnails
            // gives 140003 and 140127.
            int _Twelve_offset = imgByte.Length + 3 + image_4140.Length + image_4031.Length + image_4131.Length + image_4132.Length + image_32X32.Length + 124;
            int _Twelve_Value = _Twelve_offset - 124;
            byte[] _Twelve_Offset_Bytes = ReverseByte(_Twelve_Value, 4);
            targetimageFile.Write(_Twelve_Offset_Bytes, 0, _Twelve_Offset_Bytes.Length);
            #endregion

            #region Write 16 byte4Photo
            // 12 zero bytes come first, then the Airlock id and the total file length.
            int byte4Photo = _airlockImgId;
            byte[] _iLockFlag = new byte[8];
            targetimageFile.Write(_iLockFlag, 0, _iLockFlag.Length);

            byte[] _Photo_Tmp_Bytes = new byte[4];
            targetimageFile.Write(_Photo_Tmp_Bytes, 0, _Photo_Tmp_Bytes.Length);

            byte[] _byte4Photo_Bytes = ReverseByte(byte4Photo, 4);
            targetimageFile.Write(_byte4Photo_Bytes, 0, _byte4Photo_Bytes.Length);
            byte[] _byteCount_Bytes = ReverseByte(_Twelve_offset, 4);
            targetimageFile.Write(_byteCount_Bytes, 0, _byteCount_Bytes.Length);
            #endregion


            // The file ends with the value 2 and the four ASCII characters of "imth", which
            // Encoding.Default writes as one byte each.
            int _zero_byte_sum_Last = 2;
            byte[] byte_phofla = ReverseByte(_zero_byte_sum_Last, 4);
            targetimageFile.Write(byte_phofla, 0, byte_phofla.Length);

            byte[] _Phod_Flag = System.Text.Encoding.Default.GetBytes("imth");
            targetimageFile.Write(_Phod_Flag, 0, _Phod_Flag.Length);


            // Close is only reached when every write step has run; the nulling below just drops
            // local references.
            targetimageFile.Close();
            x_141 = null;
            image_4140 = null;
            image_4031 = null;
            image_4131 = null;
            image_4132 = null;
            image_32X32 = null;
            _zero_byte_sum_Last = 0;
            byte_phofla = null;
            _Phod_Flag = null;
            byteDT = null;
            sourceTmp = null;
            _4140_Offset = null;
            _4140_Len = null;
            _4140_Zilingxy = null;
            _4031_Offset = null;
            _4031_Len = null;
            _4031_Zilingxy = null;
            _4131_Offset = null;
            _4131_Len = null;
            _4131_Zilingxy = null;
            _4132_Offset = null;
            _4132_Len = null;
            _4132_Zilingxy = null;
            _8204_Sum_Bytes = null;
            _8204_Offset_Bytes = null;
            _8204_Len_Bytes = null;
            _8204_Ident_Bytes = null;
            _8204_Tmp_Bytes = null;
            _8204_39256195_Bytes = null;
            _8204_56_52_Bytes = null;
            _Twelve_Offset_Bytes = null;
            _iLockFlag = null;
            _Photo_Tmp_Bytes = null;
            _byte4Photo_Bytes = null;
            _byteCount_Bytes = null;
            targetimageFile = null;
            return true;
        }

        /// <summary>
        /// Loads the whole source into imgByte, sets sourceoffset to its length and returns a
        /// decoded copy; any failure is logged and gives null, which CreateSyncImage treats as
        /// failure.
        /// </summary>
        private Image ReadOriginalImageData()
        {
            try
            {
                // In device-to-device mode the source path is on _iphone; otherwise it is a local
                // file path.
                if (_isToDevice)
                {
                    if (_iphone == null)
                        return null;
                    if (!_iphone.ItemExists(_sourceImgPath))
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - SourceImgPath No Exists. failed 2!");
                        return null;
                    }

                    //source Location - 'Cameradata'
                    _sourceImgPath = FilterImagePath(_sourceImgPath);
                    //File Open.
                    IPhoneFile sourceImageFile = new IPhoneFile(_iphone, _sourceImgPath, OpenMode._read);
                    // The buffer is sized from the device file's Length and filled by a single
                    // Read call.
                    imgByte = new byte[sourceImageFile.Length];
                    sourceImageFile.Read(imgByte, 0, imgByte.Length);
                    sourceImageFile.Close();
                }
                else
                {
                    if (!File.Exists(_sourceImgPath))
                    {
                        ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - SourceImgPath No Exists!");
                        return null;
                    }

                    // FileShare.ReadWrite lets the file open even while another process has it
                    // open for writing.
                    FileStream fileStream = new FileStream(_sourceImgPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    BinaryReader br = new BinaryReader(fileStream);
                    imgByte = br.ReadBytes((int)br.BaseStream.Length);
                    br.Close();
                    fileStream.Close();
                }


                // An empty file is treated the same as a failed read.
                if (imgByte != null && imgByte.Length > 0)
                {
                    sourceoffset = imgByte.Length;
                }
                else
                {
                    ToolsHelper.SysLog.LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Source Image Read Faild!");
                    return null;
                }
            }
            catch (System.Exception ex)
            {
                ToolsHelper.SysLog.LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), ToolsHelper.SysLog.LogMessager.LogMessageType.Error);
                // Clearing imgByte makes the check below return null after any exception during
                // reading.
                imgByte = null;
            }
            if (imgByte == null)
                return null;
            Image originalImage = null;
            //Original Image Data Convet To Image
            try
            {
                using (MemoryStream ms = new MemoryStream(imgByte))
                {
                    using (Image streamImage = System.Drawing.Image.FromStream(ms))
                    {
                        // The Bitmap copy is taken inside the using blocks because an Image from
                        // FromStream needs its stream to stay open; the copy stays valid after the
                        // MemoryStream is disposed.
                        originalImage = new Bitmap(streamImage);
                    }

                }
            }
            catch (System.Exception ex)
            {
                originalImage = null;
                ToolsHelper.SysLog.LogMessager.WriteInfo("Convet Byte To Image Is Failed. 3141 - UsuallyAirlock, Exception:" + ex.Message);
            }
            return originalImage;
        }

        /// <summary>
        /// The size checks look at the original image, not at the square crop, to decide whether to
        /// scale.
        /// </summary>
        private System.Drawing.Image GetOriginalCutScalingThumb(System.Drawing.Image originalImage, int controlWidth, int controlHeight)
        {

            //分辨率 解决3141Airlock文件格式与PhotoDB不一致的问题
            Image compressImage = CutOriginalImage(originalImage);
            if (compressImage == null)
                return null;
            Image re_image = null;

            if (originalImage.Width > controlWidth)
            {
                int f_Width = controlWidth;
                // Height*controlWidth/Height reduces to controlWidth, so the result is a
                // controlWidth square.
                int f_Height = (compressImage.Height) * controlWidth / (compressImage.Height);

                re_image = iPadSuchAsScalingImage(compressImage, f_Width, f_Height);
            }
            else if (originalImage.Height > controlHeight)
            {
                // Width*controlHeight/Width reduces to controlHeight, so this branch also gives a
                // controlHeight square.
                int f_Width = (compressImage.Width) * controlHeight / (compressImage.Width);
                int f_Height = controlHeight;

                re_image = iPadSuchAsScalingImage(compressImage, f_Width, f_Height);
            }
            else
            {
                // An original no larger than the limit on either side is returned cropped, without
                // scaling.
                re_image = compressImage;
            }

            return re_image;
        }

        /// <summary>
        /// Used when the square is no larger than the target side: it first asks
        /// SuchAsScalingSmallImage for (f_width+6) x f_heigth, then iPadSuchAsScalingImage for an
        /// f_heigth square, because the width expression reduces to f_heigth. For a 336 target that
        /// is 342x336 and then 336x336. A null intermediate gives a null result.
        /// </summary>
        private Bitmap CreateSmallImg(Image originalImage, int f_width, int f_heigth, string ImageName)
        {
            Bitmap smallImage = null;
            Bitmap mediumImage = SuchAsScalingSmallImage(originalImage, f_width + 6, f_heigth);
            if (mediumImage != null)
            {
                int ff_Width = (mediumImage.Width) * f_heigth / (mediumImage.Width);
                int ff_Height = f_heigth;
                smallImage = iPadSuchAsScalingImage(mediumImage, ff_Width, ff_Height);
            }
            return smallImage;
        }

        /// <summary>
        /// 1:先从宽头或者高头里面找出短头比较边
        /// 2:然后以短头比较边建立正方形图片
        /// 3:建立正方形图片
        /// </summary>
        /// <param name="originalImage"></param>
        /// <returns></returns>
        private Image CutOriginalImage(Image originalImage)
        {
            // The shorter side is passed as both sizes, so the result is square: a 4000x3000
            // original asks for 3000x3000 with "H", and a portrait uses its width with "W". Both
            // ask for 16bppRgb555 pixels.
            Image returnImage = null;
            if (originalImage.Width > originalImage.Height)
            {
                returnImage = GenerateResizedImage(originalImage, originalImage.Height, originalImage.Height,
                    "", PixelFormat.Format16bppRgb555, "H", false);
            }
            else
            {
                returnImage = GenerateResizedImage(originalImage, originalImage.Width, originalImage.Width,
                    "", PixelFormat.Format16bppRgb555, "W", false);
            }
            return returnImage;
        }

        /// <summary>
        /// 158X158
        /// </summary>
        /// <param name="originalImage"></param>
        /// <param name="compressWidth"></param>
        /// <param name="compressHeight"></param>
        /// <returns></returns>
        private byte[] Createithmb_4140_Image(Image originalImage, int compressWidth, int compressHeight)
        {
            // OutPutFolder is a format string whose {0} takes the file name; a copy is saved there
            // only when IsOutPut is set.
            string savePath = string.Format(OutPutFolder, "4140_158X158.jpg");

            byte[] imageByte = null;
            int controlWidth = 158;
            int controlHeight = 158;
            Bitmap ZentevanImage = null;
            // A 400 square from GetOriginalCutScalingThumb becomes 158x158 here; only a square of
            // 158 or less goes through CreateSmallImg.
            if (compressWidth > controlWidth)
            {
                int f_Width = controlWidth;
                int f_Heigth = compressHeight * controlWidth / compressHeight;
                ZentevanImage = iPadSuchAsScalingImage(originalImage, f_Width, f_Heigth);
            }
            else if (compressHeight > controlHeight)
            {
                int f_Width = (compressWidth) * controlHeight / (compressWidth);
                int f_Heigth = controlHeight;

                ZentevanImage = iPadSuchAsScalingImage(originalImage, f_Width, f_Heigth);
            }
            else
            {
                ZentevanImage = CreateSmallImg(originalImage, controlWidth, controlHeight, "4140_158X158.jpg");
            }

            if (IsOutPut)
                ZentevanImage.Save(savePath);
            // A failed scaling leaves imageByte null, which CreateSyncImage reports as a 4140
            // failure.
            if (ZentevanImage != null)
                imageByte = GetByteData(ZentevanImage);
            return imageByte;
        }

        /// <summary>
        /// 336X336
        /// </summary>
        /// <param name="originalImage"></param>
        /// <param name="compressWidth"></param>
        /// <param name="compressHeight"></param>
        /// <returns></returns>
        private byte[] Createithmb_4031_Image(Image originalImage, int compressWidth, int compressHeight)
        {
            string savePath = string.Format(OutPutFolder, "4031_336X336.jpg");
            // A 400 square is scaled to 336x336; a 300x300 crop, from an original of at most 400
            // on both sides, goes to CreateSmallImg instead.
            int controlWidth = 336;
            int controlHeight = 336;
            Bitmap resultImage = null;
            if (compressWidth > controlWidth)
            {
                int f_Width = controlWidth;
                int f_Heigth = compressHeight * controlWidth / compressHeight;
                resultImage = iPadSuchAsScalingImage(originalImage, f_Width, f_Heigth);
            }
            else if (compressHeight > controlHeight)
            {
                int f_Width = (compressWidth) * controlHeight / (compressWidth);
                int f_Heigth = controlHeight;

                resultImage = iPadSuchAsScalingImage(originalImage, f_Width, f_Heigth);
            }
            else
            {
                resultImage = CreateSmallImg(originalImage, controlWidth, controlHeight, "4031_336X336.jpg");
            }

            if (IsOutPut)
                resultImage.Save(savePath);
            // The bytes go straight back, and CreateSyncImage rejects a null or empty result.
            return GetByteData(resultImage);
        }
        /// <summary>
        /// 120X120
        /// </summary>
        /// <param name="originalImage"></param>
        /// <param name="compressWidth"></param>
        /// <param name="compressHeight"></param>
        /// <returns></returns>
        private byte[] Createithmb_4131_Image(Image originalImage, int compressWidth, int compressHeight)
        {
            string savePath = string.Format(OutPutFolder, "4131_120X120.jpg");
            // Same branch rule with a 120 side: a 400 square scales directly, and a 100x100 crop
            // goes through CreateSmallImg at 126x120.
            int controlWidth = 120;
            int controlHeight = 120;
            Bitmap resultImage = null;
            if (compressWidth > controlWidth)
            {
                int f_Width = controlWidth;
                int f_Heigth = compressHeight * controlWidth / compressHeight;
                resultImage = iPadSuchAsScalingImage(originalImage, f_Width, f_Heigth);
            }
            else if (compressHeight > controlHeight)
            {
                int f_Width = (compressWidth) * controlHeight / (compressWidth);
                int f_Heigth = controlHeight;

                resultImage = iPadSuchAsScalingImage(originalImage, f_Width, f_Heigth);
            }
            else
            {
                resultImage = CreateSmallImg(originalImage, controlWidth, controlHeight, "4131_120X120.jpg");
            }

            if (IsOutPut)
                resultImage.Save(savePath);
            return GetByteData(resultImage);
        }
        /// <summary>
        /// 240X240
        /// </summary>
        /// <param name="originalImage"></param>
        /// <param name="compressWidth"></param>
        /// <param name="compressHeight"></param>
        /// <returns></returns>
        private byte[] Createithmb_4132_Image(Image originalImage, int compressWidth, int compressHeight)
        {
            string savePath = string.Format(OutPutFolder, "4132_240X240.jpg");
            // Same rule with a 240 side; squares above 240 are scaled straight to 240x240.
            int controlWidth = 240;
            int controlHeight = 240;
            Bitmap resultImage = null;
            if (compressWidth > controlWidth)
            {
                int f_Width = controlWidth;
                int f_Heigth = compressHeight * controlWidth / compressHeight;
                resultImage = iPadSuchAsScalingImage(originalImage, f_Width, f_Heigth);
            }
            else if (compressHeight > controlHeight)
            {
                int f_Width = (compressWidth) * controlHeight / (compressWidth);
                int f_Heigth = controlHeight;

                resultImage = iPadSuchAsScalingImage(originalImage, f_Width, f_Heigth);
            }
            else
            {
                resultImage = CreateSmallImg(originalImage, controlWidth, controlHeight, "4132_240X240.jpg");
            }

            if (IsOutPut)
                resultImage.Save(savePath);
            return GetByteData(resultImage);
        }
        /// <summary>
        /// 32X32
        /// </summary>
        /// <param name="originalImage"></param>
        /// <param name="compressWidth"></param>
        /// <param name="compressHeight"></param>
        /// <returns></returns>
        private byte[] Createithmb_32_Image(Image originalImage, int compressWidth, int compressHeight)
        {
            string savePath = string.Format(OutPutFolder, "4032_32X32.jpg");
            // With a 32 side nearly every square is scaled directly; only a crop of 32 or less, or
            // the 0x0 fallback size, goes through CreateSmallImg at 38x32.
            int controlWidth = 32;
            int controlHeight = 32;
            Bitmap resultImage = null;
            if (compressWidth > controlWidth)
            {
                int f_Width = controlWidth;
                int f_Heigth = compressHeight * controlWidth / compressHeight;
                resultImage = iPadSuchAsScalingImage(originalImage, f_Width, f_Heigth);
            }
            else if (compressHeight > controlHeight)
            {
                int f_Width = (compressWidth) * controlHeight / (compressWidth);
                int f_Heigth = controlHeight;

                resultImage = iPadSuchAsScalingImage(originalImage, f_Width, f_Heigth);
            }
            else
            {
                resultImage = CreateSmallImg(originalImage, controlWidth, controlHeight, "4032_32X32.jpg");
            }

            if (IsOutPut)
                resultImage.Save(savePath);
            return GetByteData(resultImage);
        }
        #endregion
    }
}
