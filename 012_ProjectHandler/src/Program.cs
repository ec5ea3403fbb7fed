/*
 * Runs a command-line tool that deletes the directory trees named in its arguments. Main passes
 * the arguments to AnalysisArguments, and if parsing returns a message it prints that message and
 * stops without saving the log. Otherwise it points Log at the requested or default folder, runs
 * each parsed help or delete option, and then calls Log.Save to append the buffered messages to
 * the log file.
 */
using System;
using Project.Handler.Utilities;

namespace Project.Handler
{
    class Program
    {
        static void Main(string[] args)
        {
            // The header goes only to the in-memory log buffer, not to the console.
            Log.WriteLine("------------------log info------------------", false);
            string resultAnalysis = AnalysisArguments.Instance.AnalysisArg(args);
            if (!string.IsNullOrEmpty(resultAnalysis))
            {
                ConsoleController.WriteLine(resultAnalysis);
            }
            else
            {
                //设置日志路径
                string logPath;
                // When no -log option was given, logPath stays null and SetLogDirectoryPath falls
                // back to its default folder.
                AnalysisArguments.Instance.Operations.TryGetValue(EnumArg.LogPath, out logPath);

                Log.Instance.SetLogDirectoryPath(logPath);

                foreach (var item in AnalysisArguments.Instance.Operations)
                {
                    // LogPath entries also reach this switch, but they were already used above, so
                    // they match no case.
                    switch (item.Key)
                    {
                        case EnumArg.Help:
                            ExcuteCommandHelp(item);
                            break;
                        case EnumArg.Delete:
                            ExcuteCommandDelete(item);
                            break;
                    }
                }

                Log.Save();
            }
        }

        /// <summary>
        /// 执行 【帮助命令】
        /// </summary>
        /// <param name="keyValue"></param>
        private static void ExcuteCommandHelp(System.Collections.Generic.KeyValuePair<EnumArg, string> keyValue)
        {
            Log.WriteLine("-d \"<dir1>;<dir2>\"  delete the folders");
            Log.WriteLine("-log <dir>          write the log to <dir>\\log_YYYYMM.txt");
            Log.WriteLine("? or -h <any>       show this help");
        }

        /// <summary>
        /// 执行 【删除命令】
        /// </summary>
        /// <param name="keyValue"></param>
        private static void ExcuteCommandDelete(System.Collections.Generic.KeyValuePair<EnumArg, string> keyValue)
        {
            string paths = keyValue.Value;
            // Empty pieces are kept, so "a;;b" yields "a", "", "b", and DeleteDirectory treats the
            // empty one as success.
            string[] pathArray = paths.Split(new string[] { ";" }, StringSplitOptions.None);

            DeleteDirectorys(pathArray);
        }

        private static bool DeleteDirectorys(string[] paths)
        {
            bool result = true;

            // Every path is attempted even after one fails. For example, with three paths where
            // the second fails, the third is still tried and false is returned.
            foreach (var item in paths)
            {
                bool curResult = DeleteDirectory(item);
                if (curResult == false) result = false;
            }

            return result;
        }

        private static bool DeleteDirectory(string path)
        {
            if (string.IsNullOrEmpty(path)) return true;

            try
            {
                if (!System.IO.Directory.Exists(path)) return true;

                string[] files = System.IO.Directory.GetFiles(path, "*", System.IO.SearchOption.TopDirectoryOnly);
                // Top-level files are deleted first. DeleteFile swallows its errors, so a file
                // that stays is left to the recursive Directory.Delete below, whose exception is
                // caught and logged.
                DeleteFiles(files);

                string[] directorys = System.IO.Directory.GetDirectories(path);
                bool result = DeleteDirectorys(directorys);
                // If any subdirectory failed, this directory is kept and false propagates up with
                // no further log line for it.
                if (result == false) return result;

                System.IO.Directory.Delete(path, true);

                // Each subdirectory removed by the recursion above logs its own line before its
                // parent does.
                Log.WriteLine("deleted: " + path, true);

                return true;
            }
            catch (Exception ex)
            {
                Log.WriteLine("delete directory <" + path + "> ex: " + ex.Message);
                return false;
            }
        }

        private static void DeleteFiles(string[] paths)
        {
            foreach (var path in paths)
            {
                DeleteFile(path);
            }
        }

        private static void DeleteFile(string path)
        {
            if (string.IsNullOrEmpty(path)) return;

            try
            {
                if (!System.IO.File.Exists(path)) return;

                System.IO.File.Delete(path);
            }
            catch (Exception)
            {
            }
        }
    }
}
