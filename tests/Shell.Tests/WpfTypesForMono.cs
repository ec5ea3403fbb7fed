using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Shell.Tests
{
    /// <summary>
    /// Mono has no WPF. The update check reads the language through a class that also holds
    /// WPF-typed fields, so loading it needs the two WPF assemblies: where they cannot be found,
    /// empty types of those names are given instead.
    /// </summary>
    internal static class WpfTypesForMono
    {
        private static readonly (string Assembly, string Type)[] Types =
        {
            ("PresentationCore", "System.Windows.Media.ImageSource"),
            ("PresentationFramework", "System.Windows.ResourceDictionary")
        };

        private static bool _installed;

        public static void Install()
        {
            if (_installed)
            {
                return;
            }
            _installed = true;
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
            {
                string name = new AssemblyName(args.Name).Name;
                foreach (var (assembly, type) in Types)
                {
                    if (assembly == name)
                    {
                        var builder = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run);
                        builder.DefineDynamicModule(name).DefineType(type, TypeAttributes.Public | TypeAttributes.Class).CreateType();
                        return builder;
                    }
                }
                return null;
            };
        }
    }
}
