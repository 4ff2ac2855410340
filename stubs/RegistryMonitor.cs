// Stand-in for the registry watcher library: polls the key's values and tells when they change.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;

namespace RegistryMonitor
{
    public class RegistryMonitor
    {
        private readonly RegistryKey _root;
        private readonly string _subKey;
        private Timer _timer;
        private string _lastValues;

        /// <param name="keyPath">Such as HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\RTX64.</param>
        public RegistryMonitor(string keyPath)
        {
            int split = keyPath.IndexOf('\\');
            // Any hive but HKEY_CURRENT_USER gives HKEY_LOCAL_MACHINE in this stub, while the
            // library maps each hive name and throws on unknown ones.
            _root = keyPath.Substring(0, split) == "HKEY_CURRENT_USER" ? Registry.CurrentUser : Registry.LocalMachine;
            _subKey = keyPath.Substring(split + 1);
        }

        public event EventHandler RegChanged;

        public event ErrorEventHandler Error;

        public void Start()
        {
            _lastValues = ReadValues();
            _timer = new Timer(_ => Poll(), null, 500, 500);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Poll()
        {
            try
            {
                string values = ReadValues();
                if (values != _lastValues)
                {
                    _lastValues = values;
                    RegChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Error?.Invoke(this, new ErrorEventArgs(ex));
            }
        }

        private string ReadValues()
        {
            using (RegistryKey key = _root.OpenSubKey(_subKey))
            {
                return key == null ? string.Empty : string.Join("\n", key.GetValueNames().OrderBy(n => n).Select(n => $"{n}={Format(key.GetValue(n))}"));
            }
        }

        private static string Format(object value) => value is string[] strings ? string.Join(",", strings) : Convert.ToString(value);
    }
}
