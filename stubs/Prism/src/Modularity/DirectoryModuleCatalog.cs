// Stands in for Prism's DirectoryModuleCatalog (Prism is not served here): the IModule classes in the assemblies of a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Prism.Modularity
{
    public class DirectoryModuleCatalog : IModuleCatalog
    {
        private readonly List<Type> _modules = new List<Type>();

        public string ModulePath { get; set; }

        public IEnumerable<Type> Modules => _modules;

        /// <summary>
        /// Loads each .dll of ModulePath, in name order, and lists its public concrete IModule classes.
        /// </summary>
        public void Initialize()
        {
            _modules.Clear();
            foreach (string file in Directory.GetFiles(ModulePath, "*.dll").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                Type[] types;
                try
                {
                    types = Assembly.LoadFrom(file).GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                _modules.AddRange(types.Where(t => t.IsClass && !t.IsAbstract && t.IsPublic && typeof(IModule).IsAssignableFrom(t)));
            }
        }
    }
}
