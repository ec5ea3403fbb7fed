using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;

namespace Tests.Shared
{
    /// <summary>
    /// Mono has no WPF. The non-UI code under test lives in classes that also hold WPF-typed fields
    /// (an image, a brush, a resource dictionary, a rich text box) or read their texts from the application's resources, so
    /// loading them needs the two WPF assemblies: where they cannot be found, empty types of those
    /// names are given instead (no application runs: Application.Current is null, so every text is empty),
    /// one assembly a name, so that a call between two parts with a WPF type in it finds its method.
    /// A page's view (a UserControl) loads too, and is made empty, so a module's container can register its pages.
    /// Test projects compile this file by link.
    /// </summary>
    internal static class WpfTypesForMono
    {
        private static bool _installed;
        private static readonly Dictionary<string, Assembly> _made = new Dictionary<string, Assembly>();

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
                lock (_made)
                {
                    if (!_made.ContainsKey(name))
                    {
                        _made[name] = Make(name);
                    }
                    return _made[name];
                }
            };
        }

        private static readonly string[] CoreTypes =
        {
            "System.Windows.Media.ImageSource", "System.Windows.Media.Brush", "System.Windows.TextDecorationCollection",
            "System.Windows.TextDecorations", "System.Windows.Media.Imaging.BitmapSource", "System.Windows.Input.MouseButtonEventArgs"
        };

        private static readonly string[] FrameworkTypes =
        {
            "System.Windows.ResourceDictionary", "System.Windows.Controls.RichTextBox", "System.Windows.Controls.UserControl",
            "System.Windows.Controls.TextBlock", "System.Windows.Application", "System.Windows.Controls.Control"
        };

        private static Assembly Make(string name)
        {
            var builder = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName(name), AssemblyBuilderAccess.Run);
            var module = builder.DefineDynamicModule(name);
            var made = new Dictionary<string, TypeBuilder>();
            foreach (string type in name == "PresentationCore" ? CoreTypes : FrameworkTypes)
            {
                made[type] = module.DefineType(type, TypeAttributes.Public | TypeAttributes.Class);
            }
            // The value types a dialog's fields hold.
            module.DefineType(name == "PresentationCore" ? "System.Windows.Visibility" : "System.Windows.Thickness", TypeAttributes.Public | TypeAttributes.Sealed, typeof(ValueType)).CreateType();
            if (name == "PresentationCore")
            {
                ReturnsNull(made["System.Windows.TextDecorations"], "get_Underline", made["System.Windows.TextDecorationCollection"], MethodAttributes.Static);
            }
            else
            {
                var connector = module.DefineType("System.Windows.Markup.IStyleConnector", TypeAttributes.Public | TypeAttributes.Interface | TypeAttributes.Abstract);
                connector.DefineMethod("Connect", MethodAttributes.Public | MethodAttributes.Abstract | MethodAttributes.Virtual | MethodAttributes.NewSlot | MethodAttributes.HideBySig, null, new[] { typeof(int), typeof(object) });
                connector.CreateType();
                // Application.Current is null; TryFindResource is there for the calls made on it.
                var application = made["System.Windows.Application"];
                ReturnsNull(application, "get_Current", application, MethodAttributes.Static);
                ReturnsNull(application, "TryFindResource", typeof(object), 0, typeof(object));
                // A view loads no markup: it is made empty.
                ReturnsNull(application, "LoadComponent", null, MethodAttributes.Static, typeof(object), typeof(Uri));
            }
            foreach (TypeBuilder type in made.Values)
            {
                type.CreateType();
            }
            return builder;
        }

        /// <summary>
        /// A method (a property's getter, for get_ names) that returns null, or nothing.
        /// </summary>
        private static void ReturnsNull(TypeBuilder type, string name, Type returns, MethodAttributes attributes, params Type[] parameters)
        {
            var method = type.DefineMethod(name, MethodAttributes.Public | MethodAttributes.SpecialName | attributes, returns, parameters);
            if (returns != null)
            {
                method.GetILGenerator().Emit(OpCodes.Ldnull);
            }
            method.GetILGenerator().Emit(OpCodes.Ret);
            if (name.StartsWith("get_"))
            {
                type.DefineProperty(name.Substring(4), PropertyAttributes.None, returns, Type.EmptyTypes).SetGetMethod(method);
            }
        }
    }
}
