using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Project.Handler.Tests
{
    /// <summary>
    /// Runs the console helper as a separate process, as it is run in use: its state is static and
    /// lives for one run.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "handler-" + Guid.NewGuid().ToString("N"));

        public ProgramTests() { Directory.CreateDirectory(root); }

        public void Dispose() { try { Directory.Delete(root, true); } catch (IOException) { } }

        static string Run(params string[] args)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Project.Handler.exe");
            string quoted = string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\""));
            bool mono = Type.GetType("Mono.Runtime") != null;
            var info = new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\" " + quoted : quoted)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        string MakeFolder(string name)
        {
            string path = Path.Combine(root, name);
            Directory.CreateDirectory(Path.Combine(path, "sub"));
            File.WriteAllText(Path.Combine(path, "sub", "f.txt"), "x");
            File.WriteAllText(Path.Combine(path, "g.txt"), "y");
            return path;
        }

        [Fact]
        public void DeletesBothFoldersAndAppendsToTheMonthLog()
        {
            string a = MakeFolder("a"), b = MakeFolder("b"), logs = Path.Combine(root, "logs");

            string output = Run("-d", a + ";" + b, "-log", logs);

            Assert.False(Directory.Exists(a));
            Assert.False(Directory.Exists(b));
            Assert.Contains("deleted: " + a, output);
            string log = File.ReadAllText(Path.Combine(logs, string.Format("log_{0:yyyyMM}.txt", DateTime.Now)));
            Assert.Contains("command line: -d " + a + ";" + b, log);
            Assert.Contains("deleted: " + b, log);

            Run("-d", a, "-log", logs);
            Assert.Equal(2, CountOf(File.ReadAllText(Path.Combine(logs, string.Format("log_{0:yyyyMM}.txt", DateTime.Now))), "log info end"));
        }

        static int CountOf(string text, string part) => text.Split(new[] { part }, StringSplitOptions.None).Length - 1;

        [Theory]
        [InlineData(new string[0], "-h for help")]
        [InlineData(new[] { "-x", "{a}" }, "\"-x\" is not a available command")]
        [InlineData(new[] { "-log", "{logs}", "-d" }, "\"-d\" need a parameter")]
        [InlineData(new[] { "?", "-log", "{logs}" }, "delete the folders")]
        [InlineData(new[] { "-h" }, "delete the folders")]
        public void PrintsItsMessageAndDeletesNothing(string[] args, string message)
        {
            string a = MakeFolder("a"), logs = Path.Combine(root, "logs");

            string output = Run(Array.ConvertAll(args, s => s.Replace("{a}", a).Replace("{logs}", logs)));

            Assert.Contains(message, output);
            Assert.True(Directory.Exists(a));
        }

        [Fact]
        public void LogsAFolderThatCannotBeDeletedAndGoesOnWithTheNext()
        {
            if (Type.GetType("Mono.Runtime") == null) return; // /proc is the undeletable folder here
            string a = MakeFolder("a"), logs = Path.Combine(root, "logs");

            string output = Run("-d", "/proc/self/fdinfo;" + a, "-log", logs);

            Assert.Contains("delete directory </proc/self/fdinfo> ex:", output);
            Assert.False(Directory.Exists(a));
        }
    }
}
