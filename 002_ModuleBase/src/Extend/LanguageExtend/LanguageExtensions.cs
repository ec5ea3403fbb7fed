using Resource.Utilities;

namespace Module.Base.Extend.LanguageExtend
{
    /// <summary>
    /// Looks a text up in the current language pack by its key.
    /// </summary>
    public static class LanguageExtensions
    {
        /// <summary>
        /// The text stored under this key in the current language pack.
        /// </summary>
        public static string GetResourceValue(this string key)
        {
            return ResourceManager.GetResourceValue(key);
        }
    }
}
