using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Claunia.PropertyList;

namespace IPhoneConnector
{
    /// <summary>
    /// Stands in for the calls into Apple's iTunesMobileDevice.dll / MobileDevice.dll and
    /// CoreFoundation.dll. Each function keeps its name and returns what the device would; the
    /// device is EmulatedIPhone (a folder and a dictionary). Error codes: 0 is success, AFC errors
    /// are the AFC numbers (8 = object not found), device errors kAMD* values.
    /// Handles are counters into tables here, not native pointers, except the byte pointer that
    /// CFDataGetBytePtr hands out (native memory, freed by CFRelease).
    /// </summary>
    public static class AppleMobileDeviceAPI
    {
        public const int kAMDSuccess = 0;
        public const int kAMDNotConnectedError = unchecked((int)0xE8000025);
        public const int kAMDInvalidServiceError = unchecked((int)0xE8000022);
        public const int kAMDSessionInactiveError = unchecked((int)0xE800003A);
        public const int kAFCSuccess = 0;
        public const int kAFCUnknownError = 1;
        public const int kAFCInvalidArgument = 7;
        public const int kAFCObjectNotFound = 8;
        public const int kAFCObjectIsDirectory = 9;
        public const int kAFCObjectExists = 16;
        public const int kAFCDirectoryNotEmpty = 33;

        private static long _nextHandle = 0x1000;
        private static readonly object _lock = new object();
        private static readonly Dictionary<long, object> _objects = new Dictionary<long, object>();
        private static readonly Dictionary<long, IntPtr> _nativeBytes = new Dictionary<long, IntPtr>();
        private static readonly HashSet<IntPtr> _sessions = new HashSet<IntPtr>();
        private static readonly HashSet<IntPtr> _connected = new HashSet<IntPtr>();

        private class Service
        {
            public string Name;
            public List<byte> Sent = new List<byte>();
            public Queue<byte> Replies = new Queue<byte>();
        }

        private class Afc
        {
        }

        private class DirectoryEnum
        {
            public Queue<string> Names;
        }

        private static long Add(object value)
        {
            lock (_lock)
            {
                long handle = Interlocked.Increment(ref _nextHandle);
                _objects[handle] = value;
                return handle;
            }
        }

        private static T Get<T>(long handle) where T : class
        {
            lock (_lock)
            {
                object value;
                return _objects.TryGetValue(handle, out value) ? value as T : null;
            }
        }

        /// <summary>
        /// The handle of the emulated device when one is attached, else IntPtr.Zero (what device
        /// notification hands the connection code).
        /// </summary>
        public static IntPtr AMDeviceCopyAttachedDevice()
        {
            return EmulatedIPhone.IsAttached ? new IntPtr(1) : IntPtr.Zero;
        }

        public static int AMDeviceConnect(IntPtr device)
        {
            if (device == IntPtr.Zero || !EmulatedIPhone.IsAttached)
            {
                return kAMDNotConnectedError;
            }
            lock (_lock) { _connected.Add(device); }
            return kAMDSuccess;
        }

        public static int AMDeviceDisconnect(IntPtr device)
        {
            lock (_lock)
            {
                _connected.Remove(device);
                _sessions.Remove(device);
            }
            return kAMDSuccess;
        }

        public static int AMDeviceIsPaired(IntPtr device)
        {
            return EmulatedIPhone.IsAttached ? 1 : 0;
        }

        public static int AMDeviceValidatePairing(IntPtr device)
        {
            return EmulatedIPhone.IsAttached ? kAMDSuccess : kAMDNotConnectedError;
        }

        public static int AMDeviceStartSession(IntPtr device)
        {
            lock (_lock)
            {
                if (!_connected.Contains(device) || !EmulatedIPhone.IsAttached)
                {
                    return kAMDNotConnectedError;
                }
                _sessions.Add(device);
            }
            return kAMDSuccess;
        }

        public static int AMDeviceStopSession(IntPtr device)
        {
            lock (_lock) { _sessions.Remove(device); }
            return kAMDSuccess;
        }

