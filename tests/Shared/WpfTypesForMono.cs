using System;
using System.Reflection;
using System.Reflection.Emit;

namespace Tests.Shared
{
    /// <summary>
    /// Mono has no WPF. The non-UI code under test lives in classes that also hold WPF-typed fields
    /// (an image, a brush, a resource dictionary, a rich text box) or read their texts from the application's resources, so
    /// loading them needs the two WPF assemblies: where they cannot be found, empty types of those
    /// names are given instead (no application runs: Application.Current is null, so every text is empty).
    /// Test projects compile this file by link.
    /// </summary>
    internal static class WpfTypesForMono
    {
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
                if (name != "PresentationCore" && name != "PresentationFramework")
                {
                    return null;
                }
                // Built once: every assembly that names it then sees the same types.
                var built = Array.Find(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == name);
                if (built != null)
                {
                    return built;
                }
                var builder = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run);
                var module = builder.DefineDynamicModule(name);
                if (name == "PresentationCore")
                {
                    module.DefineType("System.Windows.Media.ImageSource", TypeAttributes.Public | TypeAttributes.Class).CreateType();
                    module.DefineType("System.Windows.Media.Brush", TypeAttributes.Public | TypeAttributes.Class).CreateType();
                    return builder;
                }
                module.DefineType("System.Windows.ResourceDictionary", TypeAttributes.Public | TypeAttributes.Class).CreateType();
                module.DefineType("System.Windows.Controls.RichTextBox", TypeAttributes.Public | TypeAttributes.Class).CreateType();
                // Application.Current is null; TryFindResource is there for the calls made on it.
                var application = module.DefineType("System.Windows.Application", TypeAttributes.Public | TypeAttributes.Class);
                var current = application.DefineMethod("get_Current", MethodAttributes.Public | MethodAttributes.Static | MethodAttributes.SpecialName, application, Type.EmptyTypes);
                current.GetILGenerator().Emit(OpCodes.Ldnull);
                current.GetILGenerator().Emit(OpCodes.Ret);
                application.DefineProperty("Current", PropertyAttributes.None, application, Type.EmptyTypes).SetGetMethod(current);
                var find = application.DefineMethod("TryFindResource", MethodAttributes.Public, typeof(object), new[] { typeof(object) });
                find.GetILGenerator().Emit(OpCodes.Ldnull);
                find.GetILGenerator().Emit(OpCodes.Ret);
                application.CreateType();
                return builder;
            };
        }
    }
}
