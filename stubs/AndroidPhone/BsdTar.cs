// Stands in for bsdtar.exe (shipped beside the program) when this program is copied under that
// name: "c[v]f <archive> <names...>" or "c[v]f <archive> -T <list file>", "x[v]f <archive>" and
// "tf <archive>", in the current folder, over SharpZipLib's tar. Verbose lines are "a <name>" and
// "x <name>", as bsdtar prints them. The emulated phone reads and writes its tars with the same code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Tar;

namespace AndroidPhone
{
    public static class BsdTar
    {
        public static string Run(string[] args, string folder)
        {
            var output = new StringBuilder();
            try
            {
                string mode = args.Length > 1 ? args[0] : "";
                bool verbose = mode.Contains("v");
                string archive = Path.Combine(folder, args[1].Replace('\\', '/'));
                if (mode.StartsWith("c"))
                {
                    var names = args.Length > 3 && args[2] == "-T" ? File.ReadAllLines(Path.Combine(folder, args[3])).Where(n => n.Length > 0) : args.Skip(2);
                    using (var stream = File.Create(archive))
                    {
                        Write(stream, folder, names, name => { if (verbose) output.Append("a " + name + "\r\n"); });
                    }
                }
                else if (mode.StartsWith("x") || mode.StartsWith("t"))
                {
                    using (var stream = File.OpenRead(archive))
                    {
                        Read(stream, mode.StartsWith("x") ? folder : null, name => { if (verbose || mode.StartsWith("t")) output.Append((mode.StartsWith("x") ? "x " : "") + name + "\r\n"); });
                    }
                }
                else
                {
                    return "bsdtar: Must specify one of -c, -r, -t, -u, -x\r\n";
                }
            }
            catch (Exception ex)
            {
                output.Append("bsdtar: " + ex.Message + "\r\nbsdtar: Error exit delayed from previous errors.\r\n");
            }
            return output.ToString();
        }

        /// <summary>
        /// Writes a tar of the named files and folders (folders with all they hold), named as
        /// given, relative to folder.
        /// </summary>
        public static void Write(Stream stream, string folder, IEnumerable<string> names, Action<string> added)
        {
            using (var tar = new TarOutputStream(stream, Encoding.UTF8) { IsStreamOwner = false })
            {
                foreach (string given in names)
                {
                    string name = given.Replace('\\', '/');
                    name = name.StartsWith("./") ? name.Substring(2) : name;
                    string path = Path.Combine(folder, name);
                    var entries = Directory.Exists(path)
                        ? new[] { path }.Concat(Directory.GetFileSystemEntries(path, "*", SearchOption.AllDirectories).OrderBy(p => p))
                        : new[] { path };
                    foreach (string entryPath in entries)
                    {
                        string entryName = (name.TrimEnd('/') + entryPath.Substring(path.Length).Replace('\\', '/')).TrimStart('/');
                        bool isFolder = Directory.Exists(entryPath);
                        var entry = TarEntry.CreateTarEntry(isFolder ? entryName + "/" : entryName);
                        entry.TarHeader.TypeFlag = isFolder ? TarHeader.LF_DIR : TarHeader.LF_NORMAL;
                        entry.Size = isFolder ? 0 : new FileInfo(entryPath).Length;
                        entry.ModTime = File.GetLastWriteTimeUtc(entryPath);
                        tar.PutNextEntry(entry);
                        if (!isFolder)
                        {
                            using (var file = File.OpenRead(entryPath))
                            {
                                file.CopyTo(tar);
                            }
                        }
                        tar.CloseEntry();
                        added(entryName);
                    }
                }
            }
        }

        /// <summary>
        /// Reads a tar, naming each entry; with a folder, extracts it there (a name may map the
        /// entry's name to another path under the folder, or to null to skip it).
        /// </summary>
        public static void Read(Stream stream, string folder, Action<string> read, Func<string, string> place = null)
        {
            using (var tar = new TarInputStream(stream, Encoding.UTF8) { IsStreamOwner = false })
            {
                TarEntry entry;
                while ((entry = tar.GetNextEntry()) != null)
                {
                    string name = entry.Name.TrimEnd('/');
                    string relative = place == null ? name : place(name);
                    if (folder != null && relative != null)
                    {
                        string path = Path.Combine(folder, relative);
                        if (entry.IsDirectory)
                        {
                            Directory.CreateDirectory(path);
                        }
                        else
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(path));
                            using (var file = File.Create(path))
                            {
                                tar.CopyEntryContents(file);
                            }
                        }
                    }
                    read(name);
                }
            }
        }
    }
}
