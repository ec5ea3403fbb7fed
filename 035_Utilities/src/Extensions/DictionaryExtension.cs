using System.Collections.Generic;

namespace Utilities.Extensions
{
    public static class DictionaryExtension
    {
        /// <summary>
        /// The value under the key when it is a T (as read from a plist: Dictionary, List of object, string, bool, ...);
        /// else, and when the key is missing, default(T).
        /// </summary>
        public static T GetValue<T>(this Dictionary<string, object> dictionary, string key)
        {
            if (dictionary != null && key != null && dictionary.TryGetValue(key, out object value) && value is T result)
            {
                return result;
            }
            return default(T);
        }
    }
}
