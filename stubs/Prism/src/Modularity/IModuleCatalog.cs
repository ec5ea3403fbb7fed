// Stands in for Prism's IModuleCatalog (Prism is not served here): the module types the program loads.
using System;
using System.Collections.Generic;

namespace Prism.Modularity
{
    public interface IModuleCatalog
    {
        /// <summary>
        /// The IModule classes found, in load order.
        /// </summary>
        IEnumerable<Type> Modules { get; }

        void Initialize();
    }
}
