// Stands in for Prism's parameter collections (Prism is not served here): named values passed to a view or dialog.
using System;
using System.Collections.Generic;

namespace Prism.Common
{
    public abstract class ParametersBase : Dictionary<string, object>
    {
        /// <summary>
        /// The value under the key as T; default(T) when the key is missing or holds null. A value of
        /// another type is converted (a string to an enum by name, else Convert.ChangeType).
        /// </summary>
        public T GetValue<T>(string key)
        {
            if (!TryGetValue(key, out object value) || value == null)
            {
                return default(T);
            }
            if (value is T typed)
            {
                return typed;
            }
            Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (target.IsEnum)
            {
                return (T)Enum.Parse(target, value.ToString());
            }
            return (T)Convert.ChangeType(value, target);
        }
    }
}
