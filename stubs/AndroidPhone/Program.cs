// Stands in for Windows cmd.exe with adb on its PATH: each line read from standard input (or the
// command after /c) is run; adb and adb.exe commands, and the flash tool's (Flash.Shell with the
// image files to write), go to the emulated phone, anything else is not recognized. A trailing "&exit" ends the shell after the command, as in cmd.exe.
using System;
using System.Collections.Generic;
using System.IO;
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
            if (args.Length > 1 && args[0].Equals("/c", StringComparison.OrdinalIgnoreCase))
            {
                Console.Write(RunLine(string.Join(" ", args, 1, args.Length - 1)));
                return 0;
            }
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                bool exit = line.EndsWith("&exit", StringComparison.OrdinalIgnoreCase);
                if (exit)
                {
                    line = line.Substring(0, line.Length - "&exit".Length);
                }
                if (line.Trim().Equals("exit", StringComparison.OrdinalIgnoreCase))
                {
                    break;
                }
                Console.Write(RunLine(line));
                if (exit)
                {
                    break;
                }
            }
            return 0;
        }

        private static string RunLine(string line)
        {
            var words = Split(line);
            if (words.Count == 0)
            {
                return "";
            }
            string program = Path.GetFileName(words[0].Trim('"')).ToLowerInvariant();
            if (program == "flash.shell" || program == "flash.shell.exe")
            {
                words.RemoveAt(0);
                return Send("/flash", words, "No device in download mode.\r\n");
            }
            if (program != "adb" && program != "adb.exe")
            {
                return "'" + words[0] + "' is not recognized as an internal or external command,\r\noperable program or batch file.\r\n";
            }
            words.RemoveAt(0);
            return RunAdb(words);
        }

        /// <summary>
        /// Sends the adb arguments (and this shell's folder, which relative paths refer to) to the
        /// phone; with no phone reachable, adb sees no device.
        /// </summary>
        private static string RunAdb(List<string> words)
        {
            return Send("/adb", words, EmulatedPhone.NoDeviceAnswer(words));
        }

        /// <summary>
        /// Sends the words (and this shell's folder, which relative paths refer to) to the phone's
        /// control path; with no phone reachable, the answer is noPhone.
        /// </summary>
        private static string Send(string path, List<string> words, string noPhone)
        {
            string phone = Environment.GetEnvironmentVariable(PhoneVariable);
            if (!string.IsNullOrEmpty(phone))
            {
                try
                {
                    using (var client = new WebClient { Encoding = Encoding.UTF8 })
                    {
                        var body = new StringBuilder(Environment.CurrentDirectory).Append('\n');
                        words.ForEach(w => body.Append(w).Append('\n'));
                        return client.UploadString("http://" + phone + path, body.ToString());
                    }
                }
                catch (WebException)
                {
                }
            }
            return noPhone;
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