        /// <summary>
        /// A lockdown value of the device (domain is ignored: the emulated device has one set);
        /// null when the device has no such value.
        /// </summary>
        public static object AMDeviceCopyValue(IntPtr device, string domain, string key)
        {
            if (!EmulatedIPhone.IsAttached || key == null)
            {
                return null;
            }
            object value;
            return EmulatedIPhone.Values.TryGetValue(key, out value) ? value : null;
        }

        public static int AMDeviceStartService(IntPtr device, string serviceName, ref IntPtr service, IntPtr unknown)
        {
            lock (_lock)
            {
                if (!_sessions.Contains(device))
                {
                    return kAMDSessionInactiveError;
                }
            }
            if (!EmulatedIPhone.Services.Contains(serviceName))
            {
                return kAMDInvalidServiceError;
            }
            service = new IntPtr(Add(new Service { Name = serviceName }));
            return kAMDSuccess;
        }

        public static int AMDeviceSecureStartService(IntPtr device, string serviceName, IntPtr unknown, ref long serviceConnection)
        {
            IntPtr service = IntPtr.Zero;
            int result = AMDeviceStartService(device, serviceName, ref service, unknown);
            if (result == kAMDSuccess)
            {
                serviceConnection = service.ToInt64();
            }
            return result;
        }

        public static long AMDServiceConnectionCreate(IntPtr service, IntPtr socket, IntPtr context)
        {
            return Get<Service>(service.ToInt64()) != null ? service.ToInt64() : 0;
        }

        public static long AMDServiceConnectionGetSecureIOContext(long serviceConnection)
        {
            return 0;
        }

        public static int AMDServiceConnectionInvalidate(IntPtr serviceConnection)
        {
            return Get<Service>(serviceConnection.ToInt64()) != null ? kAMDSuccess : kAMDInvalidServiceError;
        }

        /// <summary>
        /// Sends bytes to a message service. Each whole message (a 4-byte big-endian length, then
        /// a plist) is answered by EmulatedIPhone.Answer, and its answers wait to be received in
        /// the same form. -1 when the connection is not a started service.
        /// </summary>
        public static int AMDServiceConnectionSend(long serviceConnection, byte[] buffer, int length)
        {
            Service service = Get<Service>(serviceConnection);
            if (service == null || !EmulatedIPhone.IsAttached) return -1;
            lock (service)
            {
                for (int i = 0; i < length; i++) service.Sent.Add(buffer[i]);
                while (service.Sent.Count >= 4)
                {
                    int size = (service.Sent[0] << 24) | (service.Sent[1] << 16) | (service.Sent[2] << 8) | service.Sent[3];
                    if (service.Sent.Count < 4 + size) break;
                    byte[] message = service.Sent.GetRange(4, size).ToArray();
                    service.Sent.RemoveRange(0, 4 + size);
                    foreach (NSObject answer in EmulatedIPhone.Answer(service.Name, PropertyListParser.Parse(message)))
                    {
                        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(answer.ToXmlPropertyList());
                        foreach (byte b in new[] { (byte)(bytes.Length >> 24), (byte)(bytes.Length >> 16), (byte)(bytes.Length >> 8), (byte)bytes.Length }) service.Replies.Enqueue(b);
                        foreach (byte b in bytes) service.Replies.Enqueue(b);
                    }
                }
            }
            return length;
        }

        /// <summary>
        /// Receives up to length bytes of the service's answers; 0 when none wait.
        /// </summary>
        public static int AMDServiceConnectionReceive(long serviceConnection, byte[] buffer, int length)
        {
            Service service = Get<Service>(serviceConnection);
            if (service == null) return 0;
            lock (service)
            {
                int count = Math.Min(length, service.Replies.Count);
                for (int i = 0; i < count; i++) buffer[i] = service.Replies.Dequeue();
                return count;
            }
        }

        public static long AMDServiceConnectionReceive(long serviceConnection, byte[] buffer, long length)
        {
            return AMDServiceConnectionReceive(serviceConnection, buffer, (int)length);
        }

        public static int AFCConnectionOpen(IntPtr service, uint ioTimeout, ref IntPtr connection)
        {
            Service s = Get<Service>(service.ToInt64());
            if (s == null || s.Name != "com.apple.afc")
            {
                return kAFCInvalidArgument;
            }
            connection = new IntPtr(Add(new Afc()));
            return kAFCSuccess;
        }

