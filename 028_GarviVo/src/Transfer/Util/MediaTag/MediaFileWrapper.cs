/*
 * Copies a cut-down version of a media file from an iPhone to a local path, keeping the header and
 * tag parts and dropping most of the audio or video data. For MP4-family extensions it walks the
 * top-level boxes with ReadFrameHeader and uses CopyRange to copy every box except mdat. For mp3
 * it copies the leading tag region plus 16 KB, then the last 128 bytes. ToUInt decodes the
 * 7-bits-per-byte size used in ID3 headers. Other extensions, or a device file whose _openState is
 * not 0, produce no local file.
 */
using System;
using System.Linq;
using System.IO;
using ByteVector = TagLib.ByteVector;

namespace GarviVo.Transfer.Util.MediaTag
{
    public class MediaFileWrapper
    {
        #region 

        public static void WrapperFileToLocal(IPhoneConnector.IPhone Iphone, string srcPath, string localPath)
        {
            #region 的增强器


            string fileExtension = srcPath;
            // The extension is the text after the last dot, lowercased in the invariant culture.
            // Example: "/Music/Song.M4A" gives "m4a". A path with no dot, or one ending in a dot,
            // gives "" and falls to the default case.
            int index = fileExtension.LastIndexOf(".") + 1;
            string fileext = "";
            if (index >= 1 && index < fileExtension.Length)
            {
                fileext = fileExtension.Substring(index, fileExtension.Length - index).ToLower(System.Globalization.CultureInfo.InvariantCulture);
            }
            switch (fileext)
            {
                case "m4a":
                case "m4v":
                case "m4b":
                case "m4r":
                case "m4p":
                case "mp4":
                    #region
                    using (IPhoneConnector.IPhoneFile file = new IPhoneConnector.IPhoneFile(Iphone, srcPath, IPhoneConnector.OpenMode.Read))
                    {
                        if (file._openState == 0)
                        {
                            using (Stream s = File.OpenWrite(localPath))
                            {
                                // The string converts to a ByteVector so it can be compared with
                                // each box's 4-byte type.
                                ByteVector ftype = "mdat";
                                var frameHeader = new BoxHeader();
                                long position = 0;
                                while (position < file.Length)
                                {
                                    frameHeader = ReadFrameHeader(file, position);
                                    // A declared size smaller than its header stops the walk, and
                                    // any bytes after that point are not copied. This includes
                                    // size 0, which in MP4 means the box runs to the end of the
                                    // file.
                                    if (frameHeader.frameSize < (ulong)frameHeader.headerSize)
                                        break;
                                    long remaining = file.Length - position;
                                    // The box length is clamped to the bytes left. Example: in a
                                    // 1000-byte file at position 900, a box claiming 500 bytes
                                    // copies only 100.
                                    long boxSize = frameHeader.frameSize > (ulong)remaining ? remaining : (long)frameHeader.frameSize;
                                    if (frameHeader.frameType != ftype)
                                    {
                                        // ReadFrameHeader has already moved the file position by
                                        // reading 32 bytes, so it is reset to the box start and
                                        // the box is copied whole, header included.
                                        file.Seek(position, SeekOrigin.Begin);
                                        CopyRange(file, s, boxSize);

                                    }
                                    position += boxSize;

                                }
                                return;
                            }
                        }
                    }
                    break;
                #endregion
                case "mp3":
                    #region
                    // 128 bytes is the size of an ID3v1 tag at the end of an mp3; 16 KB of data
                    // after the leading tags is also kept.
                    int backTagSize = 128;
                    int preSize = 1024 * 16;
                    using (IPhoneConnector.IPhoneFile file = new IPhoneConnector.IPhoneFile(Iphone, srcPath, IPhoneConnector.OpenMode.Read))
                    {
                        if (file._openState == 0)
                        {
                            using (Stream stream = File.OpenWrite(localPath))
                            {
                                //计算出 开始的 tag 长度
                                byte[] FirstTag = new byte[32];
                                int length = file.Read(FirstTag, 0, FirstTag.Length);
                                var deBuffer = new ByteVector(FirstTag);
                                ByteVector APETAGEX = new ByteVector("APETAGEX");
                                ByteVector ID3 = new ByteVector("ID3");
                                uint offset = 0;
                                try
                                {
                                    // An APE tag header stores the tag size little-endian at bytes
                                    // 12–15.
                                    if (deBuffer.StartsWith(APETAGEX))
                                        offset = deBuffer.Mid(12, 4).ToUInt(false);
                                    // Tested after APETAGEX, so an ID3 match overrides that
                                    // offset. The ID3v2 size in bytes 6–9 uses 7 bits per byte and
                                    // leaves out the 10-byte header, which is why 10 is added
                                    // below.
                                    if (deBuffer.StartsWith(ID3))
                                    {
                                        byte[] sizeData = new byte[4];
                                        Array.Copy(FirstTag, 6, sizeData, 0, 4);
                                        offset = MediaFileWrapper.ToUInt(sizeData);
                                    }
                                }
                                catch (Exception ex)
                                {

                                }
                                file.Seek(0, SeekOrigin.Begin);
                                // Example: an ID3 size of 2000 gives 10 + 2000 + 16384 = 18394
                                // bytes, capped at the file length.
                                long headSize = Math.Min(10L + offset + preSize, file.Length);
                                CopyRange(file, stream, headSize);
                                // The last 128 bytes are appended directly after the head, so
                                // everything between the two copied parts is left out of the local
                                // file.
                                file.Seek(0 - backTagSize, SeekOrigin.End);
                                byte[] endTag = new byte[backTagSize];
                                length = file.Read(endTag, 0, endTag.Length);
                                stream.Write(endTag, 0, length);
                                return;
                            }
                        }
                    }
                    break;
                    #endregion
                default:
                    return;
            }
            return;

            #endregion
        }

