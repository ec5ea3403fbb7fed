// Stands in for Prism's IContainerProvider (Prism is not served here): resolves from the container.
using System;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, string name);

        T Resolve<T>();
    }
}