        public static int AFCConnectionSetSecureContext(IntPtr connection, long context)
        {
            return Get<Afc>(connection.ToInt64()) != null ? kAFCSuccess : kAFCInvalidArgument;
        }

        public static int AFCConnectionClose(IntPtr connection)
        {
            lock (_lock) { _objects.Remove(connection.ToInt64()); }
            return kAFCSuccess;
        }

        private static bool Valid(IntPtr connection)
        {
            return Get<Afc>(connection.ToInt64()) != null && EmulatedIPhone.IsAttached;
        }

        /// <summary>
        /// Size, type and times of a path: st_size, st_ifmt (S_IFREG / S_IFDIR), st_mtime and
        /// st_birthtime (nanoseconds since 1970), st_nlink.
        /// </summary>
        public static int AFCFileInfoOpen(IntPtr connection, string path, out Dictionary<string, string> info)
        {
            info = null;
            if (!Valid(connection)) return kAFCInvalidArgument;
            string local = EmulatedIPhone.LocalPath(path);
            FileSystemInfo item;
            if (File.Exists(local)) item = new FileInfo(local);
            else if (Directory.Exists(local)) item = new DirectoryInfo(local);
            else return kAFCObjectNotFound;
            bool isDir = item is DirectoryInfo;
            long epochTicks = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
            info = new Dictionary<string, string>
            {
                { "st_size", isDir ? "68" : ((FileInfo)item).Length.ToString() },
                { "st_ifmt", isDir ? "S_IFDIR" : "S_IFREG" },
                { "st_nlink", "1" },
                { "st_mtime", ((item.LastWriteTimeUtc.Ticks - epochTicks) * 100).ToString() },
                { "st_birthtime", ((item.CreationTimeUtc.Ticks - epochTicks) * 100).ToString() }
            };
            return kAFCSuccess;
        }