        /// <summary>
        /// Copies up to count bytes in chunks of at most 64 KB and stops early at end of data. A
        /// count of 0 allocates an empty buffer and copies nothing.
        /// </summary>
        private static void CopyRange(IPhoneConnector.IPhoneFile source, Stream target, long count)
        {
            byte[] buffer = new byte[(int)Math.Min(count, 64 * 1024)];
            while (count > 0)
            {
                int read = source.Read(buffer, 0, (int)Math.Min(count, buffer.Length));
                if (read <= 0)
                    break;
                target.Write(buffer, 0, read);
                count -= read;
            }
        }

        /// <summary>
        /// Parses one MP4 box header at position. The first 4 bytes are a big-endian size and the
        /// next 4 the type, so headerSize starts at 8.
        /// </summary>
        private static BoxHeader ReadFrameHeader(IPhoneConnector.IPhoneFile Ifile, long position)
        {
            BoxHeader frameHeader = new BoxHeader();
            ByteVector UUIDString = "uuid";
            long newPosition = position;
            Ifile.Seek(newPosition, SeekOrigin.Begin);
            byte[] buffer = new byte[32];
            Ifile.Read(buffer, 0, buffer.Length);
            ByteVector data = new ByteVector(buffer);
            int offset = 0;

            if (data.Count < 8 + offset)
                throw new IOException("Not enough data in box header.");
            frameHeader.headerSize = 8;
            frameHeader.frameSize = data.Mid(offset, 4).ToUInt();
            frameHeader.frameType = data.Mid(offset + 4, 4);
            offset += 8;

            // A size of 1 means a 64-bit size follows the type, making the header 16 bytes.
            if (frameHeader.frameSize == 1)
            {
                if (data.Count < 8 + offset)
                    throw new IOException("Not enough data in box header.");
                frameHeader.headerSize += 8;
                frameHeader.frameSize = data.Mid(offset, 8).ToULong();
                offset += 8;
            }

            // A uuid box carries a 16-byte extended type after the size fields, adding 16 to
            // headerSize.
            if (frameHeader.frameType == UUIDString)
            {
                if (data.Count < 16 + offset)
                    throw new IOException("Not enough data in box header.");
                frameHeader.headerSize += 16;
                frameHeader.extendedType = data.Mid(offset, 16);
            }
            else frameHeader.extendedType = null;

            return frameHeader;
        }

        ///<summary>
        /// 将压缩后的7位头信息转换成可看的压缩后的字节大小
        ///</summary>
        public static uint ToUInt(byte[] data)
        {
            uint ret = 0;

            //Only the first four bytes are used, and only the lower seven bits of each
            //byte is used.  The most significant bit in each byte is ignored.

            //If we were passed a value larger than four, ignore the fifth byte
            //(Fourth iff we're little endian) and larger.

            int last = (data.Length > 4) ? 3 : data.Length - 1;

            for (int i = 0; i <= last; i++)
            {
                ret |= ((uint)data[i] & 0x7Fu) << ((last - i) * 7);
            }
            return ret;
        }
        #endregion
    }

}
