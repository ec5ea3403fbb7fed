// Stands in for Prism's IDialogParameters (Prism is not served here).
using System.Collections.Generic;

namespace Prism.Services.Dialogs
{
    public interface IDialogParameters
    {
        int Count { get; }

        IEnumerable<string> Keys { get; }

        void Add(string key, object value);

        bool ContainsKey(string key);

        T GetValue<T>(string key);
    }
}