        public static int AFCDeviceInfoOpen(IntPtr connection, out Dictionary<string, string> info)
        {
            info = null;
            if (!Valid(connection)) return kAFCInvalidArgument;
            DriveInfo drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(EmulatedIPhone.Root)));
            object model;
            EmulatedIPhone.Values.TryGetValue("ProductType", out model);
            info = new Dictionary<string, string>
            {
                { "Model", model == null ? "iPhone" : model.ToString() },
                { "FSTotalBytes", drive.TotalSize.ToString() },
                { "FSFreeBytes", drive.AvailableFreeSpace.ToString() },
                { "FSBlockSize", "4096" }
            };
            return kAFCSuccess;
        }

        public static int AFCDirectoryOpen(IntPtr connection, string path, ref IntPtr dir)
        {
            if (!Valid(connection)) return kAFCInvalidArgument;
            string local = EmulatedIPhone.LocalPath(path);
            if (!Directory.Exists(local)) return File.Exists(local) ? kAFCInvalidArgument : kAFCObjectNotFound;
            Queue<string> names = new Queue<string>();
            names.Enqueue(".");
            names.Enqueue("..");
            foreach (string entry in Directory.GetFileSystemEntries(local))
            {
                names.Enqueue(Path.GetFileName(entry));
            }
            dir = new IntPtr(Add(new DirectoryEnum { Names = names }));
            return kAFCSuccess;
        }

        /// <summary>
        /// The next name in the folder ("." and ".." first); null when all are read.
        /// </summary>
        public static int AFCDirectoryRead(IntPtr connection, IntPtr dir, out string name)
        {
            name = null;
            DirectoryEnum d = Get<DirectoryEnum>(dir.ToInt64());
            if (d == null) return kAFCInvalidArgument;
            if (d.Names.Count > 0) name = d.Names.Dequeue();
            return kAFCSuccess;
        }

        public static int AFCDirectoryClose(IntPtr connection, IntPtr dir)
        {
            lock (_lock) { _objects.Remove(dir.ToInt64()); }
            return kAFCSuccess;
        }

        public static int AFCDirectoryCreate(IntPtr connection, string path)
        {
            if (!Valid(connection)) return kAFCInvalidArgument;
            string local = EmulatedIPhone.LocalPath(path);
            if (File.Exists(local)) return kAFCObjectExists;
            Directory.CreateDirectory(local);
            return kAFCSuccess;
        }

        /// <summary>
        /// Removes a file or an empty folder, as AFC does.
        /// </summary>
        public static int AFCRemovePath(IntPtr connection, string path)
        {
            if (!Valid(connection)) return kAFCInvalidArgument;
            string local = EmulatedIPhone.LocalPath(path);
            if (File.Exists(local))
            {
                File.Delete(local);
                return kAFCSuccess;
            }
            if (Directory.Exists(local))
            {
                if (Directory.GetFileSystemEntries(local).Length > 0) return kAFCDirectoryNotEmpty;
                Directory.Delete(local);
                return kAFCSuccess;
            }
            return kAFCObjectNotFound;
        }

        public static int AFCRenamePath(IntPtr connection, string oldPath, string newPath)
        {
            if (!Valid(connection)) return kAFCInvalidArgument;
            string from = EmulatedIPhone.LocalPath(oldPath);
            string to = EmulatedIPhone.LocalPath(newPath);
            if (File.Exists(from))
            {
                if (File.Exists(to)) File.Delete(to);
                File.Move(from, to);
                return kAFCSuccess;
            }
            if (Directory.Exists(from))
            {
                Directory.Move(from, to);
                return kAFCSuccess;
            }
            return kAFCObjectNotFound;
        }

        /// <summary>
        /// Opens a file: mode 1 read, 2 read/write, 3 write (created, emptied), 4 read/write
        /// (created, emptied), 5 append, 6 read/append.
        /// </summary>
        public static int AFCFileRefOpen(IntPtr connection, string path, int mode, out long handle)
        {
            handle = 0;
            if (!Valid(connection)) return kAFCInvalidArgument;
            string local = EmulatedIPhone.LocalPath(path);
            if (Directory.Exists(local)) return kAFCObjectIsDirectory;
            FileMode fileMode;
            FileAccess access;
            switch (mode)
            {
                case 1: fileMode = FileMode.Open; access = FileAccess.Read; break;
                case 2: fileMode = FileMode.Open; access = FileAccess.ReadWrite; break;
                case 3: fileMode = FileMode.Create; access = FileAccess.Write; break;
                case 4: fileMode = FileMode.Create; access = FileAccess.ReadWrite; break;
                case 5: fileMode = FileMode.Append; access = FileAccess.Write; break;
                case 6: fileMode = FileMode.OpenOrCreate; access = FileAccess.ReadWrite; break;
                default: return kAFCInvalidArgument;
            }
            if (fileMode == FileMode.Open && !File.Exists(local)) return kAFCObjectNotFound;
            string parent = Path.GetDirectoryName(local);
            if (!Directory.Exists(parent)) return kAFCObjectNotFound;
            FileStream stream = new FileStream(local, fileMode, access, FileShare.ReadWrite);
            if (mode == 6) stream.Seek(0, SeekOrigin.End);
            handle = Add(stream);
            return kAFCSuccess;
        }

        public static int AFCFileRefRead(IntPtr connection, long handle, byte[] buffer, ref uint length)
        {
            FileStream stream = Get<FileStream>(handle);
            if (stream == null) return kAFCInvalidArgument;
            length = (uint)stream.Read(buffer, 0, (int)Math.Min(length, (uint)buffer.Length));
            return kAFCSuccess;
        }

        public static int AFCFileRefWrite(IntPtr connection, long handle, byte[] buffer, uint length)
        {
            FileStream stream = Get<FileStream>(handle);
            if (stream == null) return kAFCInvalidArgument;
            stream.Write(buffer, 0, (int)length);
            return kAFCSuccess;
        }

        /// <summary>
        /// Moves the file position: whence 0 from the start, 1 from the current position, 2 from
        /// the end.
        /// </summary>
        public static int AFCFileRefSeek(IntPtr connection, long handle, long offset, int whence)
        {
            FileStream stream = Get<FileStream>(handle);
            if (stream == null) return kAFCInvalidArgument;
            SeekOrigin origin = whence == 2 ? SeekOrigin.End : whence == 1 ? SeekOrigin.Current : SeekOrigin.Begin;
            if ((origin == SeekOrigin.Begin ? 0 : origin == SeekOrigin.End ? stream.Length : stream.Position) + offset < 0) return kAFCInvalidArgument;
            stream.Seek(offset, origin);
            return kAFCSuccess;
        }

        public static int AFCFileRefTell(IntPtr connection, long handle, out long position)
        {
            position = 0;
            FileStream stream = Get<FileStream>(handle);
            if (stream == null) return kAFCInvalidArgument;
            position = stream.Position;
            return kAFCSuccess;
        }

        public static int AFCFileRefClose(IntPtr connection, long handle)
        {
            FileStream stream = Get<FileStream>(handle);
            if (stream == null) return kAFCInvalidArgument;
            stream.Dispose();
            lock (_lock) { _objects.Remove(handle); }
            return kAFCSuccess;
        }

        public static IntPtr CFDataCreate(IntPtr allocator, byte[] bytes, uint length)
        {
            if (bytes == null) return IntPtr.Zero;
            byte[] copy = new byte[length];
            Array.Copy(bytes, copy, length);
            return new IntPtr(Add(copy));
        }

        public static int CFDataGetLength(IntPtr data)
        {
            byte[] bytes = Get<byte[]>(data.ToInt64());
            return bytes == null ? 0 : bytes.Length;
        }

        public static IntPtr CFDataGetBytePtr(IntPtr data)
        {
            byte[] bytes = Get<byte[]>(data.ToInt64());
            if (bytes == null) return IntPtr.Zero;
            lock (_lock)
            {
                IntPtr native;
                if (!_nativeBytes.TryGetValue(data.ToInt64(), out native))
                {
                    native = Marshal.AllocHGlobal(Math.Max(1, bytes.Length));
                    Marshal.Copy(bytes, 0, native, bytes.Length);
                    _nativeBytes[data.ToInt64()] = native;
                }
                return native;
            }
        }

        private static IntPtr ParsePropertyList(IntPtr data)
        {
            byte[] bytes = Get<byte[]>(data.ToInt64());
            if (bytes == null) return IntPtr.Zero;
            try
            {
                return new IntPtr(Add(PropertyListParser.Parse(bytes)));
            }
            catch (Exception)
            {
                return IntPtr.Zero;
            }
        }

        public static IntPtr CFPropertyListCreateFromXMLData(IntPtr allocator, IntPtr data, uint options, char[] error)
        {
            return ParsePropertyList(data);
        }

        public static IntPtr CFPropertyListCreateWithData(IntPtr allocator, IntPtr data, uint options, IntPtr format, char[] error)
        {
            return ParsePropertyList(data);
        }

        /// <summary>
        /// Format 100 is XML, 200 binary.
        /// </summary>
        public static IntPtr CFPropertyListCreateData(IntPtr allocator, IntPtr propertyList, int format, uint options, char[] error)
        {
            NSObject plist = Get<NSObject>(propertyList.ToInt64());
            if (plist == null) return IntPtr.Zero;
            byte[] bytes = format == 200
                ? BinaryPropertyListWriter.WriteToArray(plist)
                : System.Text.Encoding.UTF8.GetBytes(plist.ToXmlPropertyList());
            return new IntPtr(Add(bytes));
        }

        public static IntPtr CFPropertyListCreateXMLData(IntPtr allocator, IntPtr propertyList)
        {
            return CFPropertyListCreateData(allocator, propertyList, 100, 0, null);
        }

        public static void CFRelease(IntPtr cf)
        {
            CFRelease(cf.ToInt64());
        }

        public static void CFRelease(long cf)
        {
            lock (_lock)
            {
                IntPtr native;
                if (_nativeBytes.TryGetValue(cf, out native))
                {
                    Marshal.FreeHGlobal(native);
                    _nativeBytes.Remove(cf);
                }
                _objects.Remove(cf);
            }
        }

        /// <summary>
        /// A local plist file (binary or XML) as XML plist bytes; null when it cannot be read.
        /// </summary>
        public static byte[] GetXmlFileData(string path)
        {
            try
            {
                NSObject plist = PropertyListParser.Parse(new FileInfo(path));
                return System.Text.Encoding.UTF8.GetBytes(plist.ToXmlPropertyList());
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
