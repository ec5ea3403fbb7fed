/*
 * Plain data holders with no logic beyond property get and set. AsyncState gathers state for
 * reading a file in chunks: a FileStream, a ManualResetEvent, a list of byte buffers, a parallel
 * list of lengths, size counters and a finished flag. AsyncWaitData carries one integer flag, and
 * BufferWrap pairs an array with its valid length. IPhoneFileInfo, AppRootPath and AppPlistInfo
 * carry file and app metadata. None of these types reads or writes anything itself; callers fill
 * and read them.
 */
using System;
using System.Collections.Generic;

namespace IPhoneConnector
{
    /// <summary>
    /// Nothing here locks or synchronizes access; WaitHandle is the only signaling member, so
    /// threads sharing one instance must coordinate through it or on their own.
    /// </summary>
    public class AsyncState
    {
        //存入buffer接口关于buffer操作的标志
        private int _offset;
        /// <summary>
        /// 文件大小
        /// </summary>
        private long _fileLength;
        /// <summary>
        /// 读取的文件大小
        /// </summary>
        private int _readLength;
        /// <summary>
        /// 表示是否在线程中读取文件完毕，如果读取完毕，表示读取的buffer都已经写完了
        /// </summary>
        private bool _isReaded;
        /// <summary>
        /// 一次读取的文件大小
        /// </summary>
        private int _writeCountOnce;

        /// <summary>
        /// Both lists start empty rather than null, so Add works on a new instance. Nothing ties
        /// their counts together, so ReadLengths[i] describes BufferList[i] only if callers add to
        /// both in pairs.
        /// </summary>
        private List<byte[]> _bufferList = new List<byte[]>();

        /// <summary>
        /// 在异步线程读取的整个文件大小
        /// </summary>
        private List<int> _readLengths = new List<int>();

        /// <summary>
        /// 存入buffer接口关于buffer操作的标志
        /// </summary>
        public int Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                _offset = value;
            }
        }

        /// <summary>
        /// Null until a caller assigns an event; none is created here.
        /// </summary>
        public System.Threading.ManualResetEvent WaitHandle { get; set; }

        /// <summary>
        /// Held only as a reference; this class never closes or disposes the stream.
        /// </summary>
        public System.IO.FileStream FS { get; set; }
        /// <summary>
        /// 存储所有buffer
        /// </summary>
        public List<byte[]> BufferList
        {
            get { return _bufferList; }
            set { _bufferList = value; }
        }
        /// <summary>
        /// 在异步线程读取的整个文件大小
        /// </summary>
        public List<int> ReadLengths
        {
            get { return _readLengths; }
            set { _readLengths = value; }
        }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileLength
        {
            get
            {
                return _fileLength;
            }
            set
            {
                _fileLength = value;
            }
        }

        /// <summary>
        /// 读取的文件大小
        /// </summary>
        public int ReadLength
        {
            // ReadLength is an int, so it holds at most int.MaxValue bytes, while the long
            // FileLength can hold larger sizes.
            get
            {
                return _readLength;
            }
            set
            {
                _readLength = value;
            }
        }

        /// <summary>
        /// 表示是否在线程中读取文件完毕，如果读取完毕，表示读取的buffer都已经写完了
        /// </summary>
        public bool IsReaded
        {
            get
            {
                return _isReaded;
            }
            set
            {
                _isReaded = value;
            }
        }

        /// <summary>
        /// 一次读取的文件大小
        /// </summary>
        public int WriteCountOnce
        {
            get
            {
                return _writeCountOnce;
            }
            set
            {
                _writeCountOnce = value;
            }
        }
    }

    /// <summary>
    /// Flag is a plain int with no volatile or Interlocked use, and values other than 0 and 1 are
    /// accepted as set.
    /// </summary>
    public class AsyncWaitData
    {
        /// <summary>
        /// 1：指示需早中断，0：继续传输；
        /// </summary>
        private int _Flag;

        /// <summary>
        /// 1：指示需早中断，0：继续传输；
        /// </summary>
        public int Flag
        {
            get
            {
                return _Flag;
            }

            set
            {
                _Flag = value;
            }
        }

    }

    /// <summary>
    /// len is the count of valid bytes, which can be less than bytes.Length when a chunk is only
    /// partly filled. The constructor stores the array reference, not a copy.
    /// </summary>
    internal class BufferWrap
    {
        public byte[] bytes;

        public int len;

        public BufferWrap(byte[] bytes, int len)
        {
            this.bytes = bytes;
            this.len = len;
        }
    }

    /// <summary>
    /// Size is a number while FileSize is a separate string; nothing here keeps them consistent.
    /// </summary>
    public class IPhoneFileInfo
    {
        public FileType Type { get; set; }

        public Int64 Size { get; set; }

        public string FileSize { get; set; }

        public String Path { get; set; }

        public String Name { get; set; }

        public Byte[] Icon { get; set; }

        public string AppleID { get; set; }

        public string bundleVersion { get; set; }

        public Int64 LastEdited { get; set; }

        public Int64 BirthTime { get; set; }

        public string AppKey { get; set; }
    }

    public class AppRootPath
    {
        
        public string AppArtwork { get; set; }
        
        public string AppPlist { get; set; }
        
        public string AppName { get; set; }
    }

    public class AppPlistInfo
    {
        public string AppleID { get; set; }
        public string PurchaseDate { get; set; }
        public string Copyright { get; set; }
    }
}
