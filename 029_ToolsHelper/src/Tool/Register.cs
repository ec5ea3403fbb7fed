using Microsoft.Win32;

namespace ToolsHelper.Tool
{
    /// <summary>
    /// One registry sub key of a hive: whether it and its values exist, reading and deleting a value.
    /// </summary>
    public class Register
    {
        private readonly string _subKey;
        private readonly RegDomain _domain;

        public Register(string subKey, RegDomain domain)
        {
            _subKey = subKey;
            _domain = domain;
        }

        private RegistryKey GetRoot()
        {
            switch (_domain)
            {
                case RegDomain.ClassesRoot: return Registry.ClassesRoot;
                case RegDomain.CurrentUser: return Registry.CurrentUser;
                case RegDomain.User: return Registry.Users;
                case RegDomain.CurrentConfig: return Registry.CurrentConfig;
                default: return Registry.LocalMachine;
            }
        }

        public bool IsSubKeyExist()
        {
            using (RegistryKey key = GetRoot().OpenSubKey(_subKey))
            {
                return key != null;
            }
        }

        public bool IsRegeditKeyExist(string name)
        {
            using (RegistryKey key = GetRoot().OpenSubKey(_subKey))
            {
                return key != null && key.GetValue(name) != null;
            }
        }

        public object ReadRegeditKey(string name)
        {
            using (RegistryKey key = GetRoot().OpenSubKey(_subKey))
            {
                return key == null ? null : key.GetValue(name);
            }
        }

        /// <summary>
        /// Deletes the value and returns what it held (null when there was none).
        /// </summary>
        public object DeleteRegeditKey(string name)
        {
            using (RegistryKey key = GetRoot().OpenSubKey(_subKey, true))
            {
                if (key == null)
                {
                    return null;
                }
                object value = key.GetValue(name);
                if (value != null)
                {
                    key.DeleteValue(name, false);
                }
                return value;
            }
        }
    }
}
