// Stands in for Windows cmd.exe with adb on its PATH: each line read from standard input (after
// cmd's banner, each echoed after its prompt, as cmd.exe does) or the command after the first /c is run.
// Commands joined by "&&" or "&", "cd [/d]", a drive change ("D:", or off Windows the first two
// characters of a path), "set" and "> file" work as in cmd.exe; adb and adb.exe commands, and the
// flash tool's (Flash.Shell with the image files to write), go to the emulated phone; another
// program is run when its file is there, anything else is not recognized. A trailing "&exit" ends
// the shell after the command, as in cmd.exe.
// Copied as adb.exe it is adb (to the same phone), as java.exe the Java runtime running abp.jar
// (AndroidBackup), as bsdtar.exe bsdtar (BsdTar).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace AndroidPhone
{
    public static class Program
    {
        /// <summary>
        /// Environment variable with the control address (host:port) of the running EmulatedPhone.
        /// </summary>
        public const string PhoneVariable = "ANDROID_PHONE_ADB";

        public static int Main(string[] args)
        {
            switch (Path.GetFileNameWithoutExtension(typeof(Program).Assembly.Location).ToLowerInvariant())
            {
                case "adb":
                    Console.Write(RunAdb(new List<string>(args), Environment.CurrentDirectory));
                    return 0;
                case "java":
                    Console.Write(AndroidBackup.RunJar(args));
                    return 0;
                case "bsdtar":
                    Console.Write(BsdTar.Run(args, Environment.CurrentDirectory));
                    return 0;
            }
            string folder = Environment.CurrentDirectory;
            // As cmd.exe, the command is what follows the first /c ("cmd /c ..." too).
            int run = Array.FindIndex(args, a => a.Equals("/c", StringComparison.OrdinalIgnoreCase));
            if (run >= 0 && run + 1 < args.Length)
            {
                Console.Write(RunLine(string.Join(" ", args, run + 1, args.Length - run - 1), ref folder).Replace(ExitMark, ""));
                return 0;
            }
            Console.Write("Microsoft Windows [Version 10.0.19045]\r\n(c) Microsoft Corporation. All rights reserved.\r\n");
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                Console.Write("\r\n" + folder + ">" + line + "\r\n");
                string output = RunLine(line, ref folder);
                Console.Write(output.Replace(ExitMark, ""));
                if (output.EndsWith(ExitMark))
                {
                    break;
                }
            }
            return 0;
        }

        private const string ExitMark = "\0exit";

        /// <summary>
        /// Runs the commands of a line, each joined to the one before by "&" or (run only after a
        /// success) "&&"; "exit" ends it, leaving ExitMark at the end of what it printed.
        /// </summary>
        private static string RunLine(string line, ref string folder)
        {
            var output = new StringBuilder();
            bool ok = true;
            foreach (var part in SplitCommands(line))
            {
                if (part.Key && !ok)
                {
                    continue;
                }
                var words = Split(part.Value);
                string file = null;
                int redirect = words.IndexOf(">");
                if (redirect >= 0 && redirect + 1 < words.Count)
                {
                    file = Path.Combine(folder, words[redirect + 1]);
                    words.RemoveRange(redirect, 2);
                }
                if (words.Count == 1 && words[0].Equals("exit", StringComparison.OrdinalIgnoreCase))
                {
                    return output + ExitMark;
                }
                string answer = RunCommand(words, ref folder, out ok);
                if (file != null)
                {
                    File.WriteAllText(file, answer);
                }
                else
                {
                    output.Append(answer);
                }
            }
            return output.ToString();
        }

        private static string RunCommand(List<string> words, ref string folder, out bool ok)
        {
            ok = true;
            if (words.Count == 0 || words[0].Equals("set", StringComparison.OrdinalIgnoreCase))
            {
                return "";
            }
            if (words.Count == 1 && words[0].Length == 2 && (words[0][1] == ':' || words[0][0] == '/'))
            {
                return "";
            }
            if (words[0].Equals("cd", StringComparison.OrdinalIgnoreCase))
            {
                string target = Path.Combine(folder, words.Last());
                ok = words.Count > 1 && Directory.Exists(target);
                folder = ok ? Path.GetFullPath(target) : folder;
                return ok ? "" : "The system cannot find the path specified.\r\n";
            }
            string program = Path.GetFileName(words[0].Trim('"')).ToLowerInvariant();
            if (program == "flash.shell" || program == "flash.shell.exe")
            {
                words.RemoveAt(0);
                return Send("/flash", words, folder, "No device in download mode.\r\n");
            }
            if (program == "adb" || program == "adb.exe")
            {
                words.RemoveAt(0);
                return RunAdb(words, folder);
            }
            string path = Path.Combine(folder, words[0].Replace('\\', Path.DirectorySeparatorChar));
            if (File.Exists(path))
            {
                var start = new System.Diagnostics.ProcessStartInfo(path, string.Join(" ", words.Skip(1).Select(w => "\"" + w + "\"")))
                {
                    WorkingDirectory = folder,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                using (var process = System.Diagnostics.Process.Start(start))
                {
                    var error = process.StandardError.ReadToEndAsync();
                    string output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    ok = process.ExitCode == 0;
                    return output + error.Result;
                }
            }
            ok = false;
            return "'" + words[0] + "' is not recognized as an internal or external command,\r\noperable program or batch file.\r\n";
        }

        /// <summary>
        /// The commands of a line, each with whether it runs only after a success ("&&").
        /// </summary>
        private static List<KeyValuePair<bool, string>> SplitCommands(string line)
        {
            var commands = new List<KeyValuePair<bool, string>>();
            var command = new StringBuilder();
            bool quoted = false, afterSuccess = false;
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '"')
                {
                    quoted = !quoted;
                }
                if (line[i] != '&' || quoted)
                {
                    command.Append(line[i]);
                    continue;
                }
                commands.Add(new KeyValuePair<bool, string>(afterSuccess, command.ToString()));
                command.Clear();
                afterSuccess = i + 1 < line.Length && line[i + 1] == '&';
                i += afterSuccess ? 1 : 0;
            }
            commands.Add(new KeyValuePair<bool, string>(afterSuccess, command.ToString()));
            return commands;
        }

        /// <summary>
        /// Sends the adb arguments (and this shell's folder, which relative paths refer to) to the
        /// phone; with no phone reachable, adb sees no device.
        /// </summary>
        private static string RunAdb(List<string> words, string folder)
        {
            return Send("/adb", words, folder, EmulatedPhone.NoDeviceAnswer(words));
        }

        /// <summary>
        /// Sends the words (and this shell's folder, which relative paths refer to) to each phone
        /// in turn until one answers (the phones' device lists are joined); with none answering,
        /// the answer is noPhone.
        /// </summary>
        private static string Send(string path, List<string> words, string folder, string noPhone)
        {
            var answers = new List<string>();
            foreach (string phone in (Environment.GetEnvironmentVariable(PhoneVariable) ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                try
                {
                    using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    {
                        var body = new StringBuilder(folder).Append('\n');
                        words.ForEach(w => body.Append(w).Append('\n'));
                        answers.Add(client.UploadString("http://" + phone + path, body.ToString()));
                    }
                }
                catch (WebException)
                {
                }
                if (answers.Count > 0 && (words.Count == 0 || words[0] != "devices"))
                {
                    return answers[0];
                }
            }
            return answers.Count == 0 ? noPhone : noPhone.TrimEnd() + "\r\n" + string.Concat(answers.Select(a => a.Substring(noPhone.TrimEnd().Length).Trim() + "\r\n").Where(a => a != "\r\n")) + "\r\n";
        }

        private static List<string> Split(string line)
        {
            var words = new List<string>();
            var word = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in line)
            {
                if (c == '"')
                {
                    quoted = !quoted;
                    any = true;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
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
            if (any)
            {
                words.Add(word.ToString());
            }
            return words;
        }
    }
}
