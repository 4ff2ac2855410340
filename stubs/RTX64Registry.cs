// Stand-in for the subsystem's registry helper library.
using Microsoft.Win32;

namespace IntervalZero.RTX64
{
    public static class RTX64Registry
    {
        /// <summary>
        /// The value under the key, or null when the key or value is absent.
        /// </summary>
        public static object ReadRegistry(RegistryKey root, string subKey, string valueName)
        {
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                return key?.GetValue(valueName);
            }
        }
    }
}
