/*
 * Builds a thumbnail-bearing photo file on a device for one photo. The source image is first
 * copied to the target path, either from a local file or from another device, and the copy is then
 * read back and decoded. From that decode it makes a 200x200 square crop and the fixed-size
 * thumbnails keyed 3141, 4040, 4031, 4032 and 32 that thumbDict enables when isFullCreate is set.
 * It appends them to the end of the copied file, then adds a binary trailer of tags, block
 * lengths, running offsets, the airlock image id and the marker imth. UpdateSyncPhotoItem or
 * UpdateSyncPhotoPath must set the photo fields before each CreateSyncImage.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using IPhoneConnector;
using GarviVo.Transfer.MediaTrans;
using GarviVo.Parsers.iTunesCDB.Sync;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ToolsHelper.SysLog;
using iOS9iCloud;

namespace GarviVo.Transfer.Util.Photo
{
    /// <summary>
    /// Analysis of photo activity, manual photo synchronization, converted to ithmb format for iphone
    /// </summary>
    public class PhotoUsuallyAirlock:AbstractPhotoThmb
    {
        /// <summary>
        /// Size in bytes of the copied image on the device before anything is appended. Every block
        /// offset and the data length in the trailer are counted from it.
        /// </summary>
        private int sourceoffset = 0;
        /// <summary>
        /// Raw bytes of the copied image read back from the device. ReadOriginalImageData fills it
        /// only while it is null.
        /// </summary>
        private byte[] imgByte = null;
        /// <summary>
        /// Id from GetAirLockImageId, written into the trailer. A value of zero makes
        /// CreateSyncImage stop before touching the device.
        /// </summary>
        private int _airlockImgId = 0;
        private PhotoModel _photoItem = null;
        /// <summary>
        /// airimgsync activity model for custom import
        /// </summary>
        private AirSync _photoSync = null;
        /// <summary>
        /// Set only by the PhotoAirSync constructor. FileCopyProgress forwards progress to
        /// _photoSync alone, so no copy progress reaches this object.
        /// </summary>
        private PhotoAirSync _photoAirSync = null;
        /// <summary>
        /// In single-device mode this is a local path, checked with File.Exists. In
        /// device-to-device mode it is a path on the source device, checked with
        /// _iphone.ItemExists.
        /// </summary>
        private string _sourceImgPath = "";

        /// <summary>
        /// Copy progress from ReadSourceImageByte is forwarded to airSync. This constructor leaves
        /// _isToDevice as the base class sets it.
        /// </summary>
        public PhotoUsuallyAirlock(ZenteVan zentevan, AirSync airSync)
            : base(zentevan)
        {
            _photoSync = airSync;
        }
        /// <summary>
        ///  initialize iphone 5&6 phone photo, manual processing
        /// </summary>
        public PhotoUsuallyAirlock(ZenteVan zentevan, PhotoAirSync airSync)
            : base(zentevan)
        {
            // With _photoSync left null, FileCopyProgress drops every progress report from copies
            // made by this instance.
            _photoAirSync = airSync;
        }
        /// <summary>
        /// initialize to iphone photo sync, manual processing
        /// </summary>
        public PhotoUsuallyAirlock(ZenteVan zentevan, ZenteVan targetZentevan, AirSync airSync)
            : base(zentevan, targetZentevan)
        {
            // Setting _isToDevice makes CreateSyncImage require both _iphone and _targetIPhone,
            // and makes ReadSourceImageByte copy from the source device's drive to the target's
            // drive.
            _photoSync = airSync;
            _isToDevice = true;
        }

        /// <summary>
        /// Leaves the mode chosen by the constructor unchanged. Only the id and the source path are
        /// read later by CreateSyncImage.
        /// </summary>
        public override void UpdateSyncPhotoItem(PhotoModel photoItem, string AssetID)
        {
            _airlockImgId = GetAirLockImageId(AssetID);
            _photoItem = photoItem;
            _sourceImgPath = photoItem.PhotoPath;
        }

        /// <summary>
        /// Switches to device mode, with the target taken from _zentevan itself.
        /// ReadSourceImageByte then copies from _sourceImgPath to the target path on the same
        /// ZenteVan.
        /// </summary>
        public override void UpdateSyncPhotoPath(string photoSource, string AssetID)
        {
            _airlockImgId = GetAirLockImageId(AssetID);
            _sourceImgPath = photoSource;
            _isToDevice = true;
            _targetZenteVan = _zentevan;
            _targetIPhone = _zentevan.iPhoneObject;
        }
        /// <summary>
        /// generates the specified thumbnail for a single photo
        /// </summary>
        /// <param name="targetPath"> thumbnail files target storage path </param>
        /// <returns></returns>
        public override bool CreateSyncImage(string targetPath)
        {
            // Every precondition failure below is logged and returns false before any file on the
            // device is deleted or written.
            if (_isToDevice)//ios to ios
            {
                if (_iphone == null)
                {
                    LogMessager.WriteInfo("Error:PhotoUsuallyAirlock[WriterImage] - iphone IsNull!");
                    return false;
                }
                if (_targetIPhone == null)
                {
                    LogMessager.WriteInfo("Error:PhotoUsuallyAirlock[WriterImage] - target iphone IsNull!");
                    return false;
                }
            }
            else
            {
                if (_iphone == null)
                {
                    LogMessager.WriteInfo("Error:PhotoUsuallyAirlock[WriterImage] - iphone IsNull!");
                    return false;
                }
            }

            // GetAirLockImageId returning 0 is treated as having no id for this asset.
            if(_airlockImgId == 0)
            {
                LogMessager.WriteInfo("Error:PhotoUsuallyAirlock[WriterImage] - AirlockImgId IsNull!");
                return false;
            }

            if (string.IsNullOrEmpty(_sourceImgPath))
            {
                LogMessager.WriteInfo("Error:PhotoUsuallyAirlock[WriterImage] - SourceImgPath IsNull!");
                return false;
            }

            // The filtered path is the one used for the delete, the copy, the read-back and the
            // append below.
            targetPath = FilterImagePath(targetPath);

            //first remove the same thumbnail
            if (_isToDevice)
            {
                // ReadSourceImageByte fails quietly. Without this delete, a leftover file from an
                // earlier run could be the one read and appended to.
                if (_targetIPhone.ItemExists(targetPath))
                    _targetIPhone.DeleteFile(targetPath);
            }
            else
            {
                if (_iphone.ItemExists(targetPath))
                    _iphone.DeleteFile(targetPath);
            }

            //from the device to read the original image for binary data
            imgByte = null;
            // Copies the source image to targetPath and reports nothing back. A failed copy only
            // shows up later, when ReadOriginalImageData cannot open or decode the file.
            ReadSourceImageByte(targetPath);

            // The buffers start as empty arrays, not null. A size that thumbDict disables, or
            // every size when isFullCreate is false, still gets written as zero bytes with a zero
            // length entry.
            byte[] compress_buf_4032 = new byte[0];
            byte[] compress_buf_32 = new byte[0];
            byte[] compress_buf_4031 = new byte[0];
            byte[] compress_buf_4040 = new byte[0];
            byte[] compress_buf_3141 = new byte[0];

            if (isFullCreate) //create thumbnail
            {
                // Decodes the copy just placed at targetPath, not the original source file.
                Image originalImg = ReadOriginalImageData(targetPath); //image binary data to read image
                if (originalImg == null)
                {
                    return false;
                }
                
                // The 3141, 4031, 4032 and 32 thumbnails are made from this crop of at most
                // 200x200. The 4040 thumbnail is made from the full decoded image.
                Image clipImg = GetOriginalCutScalingThumb(originalImg, 200, 200);
                if (clipImg == null)
                {
                    return false;
                }

                // Any enabled size that yields no bytes aborts the call. The copied image then
                // stays on the device with nothing appended.
                if (thumbDict[3141])
                {
                    compress_buf_3141 = Createithmb_3141_Image(clipImg);
                    if (compress_buf_3141 == null || compress_buf_3141.Length == 0)
                    {
                        LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '3141' failure!");
                        return false;
                    }
                }
                if (thumbDict[4040])
                {
                    compress_buf_4040 = Createithmb_4040_Image(originalImg);
                    if (compress_buf_4040 == null || compress_buf_4040.Length == 0)
                    {
                        LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '4040' failure!");
                        return false;
                    }
                }
                if (thumbDict[4031])
                {
                    compress_buf_4031 = Createithmb_4031_Image(clipImg);
                    if (compress_buf_4031 == null || compress_buf_4031.Length == 0)
                    {
                        LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '4031' failure!");
                        return false;
                    }
                }
                if (thumbDict[4032])
                {
                    compress_buf_4032 = Createithmb_4032_Image(clipImg);
                    if (compress_buf_4032 == null || compress_buf_4032.Length == 0)
                    {
                        LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '4032' failure!");
                        return false;
                    }
                }
                if (thumbDict[32])
                {
                    compress_buf_32 = Createithmb_32_Image(clipImg);
                    if (compress_buf_32 == null || compress_buf_32.Length == 0)
                    {
                        LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - Formatted image '32X32' failure!");
                        return false;
                    }
                }
                // Both images are released only after every enabled buffer has been built from
                // them.
                clipImg.Dispose();
                clipImg = null;
                originalImg.Dispose();
                originalImg = null;
            }

            IPhoneFile file = null;
            if (_isToDevice)
            { 
                file = new IPhoneFile(_targetIPhone, targetPath, OpenMode.ReadWrite);
            }
            else
            {
                file = new IPhoneFile(_iphone, targetPath, OpenMode.ReadWrite);
            }
            // A nonzero _openState means the open failed. The copied image stays without
            // thumbnails or trailer.
            if (file._openState != 0)
                return false;
            //start the compression of the image data at the children's table to determine the information and image of compression block write on the end
            sourceoffset = (int)file.Length;
            file.Position = file.Length;
            // This write order fixes where each block sits, and the running offsets in the trailer
            // assume it. Only the 3141 and 4040 writes raise progress events.
            if (compress_buf_3141 != null)
            {
                file.Write(compress_buf_3141, 0, compress_buf_3141.Length);
                OnWritePhotoProgressEvent(compress_buf_3141.Length);
            }

            if (compress_buf_4040 != null)
            {
                file.Write(compress_buf_4040, 0, compress_buf_4040.Length);
                OnWritePhotoProgressEvent(compress_buf_4040.Length);
            }

            if (compress_buf_4031 != null)
                file.Write(compress_buf_4031, 0, compress_buf_4031.Length);
            if (compress_buf_4032 != null)
                file.Write(compress_buf_4032, 0, compress_buf_4032.Length);
            if (compress_buf_32 != null)
                file.Write(compress_buf_32, 0, compress_buf_32.Length);
            
            //start writing compressed picture information
            byte[] b4035 = ReverseByte(4035, 4); //tag encryption child photo data table
            // The trailer starts here, straight after the last thumbnail block. The 4-byte length
            // field after the tag is written as zeros.
            file.Write(b4035, 0, b4035.Length);

            byte[] length = new byte[4]; //the total length of the image data total 
            file.Write(length, 0, length.Length);

            // The same offset bytes are written twice: once after the zero length and again after
            // the 3041 tag.
            byte[] off = ReverseByte(sourceoffset, 4); //(head information + body data) children appear in the surface position
            file.Write(off, 0, off.Length);

            byte[] b3041 = ReverseByte(3041, 4); //tag encryption child photo data table,continuous 2
            file.Write(b3041, 0, b3041.Length);
            file.Write(off, 0, off.Length);

            int pos = 0;
            // Each block entry is its length, its tag, then the file position just past the block.
            // Example: sourceoffset 1000 and a 500-byte 3141 block give pos 1500.
            if (compress_buf_3141 != null)
            {
                byte[] _3141_length = ReverseByte(compress_buf_3141.Length, 4); //3141 image size
                file.Write(_3141_length, 0, _3141_length.Length);

                byte[] _3141 = ReverseByte(3141, 4); //3141 images
                file.Write(_3141, 0, _3141.Length);

                pos = sourceoffset + compress_buf_3141.Length;
                byte[] _3141_off = ReverseByte(pos, 4);
                file.Write(_3141_off, 0, _3141_off.Length);

            }

            // Chained from pos. Continuing the example, an 800-byte 4040 block gives 1500 + 800 =
            // 2300.
            int _4040_pos = 0;
            if (compress_buf_4040 != null)
            {
                byte[] _4040_length = ReverseByte(compress_buf_4040.Length, 4); //4040 image size
                file.Write(_4040_length, 0, _4040_length.Length);

                byte[] _4040 = ReverseByte(4040, 4); //4040 picture
                file.Write(_4040, 0, _4040.Length);

                _4040_pos = pos + compress_buf_4040.Length;
                byte[] _4040_off = ReverseByte(_4040_pos, 4); //4040 images relative surface offset of initiation data table
                file.Write(_4040_off, 0, _4040_off.Length);

            }

            // Chained from _4040_pos. A 600-byte 4031 block gives 2300 + 600 = 2900.
            int _4031_pos = 0;
            if (compress_buf_4031 != null)
            {
                byte[] _4031_length = ReverseByte(compress_buf_4031.Length, 4); //4031 image size
                file.Write(_4031_length, 0, _4031_length.Length);

                byte[] _4031 = ReverseByte(4031, 4); //4031 images
                file.Write(_4031, 0, _4031.Length);

                _4031_pos = _4040_pos + compress_buf_4031.Length;
                byte[] _4031_off = ReverseByte(_4031_pos, 4);
                file.Write(_4031_off, 0, _4031_off.Length);

            }

            // Chained from _4031_pos. A 400-byte 4032 block gives 2900 + 400 = 3300. The 32 block
            // gets no entry here and counts only in the totals below.
            int _4032_pos = 0;
            if (compress_buf_4032 != null)
            {
                byte[] _4032_length = ReverseByte(compress_buf_4032.Length, 4); //4032 image size
                file.Write(_4032_length, 0, _4032_length.Length);

                byte[] _4032 = ReverseByte(4032, 4); //4032 image
                file.Write(_4032, 0, _4032.Length);

                _4032_pos = _4031_pos + compress_buf_4032.Length;
                byte[] _4032_off = ReverseByte(_4032_pos, 4);
                file.Write(_4032_off, 0, _4032_off.Length);
            }

            //write the header information
            byte[] compress_type = ReverseByte(2048, 4); //Compression type (2048 or equal to 2)
            // The fixed header fields that follow are written exactly as these constants and zero
            // arrays give them.
            file.Write(compress_type, 0, compress_type.Length);

            byte[] compress_length = new byte[4]; //header length
            file.Write(compress_length, 0, compress_length.Length);

            byte[] compress_raw_width = ReverseByte(32, 4); //unique token puzzle
            file.Write(compress_raw_width, 0, compress_raw_width.Length);

            byte[] compress_height = new byte[4]; //unique token puzzle
            file.Write(compress_height, 0, compress_height.Length);

            byte[] compress_width = ReverseByte(6, 4); //usually 6
            file.Write(compress_width, 0, compress_width.Length);

            byte[] compress_block = ReverseByte(12, 4); //usually 12
            file.Write(compress_block, 0, compress_block.Length);

            //body data length
            int _3141_length_total = compress_buf_3141 == null ? 0 : compress_buf_3141.Length;
            int _4040_length_total = compress_buf_4040 == null ? 0 : compress_buf_4040.Length;
            int _4031_length_total = compress_buf_4031 == null ? 0 : compress_buf_4031.Length;
            int _4032_length_total = compress_buf_4032 == null ? 0 : compress_buf_4032.Length;
            int _32_length_total = compress_buf_32 == null ? 0 : compress_buf_32.Length;

            // Example: 1000 + 500 + 800 + 600 + 400 + 100 + 124 = 3524. The total covers the
            // copied image as well as every thumbnail block.
            int chunkLength = sourceoffset + _3141_length_total + _4040_length_total + _4031_length_total + _4032_length_total +_32_length_total + 124;
            // Removing the 124 again leaves 3400: the copied image plus all five blocks.
            int dataLength = chunkLength - 124; //body data length
            byte[] dataLen = ReverseByte(dataLength, 4);
            file.Write(dataLen, 0, dataLen.Length);

            int imgid = _airlockImgId;
            // Twelve zero bytes in all, written in two runs, come before the image id.
            byte[] seekBytes = new byte[8]; //mhfd - header information - seek 8 bytes
            file.Write(seekBytes, 0, seekBytes.Length);

            byte[] seekBytes2 = new byte[4]; //seek 4 bytes
            file.Write(seekBytes2, 0, seekBytes2.Length);

            // The id comes from GetAirLockImageId through UpdateSyncPhotoItem or
            // UpdateSyncPhotoPath.
            byte[] img_id = ReverseByte(imgid, 4);
            file.Write(img_id, 0, img_id.Length);

            //Chunk header size + child chunk size of photo data with offset
            byte[] chunk_length = ReverseByte(chunkLength, 4);
            // The data length plus 124, e.g. 3524 in the example above.
            file.Write(chunk_length, 0, chunk_length.Length);

            // Always 2 in this code, whichever sizes were enabled.
            int index = 2;
            byte[] index_3141 = ReverseByte(index, 4);
            file.Write(index_3141, 0, index_3141.Length);

            //mhif
            byte[] chunk_mif = Encoding.Default.GetBytes("imth");
            // Closes the trailer with the text imth, encoded with Encoding.Default.
            file.Write(chunk_mif, 0, chunk_mif.Length);

            // Nothing is written after this. The locals cleared below only drop references.
            file.Close();

            //destruct byte array
            compress_buf_3141 = null;
            compress_buf_4040 = null;
            compress_buf_4031 = null;
            compress_buf_4032 = null;
            compress_buf_32 = null;
            b4035 = null;
            file = null;
            length = null;
            off = null;
            b3041 = null;
            compress_type = null;
            compress_length = null;
            compress_raw_width = null;
            compress_height = null;
            compress_width = null;
            compress_block = null;
            dataLen = null;
            seekBytes = null;
            seekBytes2 = null;
            img_id = null;
            chunk_length = null;
            index_3141 = null;
            chunk_mif = null;

           // True means the file opened and the whole trailer was written. The return values of
           // the individual writes are not checked.
           return true;
        }

        /// <summary>
        /// Returns a Bitmap of the copied image. It prefers the 300-pixel-wide centre-square JPEG
        /// from GetThumbnailDataFromStream and falls back to decoding the full bytes when that
        /// yields no stream. A read or decode failure returns null, which CreateSyncImage treats as
        /// failure.
        /// </summary>
        private Image ReadOriginalImageData(string targetPath)
        {
            // imgByte is cached on the instance and cleared at the start of each CreateSyncImage,
            // so the bytes read here belong to the current photo.
            if (imgByte == null)
            {
                try
                {
                    // Reads from the target device in device mode and from _iphone otherwise. The
                    // whole file is read in one call, sized from Length cast to int.
                    IPhoneFile file = new IPhoneFile(_isToDevice ? _targetIPhone : _iphone, targetPath, OpenMode.ReadWrite);
                    imgByte = new byte[(int)file.Length];
                    file.Read(imgByte, 0, (int)file.Length);
                    file.Close();
                }
                catch (Exception ex)
                {
                    imgByte = null;
                    LogMessager.WriteInfo("Read device image error! Exception:" + ex.Message);
                }
            }
            // Reached when the open or read threw. The cache stays null, so a later call tries the
            // read again.
            if (imgByte == null)
            {
                return null;
            }

            Image m_Image = null;
            try
            {
                // Returns null when WPF decoding or cropping throws, which selects the full-size
                // fallback below.
                MemoryStream stream = GetThumbnailDataFromStream(imgByte);
                if (stream != null)
                {
                    // Image.FromStream needs its stream open for the image's lifetime. Copying
                    // into a new Bitmap lets the stream be closed right after.
                    using (Image decoded = Image.FromStream(stream))
                        m_Image = new Bitmap(decoded);
                    stream.Close();
                    stream.Dispose();
                }
                else
                {
                    // Same copy-then-dispose pattern, applied to the full-resolution bytes.
                    using (MemoryStream oMemoryStream = new MemoryStream(imgByte))
                    {
                        using (Image decoded = Image.FromStream(oMemoryStream))
                            m_Image = new Bitmap(decoded);
                    }
                }
            }
            catch (Exception ex)
            {
                // Decode failures end here, so the caller sees null rather than an exception.
                m_Image = null;
                LogMessager.WriteInfo("Convet Byte To Image Is Failed. 3141 - UsuallyAirlock, Exception:" + ex.Message);
            }
            return m_Image;
        }

        /// <summary>
        /// read image from device file
        /// </summary>
        /// <param name="targetPath">target path</param>
        private void ReadSourceImageByte(string targetPath)
        {
            // Despite its name, this method copies the source image to targetPath and does not
            // fill imgByte. Every failure is logged or silent, and nothing is returned.
            try
            {
                if (_isToDevice) //ios to ios
                {
                    // No source device means nothing is copied. CreateSyncImage has already
                    // checked this, so this branch is only a guard.
                    if (_iphone == null)
                        return;
                    // This checks the source on the device the photo is copied from. The copy then
                    // writes onto _targetZenteVan at targetPath.
                    if (!_iphone.ItemExists(_sourceImgPath))
                    {
                        LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - SourceImgPath No Exists. failed 2!");
                        return;
                    }
                    // The handler is attached only around this copy, so progress events from this
                    // transfer reach FileCopyProgress and later ones from the same FileSystem do
                    // not.
                    _targetZenteVan.FileSystem.FileCopyProgress += FileCopyProgress;
                    _targetZenteVan.FileSystem.CopyFileDeviceBetween(_sourceImgPath, targetPath, _zentevan.DriveLetter, _targetZenteVan.DriveLetter, _iphone);
                    _targetZenteVan.FileSystem.FileCopyProgress -= FileCopyProgress;
                }
                else
                {
                    // In single-device mode the source must be a file on the local disk.
                    if (!File.Exists(_sourceImgPath))
                    {
                        LogMessager.WriteInfo("Error:CreatePhotoAirlock[WriterImage] - SourceImgPath No Exists.failed 1!");
                        return;
                    }
                    _zentevan.FileSystem.FileCopyProgress += FileCopyProgress;
                    // Same attach-copy-detach pattern. The handler is removed as soon as
                    // AsyncCopyFileToDevice returns.
                    _zentevan.FileSystem.AsyncCopyFileToDevice(_sourceImgPath, targetPath);
                    _zentevan.FileSystem.FileCopyProgress -= FileCopyProgress;
                }
            }
            catch(Exception ex)
            {
                // Exceptions are logged with their stack trace and not rethrown. The caller only
                // notices when the read-back of the target fails.
                LogMessager.Write(string.Format("StackTrace:{0}---Message:{1}", ex.StackTrace, ex.Message), LogMessager.LogMessageType.Error);
            }
        }

        /// <summary>
        /// Forwards copy progress unchanged to _photoSync when one was supplied to the constructor.
        /// Otherwise it does nothing.
        /// </summary>
        private void FileCopyProgress(Int64 totalsize, Int64 copiedsize, int copysize)
        {
            if (_photoSync != null)
            {
                _photoSync.SpecialFileCopyProgress(totalsize, copiedsize, copysize);
            }
           
        }

        /// <summary>
        /// obtain a complete set of size images
        /// </summary>
        /// <param name="originalImage"> original </param>
        /// <param name="controlWidth"> width </param>
        /// <param name="controlHeight"> height </param>
        /// <returns></returns>
        private Image GetOriginalCutScalingThumb(Image originalImage, int controlWidth, int controlHeight)
        {
            Image img = CutOriginalImage(originalImage, false);
            if (img == null)
            {
                return null;
            }
            Image clipImg = null;
            // The size test uses the uncropped original. A small original gives the square crop,
            // unscaled.
            if (originalImage.Height > controlHeight || originalImage.Width > controlWidth)
            {
                clipImg = SuchAsScalingImage(img, controlWidth, controlHeight, false);
            }
            else
            {
                clipImg = img;
            }
            return clipImg;
        }

        /// <summary>
        /// from the center, said a fixed size
        /// </summary>
        /// <param name="originalImage"> original </param>
        /// <param name="f_width"> width </param>
        /// <param name="f_heigth"> height </param>
        /// <returns></returns>
        private Bitmap CreateSmallImg(Image originalImage, int f_width, int f_heigth, string ImageName, bool IsFill)
        {
            Bitmap clipImg = null;
            Bitmap img = SuchAsScalingSmallImage(originalImage, f_width, f_heigth);
            if (img != null)
            {
                clipImg = SuchAsScalingImage(img, f_width, f_heigth, IsFill);
            }
            return clipImg;
        }

        /// <summary>
        /// cut image
        /// </summary>
        /// <param name="originalImage"> original </param>
        /// <param name="isAddLine">whether to increase the horizontal line </param>
        /// <returns></returns>
        private Image CutOriginalImage(Image originalImage, bool isAddLine)
        {
            Image img = null;
            if (originalImage.Width > originalImage.Height)
            {
                img = GenerateResizedImage(originalImage, originalImage.Height, originalImage.Height, "", System.Drawing.Imaging.PixelFormat.Format16bppRgb555, "H", isAddLine);
            }
            else
            {
                img = GenerateResizedImage(originalImage, originalImage.Width, originalImage.Width, "", System.Drawing.Imaging.PixelFormat.Format16bppRgb555, "W", isAddLine);
            }
            return img;
        }

        /// <summary>
        /// Target size is 79x78. A larger input is scaled down, and one within that size goes
        /// through CreateSmallImg. Returns null when no bitmap results, which CreateSyncImage
        /// treats as failure.
        /// </summary>
        private byte[] Createithmb_3141_Image(Image compressImage)
        {
           
            string image3141 = String.Format(OutPutFolder, "3141_80X80.jpg");
            byte[] data = null;
            int width = 79;
            int height = 78;
            Bitmap ima = null;
            if (compressImage.Height > height || compressImage.Width > width)
            {
                ima = SuchAsScalingImage(compressImage, width, height, false);
            }
            else
            {
                ima = CreateSmallImg(compressImage, width, height, "3141_80X80.jpg", false);
            }
            // When IsOutPut is set, a copy is saved to a path built from OutPutFolder. The bytes
            // returned do not depend on it.
            if (IsOutPut)
                ima.Save(image3141);
            if (ima != null)
            {
                data = GetByteData(ima);
            }
            return data;
        }

        /// <summary>
        /// Works from the full decoded image rather than the 200x200 crop. A larger image is
        /// squared with isAddLine true and scaled to 159x158 with fill.
        /// </summary>
        private byte[] Createithmb_4040_Image(Image originalImage)
        {
            
            string image4040 = String.Format(OutPutFolder, "4040_158X158.jpg");
            int width = 159;
            int height = 158;

            Bitmap img = null;
            if (originalImage.Height > height || originalImage.Width > width)
            {
                Image newImage = CutOriginalImage(originalImage, true); //crop image
                if (newImage != null)
                    img = SuchAsScalingImage(newImage, width, height, true);  //generate compressed image by the scale cutting
            }
            else
            {
                img = CreateSmallImg(originalImage, width, height, "4040_158X158.jpg", true);
            }
            if (IsOutPut)
                img.Save(image4040);
            return GetByteData(img);
        }

        /// <summary>
        /// Target size is 169x168, with fill. With the crop at most 200x200, a 200-pixel crop is
        /// scaled down and a 120-pixel one goes through CreateSmallImg.
        /// </summary>
        private byte[] Createithmb_4031_Image(Image compressImage)
        {
            
            string image4031 = String.Format(OutPutFolder, "4031_168X168.jpg");
            int width = 169;
            int height = 168;
            Bitmap img = null;
            if (compressImage.Height > height || compressImage.Width > width)
            {
                img = SuchAsScalingImage(compressImage, width, height, true);
            }
            else
            {
                img = CreateSmallImg(compressImage, width, height, "4031_168X168.jpg", true);
            }
            if (IsOutPut)
                img.Save(image4031);
            return GetByteData(img);
        }

        /// <summary>
        /// Target size is 120x120, without fill. A 200x200 crop is scaled down to it.
        /// </summary>
        private byte[] Createithmb_4032_Image(Image compressImage)
        {
           
            string image4032 = String.Format(OutPutFolder, "4032_120X120.jpg");
            int width = 120;
            int height = 120;
            Bitmap img = null;
            if (compressImage.Height > height || compressImage.Width > width)
            {
                img = SuchAsScalingImage(compressImage, width, height, false);
            }
            else
            {
                img = CreateSmallImg(compressImage, width, height, "4032_120X120.jpg", false);
            }
            if (IsOutPut)
                img.Save(image4032);
            return GetByteData(img);
        }

        /// <summary>
        /// Target size is 32x32, without fill. Any crop larger than 32 pixels on either side is
        /// scaled down.
        /// </summary>
        private byte[] Createithmb_32_Image(Image compressImage)
        {
            string image32 = String.Format(OutPutFolder, "4032_32X32.jpg");
            int width = 32;
            int height = 32;
            Bitmap img = null;
            if (compressImage.Height > height || compressImage.Width > width)
            {
                img = SuchAsScalingImage(compressImage, width, height, false);
            }
            else
            {
                img = CreateSmallImg(compressImage, width, height, "4032_32X32.jpg", false);
            }
            if (IsOutPut)
                img.Save(image32);
            return GetByteData(img);
        }

        #region generated from a stream of thumbnail

        /// <summary>
        /// Decodes at 300 pixels wide. With only DecodePixelWidth set, WPF keeps the aspect ratio
        /// for the height. The bitmap is frozen and handed to ConvertThumbnailImage. Any exception
        /// is logged and yields null.
        /// </summary>
        private MemoryStream GetThumbnailDataFromStream(byte[] buffer)
        {
            MemoryStream ms = null;
            BitmapImage bitmap = new BitmapImage();
            try
            {
                using (MemoryStream stream = new MemoryStream(buffer))
                {
                    bitmap.BeginInit();
                    bitmap.StreamSource = stream;
                    bitmap.DecodePixelWidth = 300;
                    bitmap.EndInit();
                    bitmap.Freeze();
                    ms = ConvertThumbnailImage(bitmap);
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Convert ThumbnailImage Exception:"+ ex.Message);
            }
            return ms;
        }

        /// <summary>
        /// thumbnail crop image
        /// </summary>
        /// <param name="sourceBitmap"></param>
        /// <returns></returns>
        private MemoryStream ConvertThumbnailImage(BitmapImage sourceBitmap)
        {
            // Crops the centre square of the decoded bitmap and re-encodes it as JPEG. Example:
            // 300x200 gives d = (300-200)/2 = 50, so the crop is X 50, Y 0, 200x200. The
            // subtraction is integer division, so 301x200 also gives 50.
            MemoryStream ms = null;
            int cropX, cropY; //the starting pixel coordinates of cutting
            System.Windows.Int32Rect rec = new System.Windows.Int32Rect();
            if (sourceBitmap.PixelWidth > sourceBitmap.PixelHeight)
            {
                double d = (sourceBitmap.PixelWidth - sourceBitmap.PixelHeight) / 2;
                cropX = Convert.ToInt32(d);
                cropY = 0;
                rec.X = cropX;
                rec.Y = cropY;
                rec.Width = Convert.ToInt32(sourceBitmap.PixelHeight);
                rec.Height = Convert.ToInt32(sourceBitmap.PixelHeight);
            }
            else
            {
                double d = (sourceBitmap.PixelHeight - sourceBitmap.PixelWidth) / 2;
                cropX = 0;
                cropY = Convert.ToInt32(d);
                rec.X = cropX;
                rec.Y = cropY;
                rec.Width = Convert.ToInt32(sourceBitmap.PixelWidth);
                rec.Height = Convert.ToInt32(sourceBitmap.PixelWidth);
            }

            // Example: 32 bits per pixel and a 200-pixel-wide crop give a stride of 800 bytes and
            // a buffer of 200 * 800 = 160000 bytes.
            int stride = sourceBitmap.Format.BitsPerPixel * rec.Width / 8;//Stride formula, the graph X RGB (byte) *8/8. 0-255
            byte[] data = new byte[rec.Height * stride];
            try
            {
                //The image data from the specified area of the destination array. no second times easy cutting
                sourceBitmap.CopyPixels(rec, data, stride, 0);
                if (data == null || stride == 0)
                {
                    return null;
                }
                // The copied pixels are read back as Bgra32 with the same stride, then encoded to
                // a new MemoryStream as a single-frame JPEG.
                BitmapSource bs = BitmapSource.Create(rec.Width, rec.Height, 96, 96, PixelFormats.Bgra32, null, data, stride);
                JpegBitmapEncoder encoder = new JpegBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bs));
                ms = new MemoryStream();
                // The returned stream is rewound after saving, so Image.FromStream reads it
                // from the start.
                encoder.Save(ms);
                ms.Position = 0;
                bs = null;
                sourceBitmap = null;
            }
            catch (Exception ex)
            {
                // A copy or encode failure is logged. ms can still be null at this point, which
                // makes the caller decode the full image instead.
                LogMessager.WriteInfo("get photo data error:"+ex.ToString());
            }
            return ms;
        }

        #endregion
    }
}
