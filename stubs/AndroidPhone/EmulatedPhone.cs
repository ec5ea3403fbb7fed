// Stands in for an Android phone on USB with the program's helper app: adb's answers (through
// the cmd.exe stand-in, Program) and the helper app's HTTP service on the ports adb forwards.
// What it answers comes from the folder the test lays out:
//   deviceinfo.json  - the app's /deviceinfo answer
//   contacts.json    - JSON array of contacts; contacts/<id>.jpg a contact's picture
//   sim.json         - JSON array of the SIM card's contacts, {id, name, numbers: [{label, value}]}
//   calllog.json     - JSON array of call log entries
//   sms.json         - JSON array of text messages, {id, threadId, address, body, date, type}
//   calendar.json    - JSON array of calendars with their events (/backup/calendar)
//   data/data/<pkg>  - an app's data, which "adb backup" saves and "adb restore" lays back
//   video/<album>/*  - the videos, one folder an album
//   getprop.txt      - the system properties, one "key=value" a line ("adb shell getprop")
// In download mode (InDownloadMode) adb sees no phone and the flash tool (Flash.Shell) writes the
// image files it is given, each one's name and size kept in FlashedFiles.
//   sdcard/*         - the shared storage (/sdcard/...): the clean socket (phone port 2487) scans it
//                      for junk and large files, /backup/apk lists its .apk files, /clean/file deletes
//   apps.json        - JSON array of the installed apps, {packageName, name, version}
//   data/app/<pkg>/  - an installed app: base.apk (as "adb install" puts it) and icon.png, its icon
//   wifi.json        - the Wi-Fi networks added (/wifi/insert), {name, password}
//   data/...         - the phone's app data; uploads (/file/upload) write there or under sdcard
//   refused.txt      - permissions (READ_SMS) and settings (stay_on_while_plugged_in) the phone
//                      refuses, one a line: /permission and "settings get" grant all others
//   rooted.txt       - the phone is rooted: "su -c <command>" runs the command as root
// Processes holds the running processes that "adb shell ps" shows.
// The helper app's web socket (phone port 9999) takes the program's frames into SocketLog;
// SendToPc sends it a text frame.
// An apk file given to "adb install" holds the package name on its first line and the version
// name on its second.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AndroidPhone
{
    public class EmulatedPhone : IDisposable
    {
        /// <summary>
        /// The port the helper app listens on inside the phone.
        /// </summary>
        public const int AppPort = 9928;

        /// <summary>
        /// The port the helper app's web socket listens on inside the phone.
        /// </summary>
        public const int SocketPort = 9999;

        /// <summary>
        /// The port the helper app's clean socket listens on inside the phone.
        /// </summary>
        public const int CleanSocketPort = 2487;

        private readonly Dictionary<int, TcpListener> _socketListeners = new Dictionary<int, TcpListener>();
        private readonly List<NetworkStream> _sockets = new List<NetworkStream>();

        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, string> _installed = new Dictionary<string, string>();
        private readonly Dictionary<int, int> _forwards = new Dictionary<int, int>();
        private readonly object _lock = new object();
        private int _controlPort;
        private string _runningPackage;

        public EmulatedPhone(string folder, string serialNumber)
        {
            Folder = folder;
            SerialNumber = serialNumber;
        }

        public string Folder { get; }

        public string SerialNumber { get; }

        /// <summary>
        /// The state "adb devices" shows: device, unauthorized or offline.
        /// </summary>
        public string State { get; set; } = "device";

        public bool IsPlugged { get; set; } = true;

        /// <summary>
        /// The phone is in download (flash) mode: adb sees nothing, the flash tool can write it.
        /// </summary>
        public bool InDownloadMode { get; set; }

        /// <summary>
        /// Every image file the flash tool wrote, as "name size".
        /// </summary>
        public List<string> FlashedFiles { get; } = new List<string>();

        /// <summary>
        /// Every adb command received, one line each.
        /// </summary>
        public List<string> AdbLog { get; } = new List<string>();

        /// <summary>
        /// Every text frame the program sent over the web socket.
        /// </summary>
        public List<string> SocketLog { get; } = new List<string>();

        /// <summary>
        /// The running processes: process name (a package, or "package:service") and its RSS in KB.
        /// </summary>
        public Dictionary<string, long> Processes { get; } = new Dictionary<string, long>();

        /// <summary>
        /// The data folder of the WhatsApp the helper app backs up and restores (/whats/appbackup).
        /// </summary>
        public const string WhatsAppData = "/data/data/com.fwhatsapp";

        /// <summary>
        /// Bytes the phone can still store: a larger upload is refused.
        /// </summary>
        public long FreeSpace { get; set; } = long.MaxValue;

        /// <summary>
        /// Each category's data handed to the helper app to insert (/restore/info): category and
        /// the IMBDevice message as it arrived.
        /// </summary>
        public List<KeyValuePair<string, byte[]>> RestoredData { get; } = new List<KeyValuePair<string, byte[]>>();

        public string RunningPackage
        {
            get { lock (_lock) { return _runningPackage; } }
        }

        /// <summary>
        /// Starts listening, puts the cmd.exe stand-in first on PATH and points it, in this process
        /// and its children, at this phone.
        /// </summary>
        public void Start()
        {
            string cmd = typeof(Program).Assembly.Location;
            string path = Environment.GetEnvironmentVariable("PATH") ?? "";
            if (!path.StartsWith(Path.GetDirectoryName(cmd) + Path.PathSeparator))
            {
                Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(cmd) + Path.PathSeparator + path);
            }
            if (Path.DirectorySeparatorChar == '/')
            {
                // Found on PATH only when it may be executed; mono runs it as a managed program.
                System.Diagnostics.Process.Start("chmod", "+x \"" + cmd + "\"").WaitForExit();
                // Mono starts a managed program it finds in the current folder by that relative
                // name, in the folder the program asks for: the one on PATH is found from elsewhere.
                if (Path.GetDirectoryName(cmd) == Environment.CurrentDirectory)
                {
                    Environment.CurrentDirectory = Path.GetTempPath();
                }
            }
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            _controlPort = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add("http://127.0.0.1:" + _controlPort + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "EmulatedPhone" }.Start();
            Environment.SetEnvironmentVariable(Program.PhoneVariable, (Environment.GetEnvironmentVariable(Program.PhoneVariable) + ";127.0.0.1:" + _controlPort).TrimStart(';'));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(Program.PhoneVariable, string.Join(";", (Environment.GetEnvironmentVariable(Program.PhoneVariable) ?? "").Split(';').Where(p => p != "127.0.0.1:" + _controlPort)));
            _listener.Close();
            lock (_lock)
            {
                foreach (var listener in _socketListeners.Values)
                {
                    listener.Stop();
                }
                _sockets.ForEach(p => p.Close());
            }
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                int port = context.Request.Url.Port;
                int phonePort;
                lock (_lock)
                {
                    _forwards.TryGetValue(port, out phonePort);
                }
                if (port == _controlPort && context.Request.Url.AbsolutePath == "/adb")
                {
                    string[] lines;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        lines = reader.ReadToEnd().Split('\n');
                    }
                    ReplyText(context, Adb(lines[0], lines.Skip(1).Take(lines.Length - 2).ToList()));
                }
                else if (port == _controlPort && context.Request.Url.AbsolutePath == "/flash")
                {
                    string[] lines;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        lines = reader.ReadToEnd().Split('\n');
                    }
                    ReplyText(context, Flash(lines[0], lines.Skip(1).Take(lines.Length - 2).ToList()));
                }
                else if (phonePort == AppPort && IsPlugged && RunningPackage != null)
                {
                    ServeApp(context);
                }
                else
                {
                    // Nothing listens there on the phone: the connection is dropped.
                    context.Response.Abort();
                }
            }
            catch (Exception)
            {
                context.Response.Abort();
            }
        }

        #region adb
        /// <summary>
        /// What adb prints when no phone is attached.
        /// </summary>
        public static string NoDeviceAnswer(List<string> args)
        {
            if (args.Count > 0 && args[0] == "devices")
            {
                return "List of devices attached\r\n\r\n";
            }
            if (args.Count > 1 && args[0] == "-s")
            {
                return "error: device '" + args[1] + "' not found\r\n";
            }
            return "error: no devices/emulators found\r\n";
        }

        private string Adb(string workingFolder, List<string> args)
        {
            lock (_lock)
            {
                AdbLog.Add(string.Join(" ", args));
            }
            if (args.Count == 0)
            {
                return "adb: usage: no command\r\n";
            }
            bool seen = IsPlugged && !InDownloadMode;
            if (args[0] == "devices")
            {
                return "List of devices attached\r\n" + (seen ? SerialNumber + "\t" + State + "\r\n" : "") + "\r\n";
            }
            if (args[0] == "kill-server")
            {
                return "";
            }
            if (args[0] == "start-server")
            {
                return "* daemon started successfully\r\n";
            }
            if (args[0] != "-s" || args.Count < 3)
            {
                return "adb: unknown command " + args[0] + "\r\n";
            }
            if (!seen || !args[1].Equals(SerialNumber, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            if (State != "device")
            {
                return "error: device " + State + "\r\n";
            }
            var command = args.Skip(2).ToList();
            lock (_lock)
            {
                switch (command[0])
                {
                    case "install":
                        return Install(Path.Combine(workingFolder, command.Last()));
                    case "uninstall":
                        return Uninstall(command.Last()) ? "Success\r\n" : "Failure [DELETE_FAILED_INTERNAL_ERROR]\r\n";
                    case "forward":
                        return Forward(command);
                    case "reboot":
                    case "wait-for-device":
                        return "";
                    case "shell":
                        return Shell(command.Skip(1).ToList());
                    case "pull":
                        var pulled = Operands(command);
                        return Pull(pulled[0], Path.Combine(workingFolder, pulled.Last()));
                    case "push":
                        var pushed = Operands(command);
                        return string.Concat(pushed.Take(pushed.Count - 1).Select(p => Push(Path.Combine(workingFolder, p), pushed.Last())));
                    case "backup":
                        return Backup(Path.Combine(workingFolder, command[2]), command.Skip(3).ToList());
                    case "restore":
                        return Restore(Path.Combine(workingFolder, command[1]));
                }
            }
            return "adb: unknown command " + command[0] + "\r\n";
        }

        /// <summary>
        /// The files a push or pull names, as adb reads them: its options (-p, -a, --sync, -n, -Z,
        /// and -z with its algorithm) left out.
        /// </summary>
        private static List<string> Operands(List<string> command)
        {
            return command.Skip(1).Where((w, i) => !w.StartsWith("-") && command[i] != "-z").ToList();
        }

        private string Install(string apkPath)
        {
            if (!File.Exists(apkPath))
            {
                return "adb: failed to stat " + apkPath + ": No such file or directory\r\n";
            }
            var lines = File.ReadAllLines(apkPath);
            if (lines.Length == 0 || string.IsNullOrWhiteSpace(lines[0]))
            {
                return "Performing Streamed Install\r\nadb: failed to install " + apkPath + ": Failure [INSTALL_PARSE_FAILED_NOT_APK]\r\n";
            }
            _installed[lines[0].Trim()] = lines.Length > 1 ? lines[1].Trim() : "";
            string installedApk = StoragePath(ApkPath(lines[0].Trim()));
            Directory.CreateDirectory(Path.GetDirectoryName(installedApk));
            File.Copy(apkPath, installedApk, true);
            return "Performing Streamed Install\r\nSuccess\r\n";
        }

        /// <summary>
        /// Removes the package with its apk and its data (data/data/&lt;package&gt;).
        /// </summary>
        private bool Uninstall(string package)
        {
            foreach (string folder in new[] { "/data/data/" + package, "/data/app/" + package }.Select(StoragePath).Where(Directory.Exists))
            {
                Directory.Delete(folder, true);
            }
            return _installed.Remove(package);
        }

        /// <summary>
        /// Where an installed package's apk is kept (data/app/&lt;package&gt;/base.apk).
        /// </summary>
        private static string ApkPath(string package)
        {
            return "/data/app/" + package + "/base.apk";
        }

        /// <summary>
        /// Copies a phone file or folder to the PC; a folder goes into the PC folder when that
        /// exists, else becomes it, as adb does.
        /// </summary>
        private string Pull(string phonePath, string pcPath)
        {
            string path = StoragePath(phonePath);
            if (path != null && File.Exists(path))
            {
                File.Copy(path, Directory.Exists(pcPath) ? Path.Combine(pcPath, Path.GetFileName(path)) : pcPath, true);
                return phonePath + ": 1 file pulled, 0 skipped.\r\n";
            }
            if (path == null || !Directory.Exists(path))
            {
                return "adb: error: failed to stat remote object '" + phonePath + "': No such file or directory\r\n";
            }
            string target = Directory.Exists(pcPath) ? Path.Combine(pcPath, Path.GetFileName(path)) : pcPath;
            var files = Directory.GetFiles(path, "*", SearchOption.AllDirectories);
            foreach (string file in files)
            {
                string copy = Path.Combine(target, file.Substring(path.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy, true);
            }
            return phonePath + ": " + files.Length + " files pulled, 0 skipped.\r\n";
        }

        private string Push(string pcPath, string phonePath)
        {
            string path = StoragePath(phonePath.EndsWith("/") ? phonePath + Path.GetFileName(pcPath) : phonePath);
            if (!File.Exists(pcPath) || path == null)
            {
                return "adb: error: cannot stat '" + pcPath + "': No such file or directory\r\n";
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.Copy(pcPath, path, true);
            return pcPath + ": 1 file pushed, 0 skipped.\r\n";
        }

        /// <summary>
        /// The password the user types on the phone's screen when adb backs it up or restores it
        /// (none: the backup is not encrypted).
        /// </summary>
        public string BackupPassword { get; set; }

        /// <summary>
        /// "adb backup -f file packages": an Android backup of the installed packages' data
        /// (data/data/&lt;package&gt;), its files only, as apps/&lt;package&gt;/_manifest then its files by domain:
        /// db (databases), sp (shared_prefs), f (files), r (the rest).
        /// </summary>
        private string Backup(string file, List<string> packages)
        {
            string folder = Path.Combine(Folder, "backup-" + Guid.NewGuid().ToString("N"));
            try
            {
                foreach (string package in packages.Where(_installed.ContainsKey))
                {
                    string app = Path.Combine(folder, "apps", package);
                    Directory.CreateDirectory(app);
                    File.WriteAllText(Path.Combine(app, "_manifest"), "1\n" + package + "\n1\n" + _installed[package] + "\n\n0\n0\n");
                    string data = StoragePath("/data/data/" + package);
                    foreach (string source in Directory.Exists(data) ? Directory.GetFiles(data, "*", SearchOption.AllDirectories) : new string[0])
                    {
                        var parts = source.Substring(data.Length + 1).Split(Path.DirectorySeparatorChar).ToList();
                        string domain;
                        parts[0] = BackupDomains.TryGetValue(parts[0], out domain) ? domain : "r" + Path.DirectorySeparatorChar + parts[0];
                        string target = Path.Combine(app, string.Join(Path.DirectorySeparatorChar.ToString(), parts));
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(source, target);
                    }
                }
                using (var tar = new MemoryStream())
                using (var backup = File.Create(file))
                {
                    var files = Directory.Exists(folder) ? Directory.GetFiles(folder, "*", SearchOption.AllDirectories) : new string[0];
                    BsdTar.Write(tar, folder, files.Select(f => f.Substring(folder.Length + 1)).OrderBy(f => Path.GetFileName(f) != "_manifest").ThenBy(f => f, StringComparer.Ordinal), name => { });
                    tar.Position = 0;
                    AndroidBackup.Pack(tar, backup, BackupPassword);
                }
                return "";
            }
            finally
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        /// <summary>
        /// The backup domains and the data folders they stand for.
        /// </summary>
        private static readonly Dictionary<string, string> BackupDomains = new Dictionary<string, string> { ["databases"] = "db", ["shared_prefs"] = "sp", ["files"] = "f" };

        /// <summary>
        /// "adb restore file": lays each installed package's files of an Android backup back into
        /// data/data/&lt;package&gt;; a backup the phone's password does not open restores nothing.
        /// </summary>
        private string Restore(string file)
        {
            if (!File.Exists(file))
            {
                return "Unable to open file " + file + "\r\n";
            }
            using (var tar = new MemoryStream())
            {
                try
                {
                    using (var backup = File.OpenRead(file))
                    {
                        AndroidBackup.Unpack(backup, tar, BackupPassword);
                    }
                }
                catch (Exception)
                {
                    return "";
                }
                tar.Position = 0;
                BsdTar.Read(tar, Folder, name => { }, name =>
                {
                    var parts = name.Split('/').ToList();
                    if (parts.Count < 4 || parts[0] != "apps" || !_installed.ContainsKey(parts[1]))
                    {
                        return null;
                    }
                    parts[2] = parts[2] == "r" ? null : BackupDomains.FirstOrDefault(d => d.Value == parts[2]).Key ?? parts[2];
                    return Path.Combine(new[] { "data", "data", parts[1] }.Concat(parts.Skip(2).Where(p => p != null)).ToArray());
                });
            }
            return "";
        }

        private string Forward(List<string> command)
        {
            if (command.Count == 2 && command[1] == "--remove-all")
            {
                foreach (var port in _forwards.Keys.ToList())
                {
                    RemoveForward(port);
                }
                return "";
            }
            if (command.Count == 3 && command[1] == "--remove")
            {
                return RemoveForward(TcpPort(command[2])) ? "" : "adb: error: listener '" + command[2] + "' not found\r\n";
            }
            if (command.Count == 3 && command[1].StartsWith("tcp:") && command[2].StartsWith("tcp:"))
            {
                int local = TcpPort(command[1]);
                int remote = TcpPort(command[2]);
                RemoveForward(local);
                _forwards[local] = remote;
                if (remote == AppPort)
                {
                    _listener.Prefixes.Add("http://127.0.0.1:" + local + "/");
                }
                else if (remote == SocketPort || remote == CleanSocketPort)
                {
                    var listener = new TcpListener(IPAddress.Loopback, local);
                    listener.Start();
                    _socketListeners[local] = listener;
                    new Thread(() => AcceptSockets(listener, remote)) { IsBackground = true, Name = "EmulatedPhoneSocket" }.Start();
                }
                return "";
            }
            return "adb: usage: adb forward --remove LOCAL\r\n";
        }

        private bool RemoveForward(int port)
        {
            int remote;
            if (!_forwards.TryGetValue(port, out remote))
            {
                return false;
            }
            _forwards.Remove(port);
            if (remote == AppPort)
            {
                _listener.Prefixes.Remove("http://127.0.0.1:" + port + "/");
            }
            TcpListener socketListener;
            if (_socketListeners.TryGetValue(port, out socketListener))
            {
                socketListener.Stop();
                _socketListeners.Remove(port);
            }
            return true;
        }

        private static int TcpPort(string spec)
        {
            int port;
            return spec.StartsWith("tcp:") && int.TryParse(spec.Substring(4), out port) ? port : -1;
        }

        /// <summary>
        /// Runs the phone shell's command line (adb joins its words, as sh reads them): commands
        /// joined by "&&", each output filtered by "| grep text".
        /// </summary>
        private string Shell(List<string> words)
        {
            var output = new StringBuilder();
            string folder = "/";
            foreach (string segment in string.Join(" ", words).Split(new[] { "&&" }, StringSplitOptions.None))
            {
                var pipes = segment.Split('|');
                var command = ShellWords(pipes[0]);
                string answer = command.Count == 0 ? "" : ShellCommand(command, ref folder);
                foreach (var filter in pipes.Skip(1).Select(ShellWords).Where(w => w.Count > 1 && w[0] == "grep"))
                {
                    answer = string.Concat(answer.Split('\n').Where(l => l.Contains(filter[1])).Select(l => l.TrimEnd('\r') + "\r\n"));
                }
                output.Append(answer);
            }
            return output.ToString();
        }

        /// <summary>
        /// The words of a sh command, '...' and "..." quoting.
        /// </summary>
        private static List<string> ShellWords(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            char quote = '\0';
            bool any = false;
            foreach (char c in line + " ")
            {
                if (quote != '\0' ? c == quote : c == '\'' || c == '"')
                {
                    quote = quote == '\0' ? c : '\0';
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && quote == '\0')
                {
                    if (any)
                    {
                        words.Add(word.ToString());
                    }
                    word.Clear();
                    any = false;
                }
                else
                {
                    word.Append(c);
                    any = true;
                }
            }
            return words;
        }

        private static string PhonePath(string folder, string path)
        {
            return path.StartsWith("/") ? path : folder.TrimEnd('/') + "/" + path;
        }

        /// <summary>
        /// True while the shell runs a command through su (root).
        /// </summary>
        private bool _asRoot;

        private string ShellCommand(List<string> command, ref string folder)
        {
            string line = string.Join(" ", command);
            string target = command.Count > 1 ? StoragePath(PhonePath(folder, command.Last())) : null;
            switch (command[0])
            {
                case "cd":
                    folder = PhonePath(folder, command.Last());
                    return target != null && Directory.Exists(target) ? "" : "/system/bin/sh: cd: " + command.Last() + ": No such file or directory\r\n";
                case "mkdir":
                    Directory.CreateDirectory(target);
                    return "";
                case "su":
                    // A rooted phone (rooted.txt in its folder) runs the command after -c as root.
                    if (!File.Exists(Path.Combine(Folder, "rooted.txt")))
                    {
                        return "/system/bin/sh: su: not found\r\n";
                    }
                    _asRoot = true;
                    try
                    {
                        return command.Count > 2 && command[1] == "-c" ? Shell(new List<string> { command[2] }) : "";
                    }
                    finally
                    {
                        _asRoot = false;
                    }
                case "id":
                    return _asRoot ? "uid=0(root) gid=0(root)\r\n" : "uid=2000(shell) gid=2000(shell)\r\n";
                case "cp":
                    string source = StoragePath(PhonePath(folder, command[1]));
                    if (command[1].StartsWith("/data/") && !_asRoot)
                    {
                        return "cp: " + command[1] + ": Permission denied\r\n";
                    }
                    if (source == null || !File.Exists(source) || target == null)
                    {
                        return "cp: " + command[1] + ": No such file or directory\r\n";
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(source, target, true);
                    return "";
                case "rm":
                    if (File.Exists(target))
                    {
                        File.Delete(target);
                    }
                    else if (Directory.Exists(target) && command.Contains("-rf"))
                    {
                        Directory.Delete(target, true);
                    }
                    return "";
                case "mv":
                    string from = StoragePath(PhonePath(folder, command[1]));
                    if (!File.Exists(from))
                    {
                        return "mv: bad '" + command[1] + "': No such file or directory\r\n";
                    }
                    File.Move(from, target);
                    return "";
                case "ls":
                    if (target == null || !Directory.Exists(target))
                    {
                        return "ls: " + command.Last() + ": No such file or directory\r\n";
                    }
                    return command.Contains("-R") ? ListRecursive(command.Last(), target) : List(target);
                case "tar":
                    if (target == null || !File.Exists(target))
                    {
                        return "tar: " + command.Last() + ": No such file or directory\r\n";
                    }
                    var names = new StringBuilder();
                    using (var stream = File.OpenRead(target))
                    {
                        BsdTar.Read(stream, Path.GetDirectoryName(StoragePath(PhonePath(folder, "x"))), name => { if (command[1].Contains("v")) names.Append(name + "\r\n"); });
                    }
                    return names.ToString();
            }
            if (line.StartsWith("pm path "))
            {
                return _installed.ContainsKey(command.Last()) ? "package:" + ApkPath(command.Last()) + "\r\n" : "";
            }
            if (line.StartsWith("pm dump "))
            {
                command = new List<string> { "dumpsys", "package", command.Last() };
                line = string.Join(" ", command);
            }
            if (line.StartsWith("pm list packages"))
            {
                string filter = command.Count > 3 ? command[3] : "";
                return string.Concat(_installed.Keys.Where(p => p.Contains(filter)).Select(p => "package:" + p + "\r\n"));
            }
            if (line.StartsWith("pm clear ") || line.StartsWith("am force-stop "))
            {
                if (_runningPackage == command.Last())
                {
                    _runningPackage = null;
                }
                foreach (var name in Processes.Keys.Where(p => p.Split(':')[0] == command.Last()).ToList())
                {
                    Processes.Remove(name);
                }
                return line.StartsWith("pm clear ") ? "Success\r\n" : "";
            }
            if (line.StartsWith("am start "))
            {
                string component = command.Last();
                string package = component.Split('/')[0];
                if (!_installed.ContainsKey(package))
                {
                    return "Error: Activity class {" + component + "} does not exist.\r\n";
                }
                _runningPackage = package;
                return "Starting: Intent { act=android.intent.action.MAIN cat=[android.intent.category.LAUNCHER] cmp=" + component + " }\r\n";
            }
            if (line.StartsWith("dumpsys package "))
            {
                string version;
                if (!_installed.TryGetValue(command.Last(), out version))
                {
                    return "Unable to find package: " + command.Last() + "\r\n";
                }
                return "Activity Resolver Table:\r\n\r\nPackages:\r\n  Package [" + command.Last() + "]:\r\n    versionName=" + version + "\r\n";
            }
            if (line == "ps -A -o RSS,NAME")
            {
                return "     RSS NAME\r\n" + string.Concat(Processes.Select(p => p.Value.ToString().PadLeft(8) + " " + p.Key + "\r\n"));
            }
            if (line.StartsWith("input keyevent"))
            {
                return "";
            }
            if (command[0] == "getprop")
            {
                string file = Path.Combine(Folder, "getprop.txt");
                var props = (File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                    .Where(p => p.Contains("=")).Select(p => p.Split(new[] { '=' }, 2)).ToList();
                if (command.Count > 1)
                {
                    return (props.FirstOrDefault(p => p[0] == command[1])?[1] ?? "") + "\r\n";
                }
                return string.Concat(props.Select(p => "[" + p[0] + "]: [" + p[1] + "]\r\n"));
            }
            if (line.StartsWith("settings get "))
            {
                // A setting the phone refuses (refused.txt) is off, any other on.
                return (Refused(command.Last()) ? "0" : "1") + "\r\n";
            }
            return "/system/bin/sh: " + command[0] + ": not found\r\n";
        }

        /// <summary>
        /// The names in a folder, one a line, in order.
        /// </summary>
        private static string List(string folder)
        {
            return string.Concat(Directory.GetFileSystemEntries(folder).Select(e => Path.GetFileName(e)).OrderBy(e => e, StringComparer.Ordinal).Select(e => e + "\r\n"));
        }

        /// <summary>
        /// "ls -R": "&lt;dir&gt;:" and its names, then after a blank line each subfolder the same way.
        /// </summary>
        private static string ListRecursive(string phonePath, string folder)
        {
            return phonePath + ":\r\n" + List(folder) + string.Concat(Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => "\r\n" + ListRecursive(phonePath.TrimEnd('/') + "/" + Path.GetFileName(d), d)));
        }

        /// <summary>
        /// True when refused.txt, one name a line, names this permission (READ_SMS) or setting.
        /// </summary>
        private bool Refused(string name)
        {
            string file = Path.Combine(Folder, "refused.txt");
            return File.Exists(file) && File.ReadAllLines(file).Any(p => p.Trim() == name);
        }
        #endregion

        #region flash tool
        /// <summary>
        /// Writes the image files in order and answers as the flash tool prints: the total size
        /// ("MaxSize->"), then the size written after each part ("CurrentSize->").
        /// </summary>
        private string Flash(string workingFolder, List<string> files)
        {
            if (!IsPlugged || !InDownloadMode)
            {
                return null;
            }
            var paths = files.Select(f => Path.Combine(workingFolder, f.Replace('\\', Path.DirectorySeparatorChar))).ToList();
            var missing = paths.FirstOrDefault(p => !File.Exists(p));
            if (missing != null)
            {
                return "Can't open " + missing + "\r\n";
            }
            long total = paths.Sum(p => new FileInfo(p).Length);
            var answer = new StringBuilder("MaxSize->" + total + "\r\n");
            long written = 0;
            foreach (string path in paths)
            {
                written += new FileInfo(path).Length;
                lock (_lock)
                {
                    FlashedFiles.Add(Path.GetFileName(path) + " " + new FileInfo(path).Length);
                }
                answer.Append("CurrentSize->" + written + "\r\n");
            }
            return answer.ToString();
        }
        #endregion

        #region helper app web socket
        /// <summary>
        /// Sends a text frame to every program connected to the helper app's web socket.
        /// </summary>
        public void SendToPc(string text)
        {
            byte[] payload = Encoding.UTF8.GetBytes(text);
            var frame = new List<byte> { 0x81 };
            if (payload.Length < 126)
            {
                frame.Add((byte)payload.Length);
            }
            else
            {
                frame.Add(126);
                frame.Add((byte)(payload.Length >> 8));
                frame.Add((byte)payload.Length);
            }
            frame.AddRange(payload);
            lock (_lock)
            {
                foreach (var socket in _sockets)
                {
                    socket.Write(frame.ToArray(), 0, frame.Count);
                }
            }
        }

        private void AcceptSockets(TcpListener listener, int phonePort)
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    if (phonePort == CleanSocketPort)
                    {
                        new Thread(() => ServeCleanSocket(client)) { IsBackground = true }.Start();
                        continue;
                    }
                    new Thread(() => ServeSocket(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Answers the web socket handshake while the app runs, then reads the program's frames
        /// (masked, as clients send them) until it closes.
        /// </summary>
        private void ServeSocket(TcpClient client)
        {
            var stream = client.GetStream();
            try
            {
                string request = "";
                while (!request.EndsWith("\r\n\r\n"))
                {
                    int b = stream.ReadByte();
                    if (b < 0)
                    {
                        return;
                    }
                    request += (char)b;
                }
                var key = request.Split(new[] { "\r\n" }, StringSplitOptions.None)
                    .FirstOrDefault(l => l.StartsWith("Sec-WebSocket-Key:", StringComparison.OrdinalIgnoreCase));
                if (key == null || RunningPackage == null)
                {
                    client.Close();
                    return;
                }
                string accept;
                using (var sha1 = System.Security.Cryptography.SHA1.Create())
                {
                    accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(key.Substring(18).Trim() + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                }
                byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
                stream.Write(answer, 0, answer.Length);
                lock (_lock)
                {
                    _sockets.Add(stream);
                }
                while (true)
                {
                    int opcode = stream.ReadByte() & 0x0F;
                    int length = stream.ReadByte() & 0x7F;
                    if (length == 126)
                    {
                        length = (stream.ReadByte() << 8) | stream.ReadByte();
                    }
                    var mask = ReadBytes(stream, 4);
                    var payload = ReadBytes(stream, length);
                    for (int i = 0; i < payload.Length; i++)
                    {
                        payload[i] ^= mask[i % 4];
                    }
                    if (opcode == 8)
                    {
                        break;
                    }
                    if (opcode == 1)
                    {
                        lock (_lock)
                        {
                            SocketLog.Add(Encoding.UTF8.GetString(payload));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (_lock)
                {
                    _sockets.Remove(stream);
                }
                client.Close();
            }
        }

        /// <summary>
        /// Answers one scan request line, {scan: "trash", fileTypes} or {scan: "bigfile", minSize},
        /// with one line {path, size, fileType} for each file of the shared storage that matches,
        /// then closes.
        /// </summary>
        private void ServeCleanSocket(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var request = JObject.Parse(new StreamReader(stream, Encoding.UTF8).ReadLine());
                    var writer = new StreamWriter(stream, new UTF8Encoding(false));
                    bool trash = (string)request["scan"] == "trash";
                    var types = trash ? request["fileTypes"].Select(t => ((string)t).ToLowerInvariant()).ToList() : new List<string>();
                    foreach (var file in SharedFiles())
                    {
                        var parts = SharedPath(file).ToLowerInvariant().Split('/');
                        bool match = trash
                            ? types.Contains(file.Extension.TrimStart('.').ToLowerInvariant()) || parts.Take(parts.Length - 1).Any(types.Contains)
                            : file.Length >= (long)request["minSize"];
                        if (match)
                        {
                            writer.WriteLine(new JObject { ["path"] = SharedPath(file), ["size"] = file.Length, ["fileType"] = trash ? "2" : "1" }.ToString(Newtonsoft.Json.Formatting.None));
                        }
                    }
                    writer.Flush();
                }
                catch (Exception)
                {
                }
            }
        }

        private IEnumerable<FileInfo> SharedFiles()
        {
            var folder = new DirectoryInfo(Path.Combine(Folder, "sdcard"));
            return folder.Exists ? folder.GetFiles("*", SearchOption.AllDirectories).OrderBy(f => f.FullName) : Enumerable.Empty<FileInfo>();
        }

        private string SharedPath(FileInfo file)
        {
            return "/sdcard/" + file.FullName.Substring(Path.Combine(Folder, "sdcard").Length + 1).Replace('\\', '/');
        }

        private static byte[] ReadBytes(Stream stream, int count)
        {
            var data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(data, read, count - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException();
                }
                read += n;
            }
            return data;
        }
        #endregion

        #region helper app
        private void ServeApp(HttpListenerContext context)
        {
            byte[] data;
            using (var content = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(content);
                data = content.ToArray();
            }
            string body = Encoding.UTF8.GetString(data);
            switch (context.Request.Url.AbsolutePath)
            {
                case "/file/upload":
                    // A contact's picture (no path) waits in contacts/ under its name until a contact is saved with it.
                    string headImage = context.Request.QueryString["fileType"] == "contactHeadImage" ? "contacts/" + Path.GetFileName(context.Request.QueryString["fileName"]) : null;
                    if (headImage != null && data.Length <= FreeSpace)
                    {
                        Directory.CreateDirectory(Path.Combine(Folder, "contacts"));
                        File.WriteAllBytes(Path.Combine(Folder, headImage), data);
                        ReplyText(context, new JObject { ["name"] = Path.GetFileName(headImage), ["filePath"] = headImage, ["size"] = data.Length, ["createTime"] = Milliseconds(DateTime.Now) }.ToString());
                        return;
                    }
                    Reply(context, 200, Encoding.UTF8.GetBytes(headImage != null ? "0002" : Store(context.Request.QueryString["path"], data)));
                    return;
                case "/restore/info":
                    string answer = data.Length > FreeSpace ? "0002" : "0000";
                    if (answer == "0000")
                    {
                        lock (_lock)
                        {
                            RestoredData.Add(new KeyValuePair<string, byte[]>(context.Request.QueryString["category"], data));
                            Insert(ProtoRead(data));
                        }
                    }
                    Reply(context, 200, Encoding.UTF8.GetBytes(answer));
                    return;
                case "/wifi/insert":
                    lock (_lock)
                    {
                        string wifiFile = Path.Combine(Folder, "wifi.json");
                        var networks = File.Exists(wifiFile) ? JArray.Parse(File.ReadAllText(wifiFile)) : new JArray();
                        networks.Add(JObject.Parse(body));
                        File.WriteAllText(wifiFile, networks.ToString());
                    }
                    Reply(context, 200, Encoding.UTF8.GetBytes("0000"));
                    return;
                case "/whats/appbackup":
                    string backupFile = StoragePath(WhatsAppData + context.Request.QueryString["path"]);
                    Reply(context, backupFile != null && File.Exists(backupFile) ? 200 : 404, backupFile != null && File.Exists(backupFile) ? File.ReadAllBytes(backupFile) : new byte[0]);
                    return;
                case "/deviceinfo":
                    ReplyDeviceInfo(context);
                    return;
                case "/contact/list":
                    ReplyPage(context, "contacts.json", body);
                    return;
                case "/callog/list":
                    ReplyPage(context, "calllog.json", body);
                    return;
                case "/sim/contact":
                    ReplySimContacts(context);
                    return;
                case "/contact/head/img":
                    ReplyFile(context, Path.Combine("contacts", context.Request.QueryString["key"] + ".jpg"));
                    return;
                case "/video/album":
                    ReplyAlbums(context, "video");
                    return;
                case "/video/list":
                    ReplyAlbumFiles(context, "video", body);
                    return;
                case "/download":
                    ReplyFile(context, context.Request.QueryString["key"]);
                    return;
                case "/thumbnail":
                    // The picture the phone keeps for a file of its storage: a photo is its own; the
                    // phone can't draw a video's frame here, so that lies in thumbnails/ as <name>.jpg.
                    string shown = StoragePath(context.Request.QueryString["key"]) ?? "";
                    ReplyFile(context, File.Exists(shown) && Kind(new FileInfo(shown)) == "photo" ? shown : Path.Combine("thumbnails", Path.GetFileName(shown) + ".jpg"));
                    return;
                case "/backup/app":
                    ReplyApps(context, body);
                    return;
                case "/backup/apk":
                    ReplyApks(context);
                    return;
                case "/permission":
                    bool available = !JObject.Parse(body)["permissions"].Any(p => Refused((string)p["id"]));
                    Reply(context, 200, Encoding.UTF8.GetBytes(new JObject { ["available"] = available }.ToString()));
                    return;
                case "/backup/contact":
                    Reply(context, 200, BackupContacts());
                    return;
                case "/backup/message":
                    Reply(context, 200, BackupMessages());
                    return;
                case "/backup/call/log":
                    Reply(context, 200, BackupCallLog());
                    return;
                case "/backup/calendar":
                    Reply(context, 200, BackupCalendars());
                    return;
                case "/backup/photo":
                    Reply(context, 200, BackupPhotos());
                    return;
                case "/backup/video":
                case "/backup/audio":
                case "/backup/ringtone":
                    Reply(context, 200, BackupMedia(context.Request.Url.AbsolutePath.Substring(8)));
                    return;
                case "/backup/document":
                case "/backup/book":
                case "/backup/zip":
                    Reply(context, 200, BackupDocuments(context.Request.Url.AbsolutePath.Substring(8)));
                    return;
                case "/backup/files":
                    Reply(context, 200, BackupFiles((string)JObject.Parse(body)["parentId"]));
                    return;
                case "/files/list":
                    Reply(context, 200, BackupFiles((string)JObject.Parse(body)["path"]));
                    return;
                case "/files/delete":
                    lock (_lock)
                    {
                        ReplyText(context, JArray.Parse(body).Select(p => StoragePath((string)p)).Count(DeletePath) > 0 ? "0000" : "0001");
                    }
                    return;
                case "/files/rename":
                    string from = StoragePath((string)JObject.Parse(body)["path"]), to = StoragePath((string)JObject.Parse(body)["newPath"]);
                    bool folder = from != null && Directory.Exists(from);
                    if (to != null && (folder || File.Exists(from)) && !File.Exists(to) && !Directory.Exists(to))
                    {
                        if (folder)
                        {
                            Directory.Move(from, to);
                        }
                        else
                        {
                            File.Move(from, to);
                        }
                    }
                    ReplyText(context, to != null && (File.Exists(to) || Directory.Exists(to)) ? "0000" : "0001");
                    return;
                case "/files/create/folder":
                    string created = StoragePath((string)JObject.Parse(body)["path"]);
                    ReplyText(context, created != null && Directory.CreateDirectory(created).Exists ? "0000" : "0001");
                    return;
                case "/media/scan":
                    string scanned = StoragePath((string)JObject.Parse(body)["path"]);
                    ReplyText(context, scanned != null && (Directory.Exists(scanned) || File.Exists(scanned)) ? "0000" : "0001");
                    return;
                case "/photo/album/create":
                    string album = (string)JObject.Parse(body)["albumName"];
                    Directory.CreateDirectory(StoragePath("/sdcard/" + album));
                    ReplyText(context, new JObject { ["albumId"] = "/sdcard/" + album, ["albumName"] = album }.ToString());
                    return;
                case "/photo/del":
                case "/video/del":
                case "/audio/delete":
                    string kind = context.Request.Url.AbsolutePath.Split('/')[1];
                    var ids = JObject.Parse(body)["del" + char.ToUpper(kind[0]) + kind.Substring(1) + "Data"].Select(p => (string)p["id"]);
                    lock (_lock)
                    {
                        var files = Numbered(kind);
                        ReplyText(context, new JArray(ids.Where(i => int.TryParse(i, out int n) && n >= 1 && n <= files.Count && DeletePath(files[n - 1].FullName))).ToString());
                    }
                    return;
                case "/sms/del":
                    ReplyText(context, Remove("sms.json", JObject.Parse(body).Properties().Select(p => p.Name.Split(':')[0])));
                    return;
                case "/contact/del":
                    ReplyText(context, Remove("contacts.json", JObject.Parse(body)["delContact"].Select(p => (string)p["id"])));
                    return;
                case "/callog/del":
                    ReplyText(context, Remove("calllog.json", JObject.Parse(body)["delCalllog"].Select(p => (string)p["id"])));
                    return;
                case "/calendar/event/del":
                    var events = JObject.Parse(body)["delCalendar"].Select(p => (string)p["id"]).ToList();
                    lock (_lock)
                    {
                        var calendars = ReadJson("calendar.json");
                        var deleted = calendars.SelectMany(c => c["events"] ?? new JArray()).Where(e => events.Contains((string)e["id"])).ToList();
                        deleted.ForEach(e => e.Remove());
                        WriteJson("calendar.json", calendars);
                        ReplyText(context, new JArray(deleted.Select(e => (string)e["id"])).ToString());
                    }
                    return;
                case "/contact/insert":
                case "/contact/upate":
                    ReplyText(context, SaveContact(JObject.Parse(body), context.Request.Url.AbsolutePath == "/contact/insert"));
                    return;
                case "/calendar/event/insert":
                case "/calendar/event/update":
                    ReplyText(context, SaveEvent(JObject.Parse(body), context.Request.Url.AbsolutePath == "/calendar/event/insert"));
                    return;
                case "/clean/file":
                    string path = (string)JObject.Parse(body)["path"];
                    var file = SharedFiles().FirstOrDefault(f => SharedPath(f) == path);
                    file?.Delete();
                    Reply(context, 200, Encoding.UTF8.GetBytes(file != null ? "true" : "false"));
                    return;
            }
            Reply(context, 404, new byte[0]);
        }

        /// <summary>
        /// Writes an uploaded file at its phone path: "0000", or "0002" when it does not fit in
        /// FreeSpace, "0003" for a path outside the phone's storage.
        /// </summary>
        private string Store(string phonePath, byte[] data)
        {
            string path = StoragePath(phonePath);
            if (path == null)
            {
                return "0003";
            }
            if (data.Length > FreeSpace)
            {
                return "0002";
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            return "0000";
        }

        /// <summary>
        /// The file in the phone folder for a phone path: /data/... as it is, shared storage
        /// (/sdcard/..., /storage/emulated/0/... or a relative path) under sdcard, its names in any case;
        /// null outside.
        /// </summary>
        public string StoragePath(string phonePath)
        {
            if (string.IsNullOrEmpty(phonePath))
            {
                return null;
            }
            string path = phonePath.Replace('\\', '/');
            foreach (var shared in new[] { "/storage/emulated/0/", "/sdcard/" })
            {
                if (path.StartsWith(shared))
                {
                    path = path.Substring(shared.Length);
                }
            }
            if (!path.StartsWith("/data/"))
            {
                path = "sdcard/" + path.TrimStart('/');
            }
            string full = Path.GetFullPath(Path.Combine(Folder, path.TrimStart('/')));
            string folder = Path.Combine(Path.GetFullPath(Folder), "sdcard");
            if (!full.StartsWith(folder + Path.DirectorySeparatorChar))
            {
                return full.StartsWith(Path.GetFullPath(Folder) + Path.DirectorySeparatorChar) ? full : null;
            }
            // Shared storage ignores case: each name takes the entry's that differs from it in case only.
            foreach (string name in full.Substring(folder.Length + 1).Split(Path.DirectorySeparatorChar))
            {
                string exact = Path.Combine(folder, name);
                folder = File.Exists(exact) || Directory.Exists(exact) || !Directory.Exists(folder) ? exact
                    : Directory.EnumerateFileSystemEntries(folder).FirstOrDefault(e => Path.GetFileName(e).Equals(name, StringComparison.OrdinalIgnoreCase)) ?? exact;
            }
            return full.EndsWith(Path.DirectorySeparatorChar.ToString()) ? folder + Path.DirectorySeparatorChar : folder;
        }

        /// <summary>
        /// Answers a JSON array of package names (no body: all) with an IMBDevice message (protobuf)
        /// holding the installed apps among them: app = 1 {aPackageName = 1, aName = 2, aVersion = 3,
        /// aUrl = 4 (the apk's path), aDownloadUrl = 5, aSize = 6 (the apk's), aThumbnailUrl = 7 (the
        /// icon's path, which /thumbnail serves)}.
        /// </summary>
        private void ReplyApps(HttpListenerContext context, string body)
        {
            string path = Path.Combine(Folder, "apps.json");
            var wanted = body.Length > 0 ? JArray.Parse(body).Select(p => (string)p).ToList() : null;
            var device = new List<byte>();
            foreach (var app in File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray())
            {
                if (wanted == null || wanted.Contains((string)app["packageName"]))
                {
                    string apk = ApkPath((string)app["packageName"]);
                    var message = new List<byte>();
                    ProtoField(message, 1, (string)app["packageName"]);
                    ProtoField(message, 2, (string)app["name"]);
                    ProtoField(message, 3, (string)app["version"]);
                    ProtoField(message, 4, apk);
                    ProtoField(message, 5, "/download?key=" + Uri.EscapeDataString(apk.Substring(1)));
                    ProtoField(message, 6, File.Exists(StoragePath(apk)) ? new FileInfo(StoragePath(apk)).Length : 0);
                    ProtoField(message, 7, apk.Replace("base.apk", "icon.png"));
                    ProtoField(device, 1, message.ToArray());
                }
            }
            Reply(context, 200, device.ToArray());
        }

        /// <summary>
        /// Answers with an IMBDevice message listing the .apk files of the shared storage: apk = 2
        /// {dName = 1, dFilePath = 2, dFileSize = 3, dCreateTime = 4, dPackageName = 5, dVersion = 6};
        /// package and version are an apk's first two lines, as for "adb install".
        /// </summary>
        private void ReplyApks(HttpListenerContext context)
        {
            var device = new List<byte>();
            foreach (var file in SharedFiles().Where(f => f.Extension.Equals(".apk", StringComparison.OrdinalIgnoreCase)))
            {
                var lines = File.ReadAllLines(file.FullName);
                var message = new List<byte>();
                ProtoField(message, 1, file.Name);
                ProtoField(message, 2, SharedPath(file));
                ProtoField(message, 3, file.Length);
                ProtoField(message, 4, (long)(file.LastWriteTimeUtc - new DateTime(1970, 1, 1)).TotalMilliseconds);
                ProtoField(message, 5, lines.Length > 0 ? lines[0].Trim() : "");
                ProtoField(message, 6, lines.Length > 1 ? lines[1].Trim() : "");
                ProtoField(device, 2, message.ToArray());
            }
            Reply(context, 200, device.ToArray());
        }

        /// <summary>
        /// Answers with an IMBDevice message holding the SIM card's contacts: contact = 5
        /// {cId = 1, cFullName = 2, cPhoneNumber = 12}, a name or number being {label = 1, value = 2}.
        /// </summary>
        private void ReplySimContacts(HttpListenerContext context)
        {
            string path = Path.Combine(Folder, "sim.json");
            var device = new List<byte>();
            foreach (var contact in File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray())
            {
                var message = new List<byte>();
                ProtoField(message, 1, (long)contact["id"]);
                if (contact["name"] != null)
                {
                    var name = new List<byte>();
                    ProtoField(name, 2, (string)contact["name"]);
                    ProtoField(message, 2, name.ToArray());
                }
                foreach (var number in contact["numbers"] ?? new JArray())
                {
                    var value = new List<byte>();
                    ProtoField(value, 1, (string)number["label"]);
                    ProtoField(value, 2, (string)number["value"]);
                    ProtoField(message, 12, value.ToArray());
                }
                ProtoField(device, 5, message.ToArray());
            }
            Reply(context, 200, device.ToArray());
        }

        private JArray ReadJson(string name)
        {
            string path = Path.Combine(Folder, name);
            return File.Exists(path) ? JArray.Parse(File.ReadAllText(path)) : new JArray();
        }

        private void WriteJson(string name, JArray items)
        {
            File.WriteAllText(Path.Combine(Folder, name), items.ToString());
        }

        private static long NextId(IEnumerable<JToken> items)
        {
            return items.Select(i => (long)i["id"]).DefaultIfEmpty().Max() + 1;
        }

        /// <summary>
        /// Removes the entries of a JSON file whose id is among ids; the ids removed, as a JSON list.
        /// </summary>
        private string Remove(string name, IEnumerable<string> ids)
        {
            lock (_lock)
            {
                var all = ReadJson(name);
                var removed = all.Where(e => ids.Contains((string)e["id"])).ToList();
                removed.ForEach(e => e.Remove());
                if (removed.Count > 0)
                {
                    WriteJson(name, all);
                }
                return new JArray(removed.Select(e => (string)e["id"])).ToString();
            }
        }

        /// <summary>
        /// Deletes a file or folder of the phone folder; false when there is none.
        /// </summary>
        private static bool DeletePath(string path)
        {
            if (path != null && File.Exists(path))
            {
                File.Delete(path);
                return true;
            }
            if (path != null && Directory.Exists(path))
            {
                Directory.Delete(path, true);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The shared storage's files of a kind (photo, video, audio) in the order the backup
        /// answers number them, from 1.
        /// </summary>
        private List<FileInfo> Numbered(string kind)
        {
            var files = SharedFiles().Where(f => Kind(f) == kind);
            return (kind == "photo" ? files.GroupBy(f => f.Directory.Name).SelectMany(a => a) : files).ToList();
        }

        /// <summary>
        /// Adds a contact in the helper app's form ({id, displayname, phoneData, emailData,
        /// headImage, ...}) to contacts.json under a new id, or puts it in place of the one with its
        /// id; a picture uploaded under headImage's name becomes contacts/&lt;id&gt;.jpg. The contact
        /// as saved, or none when no contact has its id.
        /// </summary>
        private string SaveContact(JObject contact, bool insert)
        {
            foreach (var empty in contact.Properties().Where(p => p.Value.Type == JTokenType.Null).ToList())
            {
                empty.Remove();
            }
            lock (_lock)
            {
                var contacts = ReadJson("contacts.json");
                var old = contacts.FirstOrDefault(c => (string)c["id"] == (string)contact["id"]);
                if (insert)
                {
                    contact["id"] = contact["rowContactId"] = NextId(contacts).ToString();
                    contacts.Add(contact);
                }
                else if (old == null)
                {
                    return null;
                }
                else
                {
                    old.Replace(contact);
                }
                string picture = Path.Combine(Folder, "contacts", Path.GetFileName((string)contact["headImage"]?["value"] ?? ""));
                if (File.Exists(picture))
                {
                    File.Copy(picture, Path.Combine(Folder, "contacts", contact["id"] + ".jpg"), true);
                    File.Delete(picture);
                }
                WriteJson("contacts.json", contacts);
                return contact.ToString();
            }
        }

        /// <summary>
        /// Adds an event ({id, calendarId, title, description, location, dtstart, dtend}) under a
        /// new id to its calendar in calendar.json (the first one when none has calendarId), or
        /// changes the event with its id. The event as saved, or none when there is no such
        /// calendar or event.
        /// </summary>
        private string SaveEvent(JObject item, bool insert)
        {
            lock (_lock)
            {
                var calendars = ReadJson("calendar.json");
                var events = calendars.SelectMany(c => c["events"] ?? new JArray()).ToList();
                var calendar = calendars.FirstOrDefault(c => (string)c["id"] == (string)item["calendarId"]) ?? calendars.FirstOrDefault();
                var saved = insert ? new JObject { ["id"] = NextId(events) } : (JObject)events.FirstOrDefault(e => (string)e["id"] == (string)item["id"]);
                if (saved == null || calendar == null)
                {
                    return null;
                }
                saved["title"] = item["title"];
                saved["description"] = item["description"];
                saved["location"] = item["location"];
                saved["start"] = item["dtstart"];
                saved["end"] = item["dtend"];
                if (insert)
                {
                    calendar["events"] = calendar["events"] ?? new JArray();
                    ((JArray)calendar["events"]).Add(saved);
                }
                WriteJson("calendar.json", calendars);
                item["id"] = saved["id"].ToString();
                return item.ToString();
            }
        }

        /// <summary>
        /// deviceinfo.json; where it lists no storage, the phone folder's drive as the phone's
        /// (SDCARD), as the helper app always reports it.
        /// </summary>
        private void ReplyDeviceInfo(HttpListenerContext context)
        {
            string path = Path.Combine(Folder, "deviceinfo.json");
            if (!File.Exists(path))
            {
                Reply(context, 404, new byte[0]);
                return;
            }
            var info = JObject.Parse(File.ReadAllText(path));
            if (info["storageDataList"] == null)
            {
                var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Folder)));
                info["storageDataList"] = new JArray(new JObject
                {
                    ["storageKind"] = "SDCARD",
                    ["rootPath"] = "/storage/emulated/0",
                    ["totalSize"] = drive.TotalSize,
                    ["available"] = Math.Min(drive.AvailableFreeSpace, FreeSpace)
                });
            }
            ReplyText(context, info.ToString());
        }

        /// <summary>
        /// Adds what a restored IMBDevice message holds to the phone's data: its contacts (5) to
        /// contacts.json, messages (3) to sms.json, each calendar's events (4) to calendar.json (a
        /// calendar of that name, else a new one) and calls (6) to calllog.json, each under a new id.
        /// </summary>
        private void Insert(List<KeyValuePair<int, object>> device)
        {
            var contacts = ReadJson("contacts.json");
            foreach (var contact in Messages(device, 5))
            {
                contacts.Add(new JObject
                {
                    ["id"] = NextId(contacts).ToString(),
                    ["displayname"] = new JObject { ["value"] = Text(Messages(contact, 2).FirstOrDefault(), 2) ?? DisplayName(contact) },
                    ["phoneData"] = new JArray(Messages(contact, 12).Select(n => new JObject { ["lable"] = Text(n, 1), ["value"] = Text(n, 2) })),
                    ["emailData"] = new JArray(Messages(contact, 13).Select(n => new JObject { ["lable"] = Text(n, 1), ["value"] = Text(n, 2) }))
                });
            }
            var sms = ReadJson("sms.json");
            foreach (var chat in Messages(device, 3))
            {
                string address = Text(chat, 1) ?? Text(Messages(chat, 6).FirstOrDefault(), 1);
                var thread = sms.FirstOrDefault(m => (string)m["address"] == address);
                long threadId = thread != null ? (long)thread["threadId"] : sms.Select(m => (long)m["threadId"]).DefaultIfEmpty().Max() + 1;
                foreach (var message in Messages(chat, 7))
                {
                    sms.Add(new JObject { ["id"] = NextId(sms), ["threadId"] = threadId, ["address"] = address, ["body"] = Text(message, 5), ["date"] = Number(message, 6), ["type"] = Number(message, 8) });
                }
            }
            var calendars = ReadJson("calendar.json");
            foreach (var account in Messages(device, 4))
            {
                var calendar = calendars.FirstOrDefault(c => (string)c["name"] == Text(account, 1));
                if (calendar == null)
                {
                    calendar = new JObject { ["id"] = NextId(calendars), ["name"] = Text(account, 1), ["accountName"] = Text(account, 4), ["events"] = new JArray() };
                    calendars.Add(calendar);
                }
                calendar["events"] = calendar["events"] ?? new JArray();
                foreach (var item in Messages(account, 2))
                {
                    ((JArray)calendar["events"]).Add(new JObject
                    {
                        ["id"] = NextId(calendars.SelectMany(c => c["events"] ?? new JArray())),
                        ["title"] = Text(item, 1),
                        ["description"] = Text(item, 2),
                        ["start"] = Number(item, 3),
                        ["end"] = Number(item, 4),
                        ["allDay"] = Number(item, 5) == 1,
                        ["location"] = Text(item, 6)
                    });
                }
            }
            var calls = ReadJson("calllog.json");
            foreach (var number in Messages(device, 6))
            {
                foreach (var call in Messages(number, 3))
                {
                    calls.Add(new JObject
                    {
                        ["id"] = NextId(calls).ToString(),
                        ["number"] = Text(call, 1) ?? Text(number, 1),
                        ["cachedname"] = Text(number, 2),
                        ["duration"] = Number(call, 2),
                        ["type"] = Text(call, 5),
                        ["date"] = Number(call, 3)
                    });
                }
            }
            foreach (var data in new[] { "contacts.json", "sms.json", "calendar.json", "calllog.json" }.Zip(new[] { contacts, sms, calendars, calls }, (n, d) => new { n, d }))
            {
                if (data.d.Count > 0)
                {
                    WriteJson(data.n, data.d);
                }
            }
        }

        /// <summary>
        /// The display name a phone makes of a contact's first, middle and last names (3, 4, 5)
        /// when it has no full name; none when it has no name parts.
        /// </summary>
        private static string DisplayName(List<KeyValuePair<int, object>> contact)
        {
            string name = string.Join(" ", new[] { 3, 4, 5 }.Select(n => Text(Messages(contact, n).FirstOrDefault(), 2)).Where(p => !string.IsNullOrEmpty(p)));
            return name.Length == 0 ? null : name;
        }

        /// <summary>
        /// The fields of a protobuf message, in order: number and value (a long for a varint, the
        /// bytes for the rest).
        /// </summary>
        private static List<KeyValuePair<int, object>> ProtoRead(byte[] data)
        {
            var fields = new List<KeyValuePair<int, object>>();
            int at = 0;
            while (at < data.Length)
            {
                ulong key = ProtoReadVarint(data, ref at);
                int size = (int)(key & 7) == 1 ? 8 : (int)(key & 7) == 5 ? 4 : (int)(key & 7) == 2 ? (int)ProtoReadVarint(data, ref at) : -1;
                fields.Add(new KeyValuePair<int, object>((int)(key >> 3), size < 0 ? (object)(long)ProtoReadVarint(data, ref at) : data.Skip(at).Take(size).ToArray()));
                at += Math.Max(size, 0);
            }
            return fields;
        }

        private static ulong ProtoReadVarint(byte[] data, ref int at)
        {
            ulong value = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = data[at++];
                value |= (ulong)(b & 0x7F) << shift;
                if (b < 0x80)
                {
                    return value;
                }
            }
        }

        private static IEnumerable<List<KeyValuePair<int, object>>> Messages(List<KeyValuePair<int, object>> fields, int number)
        {
            return fields.Where(f => f.Key == number && f.Value is byte[]).Select(f => ProtoRead((byte[])f.Value));
        }

        private static string Text(List<KeyValuePair<int, object>> fields, int number)
        {
            var value = fields?.FirstOrDefault(f => f.Key == number && f.Value is byte[]).Value;
            return value == null ? null : Encoding.UTF8.GetString((byte[])value);
        }

        private static long Number(List<KeyValuePair<int, object>> fields, int number)
        {
            return fields.Where(f => f.Key == number && f.Value is long).Select(f => (long)f.Value).FirstOrDefault();
        }

        private static byte[] LabelValue(string label, string value, byte[] data = null)
        {
            var message = new List<byte>();
            ProtoField(message, 1, label);
            ProtoField(message, 2, value);
            if (data != null)
            {
                ProtoField(message, 3, data);
            }
            return message.ToArray();
        }

        /// <summary>
        /// contacts.json as IMBDevice contact = 5 {cId = 1, cFullName = 2, cNickName = 6, cNote = 7,
        /// cCompany = 8, cHeadImage = 11 (contacts/&lt;id&gt;.jpg), cPhoneNumber = 12, cEmail = 13}.
        /// </summary>
        private byte[] BackupContacts()
        {
            var device = new List<byte>();
            foreach (var contact in ReadJson("contacts.json"))
            {
                var message = new List<byte>();
                ProtoField(message, 1, long.Parse((string)contact["id"]));
                ProtoField(message, 2, LabelValue("", (string)contact["displayname"]?["value"]));
                ProtoField(message, 6, LabelValue("", (string)contact["nickname"]?["value"]));
                ProtoField(message, 7, LabelValue("", (string)contact["note"]?["value"]));
                ProtoField(message, 8, LabelValue("", (string)contact["companyName"]?["value"]));
                string picture = Path.Combine(Folder, "contacts", (string)contact["id"] + ".jpg");
                ProtoField(message, 11, LabelValue("", "", File.Exists(picture) ? File.ReadAllBytes(picture) : new byte[0]));
                foreach (var number in contact["phoneData"] ?? new JArray())
                {
                    ProtoField(message, 12, LabelValue((string)number["lable"], (string)number["value"]));
                }
                foreach (var email in contact["emailData"] ?? new JArray())
                {
                    ProtoField(message, 13, LabelValue((string)email["lable"], (string)email["value"]));
                }
                ProtoField(device, 5, message.ToArray());
            }
            return device.ToArray();
        }

        /// <summary>
        /// sms.json ({id, threadId, address, body, date, type: 1 received, 2 sent}) as IMBDevice
        /// smsChat = 3, one a thread: {cName = 1 address, cLastName = 2 last text, cDate = 3,
        /// cMessageCount = 4, chatPhone = 6, smsMessage = 7 {mId = 3, mChatId = 4, mName = 5 text,
        /// mDate = 6, mKindType = 8}, cId = 8}.
        /// </summary>
        private byte[] BackupMessages()
        {
            var device = new List<byte>();
            foreach (var thread in ReadJson("sms.json").GroupBy(m => (long)m["threadId"]))
            {
                var messages = thread.OrderBy(m => (long)m["date"]).ToList();
                var chat = new List<byte>();
                ProtoField(chat, 1, (string)messages[0]["address"]);
                ProtoField(chat, 2, (string)messages.Last()["body"]);
                ProtoField(chat, 3, (long)messages.Last()["date"]);
                ProtoField(chat, 4, messages.Count);
                var phone = new List<byte>();
                ProtoField(phone, 1, (string)messages[0]["address"]);
                ProtoField(chat, 6, phone.ToArray());
                foreach (var sms in messages)
                {
                    var message = new List<byte>();
                    ProtoField(message, 3, (long)sms["id"]);
                    ProtoField(message, 4, thread.Key);
                    ProtoField(message, 5, (string)sms["body"]);
                    ProtoField(message, 6, (long)sms["date"]);
                    ProtoField(message, 8, (long)sms["type"]);
                    ProtoField(chat, 7, message.ToArray());
                }
                ProtoField(chat, 8, thread.Key);
                ProtoField(device, 3, chat.ToArray());
            }
            return device.ToArray();
        }

        /// <summary>
        /// calllog.json as IMBDevice callContact = 6, one a number: {ccPhoneNumber = 1, ccName = 2,
        /// history = 3 {hPhoneNumber = 1, hDuration = 2, hDate = 3, hType = 5, hId = 6}}.
        /// </summary>
        private byte[] BackupCallLog()
        {
            var device = new List<byte>();
            foreach (var number in ReadJson("calllog.json").GroupBy(c => (string)c["number"]))
            {
                var contact = new List<byte>();
                ProtoField(contact, 1, number.Key);
                ProtoField(contact, 2, (string)number.First()["cachedname"] ?? number.Key);
                foreach (var call in number)
                {
                    var history = new List<byte>();
                    ProtoField(history, 1, number.Key);
                    ProtoField(history, 2, (long)call["duration"]);
                    ProtoField(history, 3, (long)call["date"]);
                    ProtoField(history, 5, (string)call["type"]);
                    ProtoField(history, 6, long.Parse((string)call["id"]));
                    ProtoField(contact, 3, history.ToArray());
                }
                ProtoField(device, 6, contact.ToArray());
            }
            return device.ToArray();
        }

        /// <summary>
        /// calendar.json ({id, name, accountName, events: [{id, title, description, start, end,
        /// allDay, location}]}) as IMBDevice account = 4 {caName = 1, event = 2 {eName = 1,
        /// eDescription = 2, eStartTime = 3, eEndTime = 4, eAllDay = 5, eLocation = 6, eId = 7},
        /// caId = 3, caAccountName = 4}.
        /// </summary>
        private byte[] BackupCalendars()
        {
            var device = new List<byte>();
            foreach (var calendar in ReadJson("calendar.json"))
            {
                var account = new List<byte>();
                ProtoField(account, 1, (string)calendar["name"]);
                foreach (var item in calendar["events"] ?? new JArray())
                {
                    var message = new List<byte>();
                    ProtoField(message, 1, (string)item["title"]);
                    ProtoField(message, 2, (string)item["description"]);
                    ProtoField(message, 3, (long)item["start"]);
                    ProtoField(message, 4, (long)item["end"]);
                    ProtoField(message, 5, (bool?)item["allDay"] == true ? 1 : 0);
                    ProtoField(message, 6, (string)item["location"]);
                    ProtoField(message, 7, (long)item["id"]);
                    ProtoField(account, 2, message.ToArray());
                }
                ProtoField(account, 3, (long)calendar["id"]);
                ProtoField(account, 4, (string)calendar["accountName"]);
                ProtoField(device, 4, account.ToArray());
            }
            return device.ToArray();
        }

        /// <summary>
        /// The kind of a file of the shared storage, by its extension (and audio under Ringtones
        /// being a ringtone): photo, video, audio, ringtone, document, book, zip or null.
        /// </summary>
        private string Kind(FileInfo file)
        {
            string extension = file.Extension.TrimStart('.').ToLowerInvariant();
            var kinds = new Dictionary<string, string[]>
            {
                ["photo"] = new[] { "jpg", "jpeg", "png", "gif", "bmp", "webp", "heic" },
                ["video"] = new[] { "mp4", "3gp", "mkv", "avi", "mov", "webm" },
                ["audio"] = new[] { "mp3", "m4a", "aac", "wav", "ogg", "flac", "amr" },
                ["document"] = new[] { "doc", "docx", "xls", "xlsx", "ppt", "pptx", "pdf", "txt" },
                ["book"] = new[] { "epub", "mobi", "azw", "azw3", "fb2" },
                ["zip"] = new[] { "zip", "rar", "7z", "tar", "gz" }
            };
            string kind = kinds.FirstOrDefault(k => k.Value.Contains(extension)).Key;
            return kind == "audio" && SharedPath(file).StartsWith("/sdcard/Ringtones/") ? "ringtone" : kind;
        }

        private static long Milliseconds(DateTime time)
        {
            return (long)(time.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds;
        }

        /// <summary>
        /// The photos of the shared storage as IMBDevice album = 8, one a folder: {aName = 1,
        /// photo = 2 {pName = 1, pUrl = 2, pDownloadUrl = 3, pSize = 4, pId = 5 {idInt = 1},
        /// pCreateTime = 9}}; the download URLs (here and below) are /download?key=<the file's path in
        /// the phone folder>.
        /// </summary>
        private byte[] BackupPhotos()
        {
            var device = new List<byte>();
            int id = 0;
            foreach (var album in SharedFiles().Where(f => Kind(f) == "photo").GroupBy(f => f.Directory.Name))
            {
                var message = new List<byte>();
                ProtoField(message, 1, album.Key);
                foreach (var file in album)
                {
                    var photo = new List<byte>();
                    ProtoField(photo, 1, file.Name);
                    ProtoField(photo, 2, SharedPath(file));
                    ProtoField(photo, 3, "/download?key=" + Uri.EscapeDataString(SharedPath(file).Substring(1)));
                    ProtoField(photo, 4, file.Length);
                    var photoId = new List<byte>();
                    ProtoField(photoId, 1, ++id);
                    ProtoField(photo, 5, photoId.ToArray());
                    ProtoField(photo, 9, Milliseconds(file.LastWriteTime));
                    ProtoField(message, 2, photo.ToArray());
                }
                ProtoField(device, 8, message.ToArray());
            }
            return device.ToArray();
        }

        /// <summary>
        /// The shared storage's files of a kind (video, audio, ringtone) as IMBDevice video = 11,
        /// audio = 9 or ringtone = 10: {mName = 1, mUrl = 2, mDownloadUrl = 3, mSize = 4, mId = 6,
        /// mAlbum = 9 its folder, mCreateTime = 10}.
        /// </summary>
        private byte[] BackupMedia(string kind)
        {
            var device = new List<byte>();
            int id = 0;
            foreach (var file in SharedFiles().Where(f => Kind(f) == kind))
            {
                var message = new List<byte>();
                ProtoField(message, 1, file.Name);
                ProtoField(message, 2, SharedPath(file));
                ProtoField(message, 3, "/download?key=" + Uri.EscapeDataString(SharedPath(file).Substring(1)));
                ProtoField(message, 4, file.Length);
                ProtoField(message, 6, ++id);
                ProtoField(message, 9, file.Directory.Name);
                ProtoField(message, 10, Milliseconds(file.LastWriteTime));
                ProtoField(device, kind == "video" ? 11 : kind == "audio" ? 9 : 10, message.ToArray());
            }
            return device.ToArray();
        }

        /// <summary>
        /// The shared storage's files of a kind (document, book, zip) as IMBDevice document = 12,
        /// book = 13 or zipped = 14: {dName = 1, dFilePath = 2, dFileSize = 3, dCreateTime = 4,
        /// dDownloadUrl = 8}.
        /// </summary>
        private byte[] BackupDocuments(string kind)
        {
            var device = new List<byte>();
            foreach (var file in SharedFiles().Where(f => Kind(f) == kind))
            {
                var message = new List<byte>();
                ProtoField(message, 1, file.Name);
                ProtoField(message, 2, SharedPath(file));
                ProtoField(message, 3, file.Length);
                ProtoField(message, 4, Milliseconds(file.LastWriteTime));
                ProtoField(message, 8, "/download?key=" + Uri.EscapeDataString(SharedPath(file).Substring(1)));
                ProtoField(device, kind == "document" ? 12 : kind == "book" ? 13 : 14, message.ToArray());
            }
            return device.ToArray();
        }

        /// <summary>
        /// The entries of one folder of the shared storage as IMBDevice files = 7: {fName = 1,
        /// fPath = 2, fParentName = 3 (the folder's path), fSize = 4, fDateTime = 5, fDownloadUrl = 8
        /// (a file's), fFormat = 9 (0 a folder, 1 a file)}.
        /// </summary>
        private byte[] BackupFiles(string parent)
        {
            var device = new List<byte>();
            string path = StoragePath(parent.TrimEnd('/') + "/x");
            var folder = path == null ? null : new DirectoryInfo(Path.GetDirectoryName(path));
            foreach (var entry in folder != null && folder.Exists ? folder.GetFileSystemInfos().OrderBy(e => e.Name) : Enumerable.Empty<FileSystemInfo>())
            {
                var message = new List<byte>();
                ProtoField(message, 1, entry.Name);
                ProtoField(message, 2, parent.TrimEnd('/') + "/" + entry.Name);
                ProtoField(message, 3, parent.TrimEnd('/'));
                ProtoField(message, 4, (entry as FileInfo)?.Length ?? 0);
                ProtoField(message, 5, Milliseconds(entry.LastWriteTime));
                if (entry is FileInfo)
                {
                    ProtoField(message, 8, "/download?key=" + Uri.EscapeDataString(entry.FullName.Substring(Path.GetFullPath(Folder).Length + 1).Replace('\\', '/')));
                }
                ProtoField(message, 9, entry is FileInfo ? 1 : 0);
                ProtoField(device, 7, message.ToArray());
            }
            return device.ToArray();
        }

        private static void ProtoField(List<byte> buffer, int field, string value)
        {
            ProtoField(buffer, field, Encoding.UTF8.GetBytes(value ?? ""));
        }

        private static void ProtoField(List<byte> buffer, int field, byte[] value)
        {
            ProtoVarint(buffer, (ulong)(field << 3 | 2));
            ProtoVarint(buffer, (ulong)value.Length);
            buffer.AddRange(value);
        }

        private static void ProtoField(List<byte> buffer, int field, long value)
        {
            ProtoVarint(buffer, (ulong)(field << 3));
            ProtoVarint(buffer, (ulong)value);
        }

        private static void ProtoVarint(List<byte> buffer, ulong value)
        {
            while (value >= 0x80)
            {
                buffer.Add((byte)(value | 0x80));
                value >>= 7;
            }
            buffer.Add((byte)value);
        }

        private void ReplyAlbums(HttpListenerContext context, string kind)
        {
            var folder = new DirectoryInfo(Path.Combine(Folder, kind));
            var albums = new JArray();
            if (folder.Exists)
            {
                foreach (var album in folder.GetDirectories().OrderBy(d => d.Name))
                {
                    albums.Add(new JObject { ["id"] = album.Name, ["name"] = album.Name, ["count"] = album.GetFiles().Length });
                }
            }
            Reply(context, 200, Encoding.UTF8.GetBytes(albums.ToString()));
        }

        /// <summary>
        /// Answers an {albumId, start, count} request with {list}; each file's downloadUrl is its
        /// path in the phone folder.
        /// </summary>
        private void ReplyAlbumFiles(HttpListenerContext context, string kind, string body)
        {
            var request = JObject.Parse(body);
            var album = new DirectoryInfo(Path.Combine(Folder, kind, (string)request["albumId"]));
            var list = new JArray();
            if (album.Exists)
            {
                foreach (var file in album.GetFiles().OrderBy(f => f.Name).Skip((int)request["start"]).Take((int)request["count"]))
                {
                    string key = kind + "/" + album.Name + "/" + file.Name;
                    list.Add(new JObject { ["id"] = key, ["name"] = file.Name, ["size"] = file.Length, ["downloadUrl"] = key });
                }
            }
            Reply(context, 200, Encoding.UTF8.GetBytes(new JObject { ["list"] = list }.ToString()));
        }

        private void ReplyFile(HttpListenerContext context, string name)
        {
            string path = Path.GetFullPath(Path.Combine(Folder, name ?? ""));
            if (!path.StartsWith(Path.GetFullPath(Folder)))
            {
                Reply(context, 404, new byte[0]);
                return;
            }
            Reply(context, File.Exists(path) ? 200 : 404, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
        }

        /// <summary>
        /// Answers a {start, count} request with {start, list}: start is where the next page
        /// begins, -1 after the last.
        /// </summary>
        private void ReplyPage(HttpListenerContext context, string name, string body)
        {
            string path = Path.Combine(Folder, name);
            if (!File.Exists(path))
            {
                Reply(context, 404, new byte[0]);
                return;
            }
            var request = JObject.Parse(body);
            int start = (int)request["start"];
            int count = (int)request["count"];
            var all = JArray.Parse(File.ReadAllText(path));
            int next = start + count < all.Count ? start + count : -1;
            var page = new JObject
            {
                ["start"] = next,
                ["list"] = new JArray(all.Skip(start).Take(count))
            };
            Reply(context, 200, Encoding.UTF8.GetBytes(page.ToString()));
        }

        /// <summary>
        /// A command's answer; none (another phone's command) is 404, so adb asks the next phone.
        /// </summary>
        private static void ReplyText(HttpListenerContext context, string answer)
        {
            Reply(context, answer == null ? 404 : 200, Encoding.UTF8.GetBytes(answer ?? ""));
        }

        private static void Reply(HttpListenerContext context, int status, byte[] data)
        {
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }
        #endregion
    }
}
