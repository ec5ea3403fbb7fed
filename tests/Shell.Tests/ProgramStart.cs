using System;
using System.IO;
using System.Reflection;

namespace Shell.Tests
{
    /// <summary>
    /// The program's folder as the build lays it, and what the program's start needs around it under Mono:
    /// the language packs the build laid in the program's Languages are laid in this test's folder (where
    /// LanguageSwitchTool looks, beside the running program) and an application is made (WpfApplicationForMono).
    /// The tests that start it run one at a time (one collection): the program's language is one for all.
    /// </summary>
    internal static class ProgramStart
    {
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", ".."));

        public static readonly string ProgramFolder = Path.Combine(Root, "005_ProjectShell", "bin", "Debug", "net48");

        private static bool _installed;

        public static void Install()
        {
            if (_installed)
            {
                return;
            }
            _installed = true;
            string languages = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages");
            Directory.CreateDirectory(languages);
            foreach (string pack in Directory.GetFiles(Path.Combine(ProgramFolder, "Languages"), "*.dll"))
            {
                File.Copy(pack, Path.Combine(languages, Path.GetFileName(pack)), true);
            }
            // LanguageSwitchTool first looks for the default pack among the loaded assemblies, reading each one's
            // exported types; under Mono that throws for an assembly whose WPF base types are missing or made
            // here, so the default pack is loaded before them, as the first it meets.
            Assembly.LoadFile(Path.Combine(languages, "Language.Default.dll"));
            WpfApplicationForMono.Install();
            Activator.CreateInstance(Type.GetType("System.Windows.Application, PresentationFramework", true));
        }
    }
}
