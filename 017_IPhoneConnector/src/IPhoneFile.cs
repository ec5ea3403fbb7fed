using System;
using System.IO;

namespace IPhoneConnector
{
    /// <summary>
    /// A file on the iPhone as a Stream, through AFC. _openState is the AFC result of the open
    /// (0 when the file is open); a file that did not open reads nothing.
    /// </summary>
    public class IPhoneFile : Stream
    {
        private readonly IPhone _phone;
        private readonly string _path;
        private readonly OpenMode _mode;
        private long _handle;

        public int _openState;

        public IPhoneFile(IPhone phone, string path, OpenMode mode)
        {
            _phone = phone;
            _path = path;
            _mode = mode;
            int afcMode = mode == OpenMode.Read ? 1 : mode == OpenMode.ReadWrite ? 2 : 3;
            _openState = phone == null || !phone.IsConnected
                ? AppleMobileDeviceAPI.kAFCInvalidArgument
                : AppleMobileDeviceAPI.AFCFileRefOpen(phone.AFCHandle, path, afcMode, out _handle);
        }

        private bool IsOpen
        {
            get { return _openState == 0 && _handle != 0; }
        }

        public override bool CanRead
        {
            get { return IsOpen && _mode != OpenMode.WriteNew; }
        }

        public override bool CanSeek
        {
            get { return IsOpen; }
        }

        public override bool CanWrite
        {
            get { return IsOpen && _mode != OpenMode.Read; }
        }

        public override long Length
        {
            get { return _phone.GetFileSize(_path); }
        }

        public override long Position
        {
            get
            {
                long position;
                return IsOpen && AppleMobileDeviceAPI.AFCFileRefTell(_phone.AFCHandle, _handle, out position) == 0 ? position : 0;
            }
            set { Seek(value, SeekOrigin.Begin); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!IsOpen || count <= 0)
            {
                return 0;
            }
            byte[] chunk = offset == 0 ? buffer : new byte[count];
            uint length = (uint)count;
            if (AppleMobileDeviceAPI.AFCFileRefRead(_phone.AFCHandle, _handle, chunk, ref length) != 0)
            {
                throw new IOException("read failed: " + _path);
            }
            if (offset != 0)
            {
                Array.Copy(chunk, 0, buffer, offset, (int)length);
            }
            return (int)length;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!IsOpen)
            {
                throw new IOException("file is not open: " + _path);
            }
            byte[] chunk = buffer;
            if (offset != 0)
            {
                chunk = new byte[count];
                Array.Copy(buffer, offset, chunk, 0, count);
            }
            if (AppleMobileDeviceAPI.AFCFileRefWrite(_phone.AFCHandle, _handle, chunk, (uint)count) != 0)
            {
                throw new IOException("write failed: " + _path);
            }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            if (!IsOpen)
            {
                return 0;
            }
            int whence = origin == SeekOrigin.End ? 2 : origin == SeekOrigin.Current ? 1 : 0;
            if (AppleMobileDeviceAPI.AFCFileRefSeek(_phone.AFCHandle, _handle, offset, whence) != 0)
            {
                throw new IOException("seek failed: " + _path);
            }
            return Position;
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Flush()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (IsOpen)
            {
                AppleMobileDeviceAPI.AFCFileRefClose(_phone.AFCHandle, _handle);
                _handle = 0;
            }
            base.Dispose(disposing);
        }
    }
}
