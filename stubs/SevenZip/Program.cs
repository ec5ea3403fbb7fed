// Stands in for 7-Zip's command-line program (7z.exe) with the commands the program gives it:
//   x <archive> -o<folder> ...   extract
//   a <archive> <folder>\* ...   pack the folder's content, the type following the extension
//   t <archive> ...              test every entry
// for zip and tar archives: x and t tell the kind from the content (tar's "ustar" at byte 257, else zip's
// "PK" header), as 7-Zip does, so a firmware part named *.tar.md5 unpacks as the tar it is. Progress goes to standard output as "NN%" lines; the exit code is 0,
// or 2 with a message on standard error when the archive is missing or broken.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;

namespace SevenZip
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var words = args.Where(a => !a.StartsWith("-")).ToList();
            string output = args.FirstOrDefault(a => a.StartsWith("-o"))?.Substring(2);
            if (words.Count < 2)
            {
                Console.Error.WriteLine("Command Line Error: no archive");
                return 7;
            }
            try
            {
                switch (words[0])
                {
                    case "x":
                        Extract(Local(words[1]), Local(output ?? "."));
                        break;
                    case "t":
                        Test(Local(words[1]));
                        break;
                    case "a":
                        Pack(Local(words[1]), Path.GetDirectoryName(Local(words[2])));
                        break;
                    default:
                        Console.Error.WriteLine("Command Line Error: unsupported command " + words[0]);
                        return 7;
                }
                Console.WriteLine("100%");
                Console.WriteLine("Everything is Ok");
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("ERROR: " + ex.Message);
                return 2;
            }
        }

        private static string Local(string path)
        {
            return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
        }

        private static bool IsTar(string path)
        {
            return path.EndsWith(".tar", StringComparison.OrdinalIgnoreCase);
        }

        private static bool HoldsTar(string archive)
        {
            var head = new byte[262];
            using (var stream = File.OpenRead(archive))
            {
                return stream.Read(head, 0, head.Length) == head.Length && System.Text.Encoding.ASCII.GetString(head, 257, 5) == "ustar";
            }
        }

        private static void Extract(string archive, string folder)
        {
            Directory.CreateDirectory(folder);
            if (HoldsTar(archive))
            {
                using (var stream = File.OpenRead(archive))
                using (var tar = TarArchive.CreateInputTarArchive(stream, null))
                {
                    tar.ExtractContents(folder);
                }
                return;
            }
            using (var zip = new ZipFile(archive))
            {
                long done = 0;
                foreach (ZipEntry entry in zip)
                {
                    string target = Path.Combine(folder, entry.Name);
                    if (entry.IsDirectory)
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (var input = zip.GetInputStream(entry))
                    using (var file = File.Create(target))
                    {
                        input.CopyTo(file);
                    }
                    Console.WriteLine(" " + (++done * 100 / zip.Count) + "%");
                }
            }
        }

        private static void Test(string archive)
        {
            if (HoldsTar(archive))
            {
                using (var stream = new TarInputStream(File.OpenRead(archive), null))
                {
                    while (stream.GetNextEntry() != null)
                    {
                        stream.CopyTo(Stream.Null);
                    }
                }
                return;
            }
            using (var zip = new ZipFile(archive))
            {
                if (!zip.TestArchive(true))
                {
                    throw new InvalidDataException("Data Error in " + archive);
                }
            }
        }

        private static void Pack(string archive, string folder)
        {
            var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Where(f => !Path.GetFullPath(f).Equals(Path.GetFullPath(archive))).ToList();
            string temp = archive + ".tmp";
            using (var stream = File.Create(temp))
            {
                if (IsTar(archive))
                {
                    using (var tar = new TarOutputStream(stream, null))
                    {
                        foreach (string file in files)
                        {
                            var entry = TarEntry.CreateTarEntry(Relative(folder, file));
                            entry.Size = new FileInfo(file).Length;
                            tar.PutNextEntry(entry);
                            using (var input = File.OpenRead(file))
                            {
                                input.CopyTo(tar);
                            }
                            tar.CloseEntry();
                        }
                    }
                }
                else
                {
                    using (var zip = new ZipOutputStream(stream))
                    {
                        foreach (string file in files)
                        {
                            zip.PutNextEntry(new ZipEntry(Relative(folder, file)));
                            using (var input = File.OpenRead(file))
                            {
                                input.CopyTo(zip);
                            }
                        }
                    }
                }
            }
            File.Copy(temp, archive, true);
            File.Delete(temp);
        }

        private static string Relative(string folder, string file)
        {
            return Path.GetFullPath(file).Substring(Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar).Length + 1).Replace('\\', '/');
        }
    }
}
