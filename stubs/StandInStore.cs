// Where the stand-ins of the subsystem's libraries keep their settings and state: values under the
// registry keys that the programs watch (state under HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\RTX64,
// settings under HKEY_LOCAL_MACHINE\SOFTWARE\IntervalZero\RTX64), so every program on this machine
// sees the same values. Mono keeps the registry in files.
using System;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;

namespace IntervalZero.RTX64
{
    internal static class StandInStore
    {
        internal const string KeyPath = @"SYSTEM\CurrentControlSet\Control\RTX64";

        /// <summary>
        /// The key of the settings, where the control panel watches for the restarts they need.
        /// </summary>
        internal const string SettingsKeyPath = @"SOFTWARE\IntervalZero\RTX64";

        /// <summary>
        /// A path under KeyPath, or one that starts with SettingsKeyPath.
        /// </summary>
        private static string FullPath(string path)
        {
            return path.StartsWith(SettingsKeyPath) ? path : path.Length == 0 ? KeyPath : KeyPath + "\\" + path;
        }

        /// <summary>
        /// A name may hold subkeys, as in "Network0\Interfaces\eth0\Mtu".
        /// </summary>
        private static string Split(ref string name)
        {
            int split = name.LastIndexOf('\\');
            string path = FullPath(split < 0 ? string.Empty : name.Substring(0, split));
            name = name.Substring(split + 1);
            return path;
        }

        internal static T Get<T>(string name, T defaultValue)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Split(ref name)))
            {
                object value = key?.GetValue(name);
                if (value == null)
                {
                    return defaultValue;
                }
                if (typeof(T) == typeof(string[]))
                {
                    return (T)value;
                }
                Type type = typeof(T).IsEnum ? Enum.GetUnderlyingType(typeof(T)) : typeof(T);
                object converted = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
                return typeof(T).IsEnum ? (T)Enum.ToObject(typeof(T), converted) : (T)converted;
            }
        }

        internal static void Set<T>(string name, T value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Split(ref name)))
            {
                if (value is string[] strings)
                {
                    key.SetValue(name, strings, RegistryValueKind.MultiString);
                }
                else if (value is bool || value is Enum || value is int)
                {
                    key.SetValue(name, Convert.ToInt32(value, CultureInfo.InvariantCulture), RegistryValueKind.DWord);
                }
                else
                {
                    key.SetValue(name, Convert.ToString(value, CultureInfo.InvariantCulture), RegistryValueKind.String);
                }
            }
        }

        internal static void Delete(string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(Split(ref name), true))
            {
                key?.DeleteValue(name, false);
            }
        }

        /// <summary>
        /// The names of the subkeys under a subkey, such as the interfaces of a stack.
        /// </summary>
        internal static string[] SubKeys(string path)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(FullPath(path)))
            {
                return key?.GetSubKeyNames() ?? new string[0];
            }
        }

        internal static void DeleteSubKey(string path)
        {
            Registry.LocalMachine.DeleteSubKeyTree(FullPath(path), false);
        }

        /// <summary>
        /// A list of numbers kept as one string, padded with zeros to its length.
        /// </summary>
        internal static long[] GetList(string name, int length)
        {
            long[] values = Get(name, string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(v => long.Parse(v, CultureInfo.InvariantCulture)).ToArray();
            Array.Resize(ref values, Math.Max(length, values.Length));
            return values;
        }

        internal static void SetList(string name, long[] values)
        {
            Set(name, string.Join(",", values.Select(v => v.ToString(CultureInfo.InvariantCulture))));
        }
    }
}
