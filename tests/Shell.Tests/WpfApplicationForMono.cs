using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Xml.Linq;
using Tests.Shared;

namespace Shell.Tests
{
    /// <summary>
    /// The program's start merges a language pack into the application's resources and reads its texts
    /// from there (LanguageSwitchTool, ResourceManager). Mono has no WPF, so this gives PresentationFramework's
    /// types with the members those call: an Application (Current once one is made, its Resources,
    /// TryFindResource over them and their merged dictionaries) and a ResourceDictionary whose Source loads
    /// the texts of the page it names. PresentationCore's types come from WpfTypesForMono.
    /// </summary>
    public static class WpfApplicationForMono
    {
        private static Assembly _framework;

        public static void Install()
        {
            if (_framework != null)
            {
                return;
            }
            _framework = Build();
            // Registered before WpfTypesForMono's, so these types answer for PresentationFramework.
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => new AssemblyName(args.Name).Name == "PresentationFramework" ? _framework : null;
            WpfTypesForMono.Install();
        }

        /// <summary>
        /// WPF reads the page compiled into the assembly the address names ("/Language.JP;component/Language.xaml");
        /// Mono can't read a compiled page, so its source is read, from the project that builds that assembly.
        /// </summary>
        public static void Load(Hashtable dictionary, Uri source)
        {
            string[] parts = source.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            string project = Directory.GetDirectories(ProgramStart.Root).First(d => File.Exists(Path.Combine(d, parts[0] + ".csproj")));
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            XNamespace sys = "clr-namespace:System;assembly=mscorlib";
            foreach (XElement text in XDocument.Load(Path.Combine(project, "src", parts[1])).Root.Elements(sys + "String"))
            {
                dictionary[(string)text.Attribute(x + "Key")] = text.Value;
            }
        }

        public static object Find(Hashtable resources, object key)
        {
            if (resources.ContainsKey(key))
            {
                return resources[key];
            }
            var merged = (IEnumerable)resources.GetType().GetProperty("MergedDictionaries").GetValue(resources);
            return merged.Cast<Hashtable>().Select(dictionary => Find(dictionary, key)).FirstOrDefault(found => found != null);
        }

        private static Assembly Build()
        {
            var builder = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("PresentationFramework"), AssemblyBuilderAccess.Run);
            var module = builder.DefineDynamicModule("PresentationFramework");
            module.DefineType("System.Windows.Controls.RichTextBox", TypeAttributes.Public | TypeAttributes.Class).CreateType();

            var dictionary = module.DefineType("System.Windows.ResourceDictionary", TypeAttributes.Public | TypeAttributes.Class, typeof(Hashtable));
            Type mergedType = typeof(Collection<>).MakeGenericType(dictionary);
            var merged = dictionary.DefineField("merged", mergedType, FieldAttributes.Private);
            var source = dictionary.DefineField("source", typeof(Uri), FieldAttributes.Private);
            var newDictionary = dictionary.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, Type.EmptyTypes);
            var il = newDictionary.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(Hashtable).GetConstructor(Type.EmptyTypes));
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Newobj, TypeBuilder.GetConstructor(mergedType, typeof(Collection<>).GetConstructor(Type.EmptyTypes)));
            il.Emit(OpCodes.Stfld, merged);
            il.Emit(OpCodes.Ret);
            Property(dictionary, "MergedDictionaries", merged);
            var set = Method(dictionary, "set_Source", null, typeof(Uri));
            il = set.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Stfld, source);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Call, typeof(WpfApplicationForMono).GetMethod(nameof(Load)));
            il.Emit(OpCodes.Ret);
            Property(dictionary, "Source", source).SetSetMethod(set);
            dictionary.CreateType();

            var application = module.DefineType("System.Windows.Application", TypeAttributes.Public | TypeAttributes.Class);
            var current = application.DefineField("current", application, FieldAttributes.Private | FieldAttributes.Static);
            var resources = application.DefineField("resources", dictionary, FieldAttributes.Private);
            il = application.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, Type.EmptyTypes).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(object).GetConstructor(Type.EmptyTypes));
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Stsfld, current);
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Newobj, newDictionary);
            il.Emit(OpCodes.Stfld, resources);
            il.Emit(OpCodes.Ret);
            Property(application, "Current", current);
            Property(application, "Resources", resources);
            il = Method(application, "TryFindResource", typeof(object), typeof(object)).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldfld, resources);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Call, typeof(WpfApplicationForMono).GetMethod(nameof(Find)));
            il.Emit(OpCodes.Ret);
            application.CreateType();
            return builder;
        }

        private static MethodBuilder Method(TypeBuilder type, string name, Type returnType, params Type[] parameters)
        {
            return type.DefineMethod(name, MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.SpecialName, returnType, parameters);
        }

        /// <summary>
        /// A property that reads the field (static when the field is).
        /// </summary>
        private static PropertyBuilder Property(TypeBuilder type, string name, FieldBuilder field)
        {
            var get = type.DefineMethod("get_" + name, MethodAttributes.Public | MethodAttributes.HideBySig | MethodAttributes.SpecialName | (field.IsStatic ? MethodAttributes.Static : 0), field.FieldType, Type.EmptyTypes);
            var il = get.GetILGenerator();
            if (field.IsStatic)
            {
                il.Emit(OpCodes.Ldsfld, field);
            }
            else
            {
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldfld, field);
            }
            il.Emit(OpCodes.Ret);
            var property = type.DefineProperty(name, PropertyAttributes.None, field.FieldType, null);
            property.SetGetMethod(get);
            return property;
        }
    }
}
