/*
 * Wraps one Boot Configuration Data object reached through WMI's root\WMI namespace. A shared
 * array of well-known GUIDs and their aliases feeds two dictionaries, one for each lookup
 * direction, both built on first access. The constructor turns an alias into its GUID, opens a
 * BcdObject through a management scope created on first use, and wraps it in a BootConfig, whose
 * text ToString returns. Dispose only sets a flag under a lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace BootConfigurationData
{
    public class BootConfigManager : IDisposable
    {
        private static readonly string WMIRoot = @"root\WMI";

        #region BCD Reference

        /// <summary>
        /// Each row pairs a GUID with its alias, and both dictionaries are built from it, so a
        /// repeated value in either column makes Add throw the first time that dictionary is read.
        /// The array also serves as the lock for building them.
        /// </summary>
        private static readonly string[,] guidLookUp =
        {
            // from Vista
            {"{9dea862c-5cdd-4e70-acc1-f32b344d4795}", "{bootmgr}" },
            {"{a5a30fa2-3d06-4e9f-b5f4-a01df9d1fcba}", "{fbootmgr}" },
            {"{b2721d73-1db4-4c62-bf78-c548a880142d}", "{memdiag}" },
            {"{147aa509-0358-4473-b83b-d950dda00615}", "{resumeapplication}" },
            {"{466f5a88-0af2-4f76-9038-095b170dc21c}", "{ntldr}" },
            {"{fa926493-6f1c-4193-a414-58f0b2456d1e}", "{current}" },
            {"{5189b25c-5558-4bf2-bca4-289b11bd29e2}", "{badmemory}" },
            {"{6efb52bf-1766-41db-a6b3-0ee5eff72bd7}", "{bootloadersettings}" },
            {"{4636856e-540f-4170-a130-a84776f4c654}", "{dbgsettings}" },
            {"{0ce4991b-e6b3-4b16-b23c-5e0d9250e5d9}", "{emssettings}" },
            {"{7ea2e1ac-2e61-4728-aaa3-896d9d0a9f0e}", "{globalsettings}" },
            {"{1afa9c49-16ab-4a5c-901b-212802da9460}", "{resumeloadersettings}" },
            // from Windows 8
            {"{7ff607e0-4395-11db-b0de-0800200c9a66}", "{hypervisordbgsettings}" },
        };

        #endregion BCD Reference


        #region Common Fields & Properties

        private static Dictionary<string, string> _GuidDict;
        private static Dictionary<string, string> _GuidNameDict;

        /// <summary>
        /// Maps a GUID to its alias, for example "{fa926493-6f1c-4193-a414-58f0b2456d1e}" to
        /// "{current}".
        /// </summary>
        internal static Dictionary<string, string> GuidDict
        {
            get
            {
                // One thread fills the map while others wait, so none sees it half built.
                lock (guidLookUp)
                if (_GuidDict == null)
                {
                    _GuidDict = new Dictionary<string, string>();
                    for (int i = 0; i < guidLookUp.GetLength(0); i++)
                    {
                        _GuidDict.Add(guidLookUp[i, 0], guidLookUp[i, 1]);
                    }
                }
                return _GuidDict;
            }
        }

        /// <summary>
        /// Maps an alias to its GUID. It uses the default ordinal comparer, so "{BootMgr}" finds
        /// nothing and the constructor passes it on unchanged.
        /// </summary>
        public static Dictionary<string, string> GuidNameDict
        {
            get
            {
                // One thread fills the map while others wait, so none sees it half built.
                lock (guidLookUp)
                if (_GuidNameDict == null)
                {
                    _GuidNameDict = new Dictionary<string, string>();
                    for (int i = 0; i < guidLookUp.GetLength(0); i++)
                    {
                        _GuidNameDict.Add(guidLookUp[i, 1], guidLookUp[i, 0]);
                    }
                }
                return _GuidNameDict;
            }
        }

        internal BootConfig BootConfiguration { get; set; }

        internal ManagementScope _MgrScope = null;
        /// <summary>
        /// Built once and reused by every BcdObject this instance opens, with impersonation and
        /// privileges enabled for WMI calls.
        /// </summary>
        public ManagementScope MgrScope
        {
            get
            {
                if (_MgrScope == null)
                {
                    ConnectionOptions op = new ConnectionOptions();
                    op.Impersonation = ImpersonationLevel.Impersonate;
                    op.EnablePrivileges = true;
                    _MgrScope = new ManagementScope(BootConfigManager.WMIRoot, op);
                }
                return _MgrScope;
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// The name may be an alias or a GUID. An alias is swapped for its GUID, so "{bootmgr}"
        /// becomes "{9dea862c-5cdd-4e70-acc1-f32b344d4795}". Any other string goes through as it
        /// is, and a null name makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public BootConfigManager(string name)
        {
            if (GuidNameDict.ContainsKey(name))
            {
                GuidNameDict.TryGetValue(name, out name);
            }

            BcdObject Cfg = new BcdObject(MgrScope, name, String.Empty);
            this.BootConfiguration = new BootConfig(Cfg);
        }

        #endregion // Constructors

        #region IDisposable Members & Exception Safety

        protected object lockObject = new object();

        /// <summary>
        /// Opens the boot manager object by its alias.
        /// </summary>
        public BootConfigManager()
            : this("{bootmgr}")
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        // virtual dispose method with pattern implementation:
        // http://www.codeproject.com/KB/dotnet/idisposable.aspx
        // http://msdn.microsoft.com/en-us/library/System.IDisposable(VS.80).aspx
        protected virtual void Dispose(bool disposing)
        {
            // The lock makes the flag flip exactly once even when Dispose runs on several threads
            // at the same time.
            lock (this.lockObject)
            {
                if (!IsDisposed)
                {

                    IsDisposed = true;
                }
            }
        }

        protected bool IsDisposed
        {
            get;
            private set;
        }


        #endregion IDisposable Members

        public override string ToString()
        {
            return BootConfiguration.ToString();
        }

    }
}
