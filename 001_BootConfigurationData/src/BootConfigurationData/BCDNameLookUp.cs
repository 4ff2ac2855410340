/*
 * Turns raw numeric Boot Configuration Data values into named enum members. At construction each
 * enum type in a fixed list becomes a dictionary from its uint values to its members, stored under
 * the type's name. Named contexts are then mapped to ordered lists of those dictionaries.
 * ElementContext picks a context from an object type, and GetKey searches that context's
 * dictionaries for a number, swapping in the first member found. One instance is shared through
 * Singleton, and disposing that instance clears Singleton so the next access builds a new one.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Security.Principal;

namespace BootConfigurationData
{
    class BCDNameLookUp : IDisposable
    {


        internal static BCDNameLookUp Singleton
        {
            get
            {
                // The instance is created on first access, and again after Dispose has cleared
                // _Singleton.
                if (_Singleton == null)
                {
                    _Singleton = new BCDNameLookUp();
                }
                return _Singleton;
            }

        }

        /// <summary>
        /// Listed in BCDConstantEnumTypes, so it gets its own dictionary like the BCDConstants
        /// enums.
        /// </summary>
        internal enum ResumeType : int
        {
            BcdResumeBoolean_DebugOptionEnabled = 0x26000006
        }

        #region private
        private static BCDNameLookUp _Singleton;
        /// <summary>
        /// Type name, as given by Type.ToString(), mapped to that enum's value-to-member
        /// dictionary.
        /// </summary>
        private Dictionary<string, Dictionary<uint, Enum>> BCDDicts { get; set; }
        /// <summary>
        /// Context name mapped to the dictionaries GetKey searches, in list order.
        /// </summary>
        private Dictionary<string, List<Dictionary<uint, Enum>>> BCDDictionaryMap { get; set; }

        private static readonly Type[] BCDConstantEnumTypes = new Type[]
        {
            typeof(BCDConstants.BcdBootMgrElementTypes),
            typeof(BCDConstants.BcdDataFormats),
            typeof(BCDConstants.BcdDeviceObjectElementTypes),
            typeof(BCDConstants.BcdDeviceTypes),
            typeof(BCDConstants.BcdLibrary_ConfigAccessPolicy),
            typeof(BCDConstants.BcdLibrary_DebuggerStartPolicy),
            typeof(BCDConstants.BcdLibrary_DebuggerType),
            typeof(BCDConstants.BcdLibrary_FirstMegabytePolicy),
            typeof(BCDConstants.BcdLibrary_SiPolicy),
            typeof(BCDConstants.BcdLibraryElementTypes),
            typeof(BCDConstants.BcdMemDiag_TestMix),
            typeof(BCDConstants.BcdMemDiag_TesttoFail),
            typeof(BCDConstants.BcdOSLoader_BootStatusPolicy),
            typeof(BCDConstants.BcdOSLoader_BootUxPolicy),
            typeof(BCDConstants.BcdOSLoader_DriverLoadFailurePolicy),
            typeof(BCDConstants.BcdOSLoader_HypervisorDebuggerType),
            typeof(BCDConstants.BcdOSLoader_HypervisorLaunchType),
            typeof(BCDConstants.BcdOSLoader_NxPolicy),
            typeof(BCDConstants.BcdOSLoader_PAEPolicy),
            typeof(BCDConstants.BcdOSLoader_SafeBoot),
            typeof(BCDConstants.BcdOSLoader_TpmBootEntropyPolicy),
            typeof(BCDConstants.BcdOSLoader_X2APICPolicy),
            typeof(BCDConstants.BcdOSLoaderElementTypes),
            typeof(BCDConstants.BcdResumeElementTypes),
            typeof(BCDConstants.BcdSetup_DeviceType),
            typeof(BCDConstants.BcdSetupTemplateElementTypes),
            typeof(ResumeType),
        };

        /// <summary>
        /// BuildBCDDict must run first, because BuildDictionaryMap reads the per-type dictionaries
        /// through the indexer.
        /// </summary>
        internal BCDNameLookUp()
        {
            BuildBCDDict();
            BuildDictionaryMap();
        }

        /// <summary>
        /// Returns null instead of throwing when no enum type has this name.
        /// </summary>
        private Dictionary<uint, Enum> this[string dictName]
        {
            get
            {
                Dictionary<uint, Enum> dict;
                if (BCDDicts.TryGetValue(dictName, out dict))
                {
                    return dict;
                }
                return null;
            }
        }

        private void BuildBCDDict()
        {
            if (BCDDicts == null)
            {
                BCDDicts = new Dictionary<string, Dictionary<uint, Enum>>();
                foreach (var type in BCDConstantEnumTypes)
                {
                    var dict = new Dictionary<uint, Enum>();
                    foreach (var value in type.GetEnumValues())
                    {
                        // Convert.ToUInt32 throws if a member's value is negative or does not fit
                        // in 32 bits.
                        uint hex = Convert.ToUInt32(value);
                        // Add throws if the same number is added twice to one dictionary.
                        dict.Add(hex, (Enum)value);
                    }
                    // The key is type.ToString(), and the names passed to the indexer in
                    // BuildDictionaryMap must match it exactly.
                    BCDDicts.Add(type.ToString(), dict);
                }
            }
        }

        private void BuildDictionaryMap()
        {
            // The null check makes a second call do nothing.
            if (BCDDictionaryMap == null)
            {
                BCDDictionaryMap = new Dictionary<string, List<Dictionary<uint, Enum>>>();

                var DictList = new List<Dictionary<uint, Enum>>();
                DictList.Add(this["BCDConstants.BcdLibrary_DebuggerType"]);
                BCDDictionaryMap.Add("BcdLibraryInteger_DebuggerType", DictList);

                DictList = new List<Dictionary<uint, Enum>>();
                DictList.Add(this["BCDConstants.BcdOSLoader_HypervisorDebuggerType"]);
                BCDDictionaryMap.Add("BcdOSLoaderInteger_HypervisorDebuggerType", DictList);

                DictList = new List<Dictionary<uint, Enum>>();
                DictList.Add(this["BCDConstants.BcdDeviceTypes"]);
                BCDDictionaryMap.Add("DeviceType", DictList);

                DictList = new List<Dictionary<uint, Enum>>();
                DictList.Add(this["BCDConstants.BcdOSLoader_NxPolicy"]);
                BCDDictionaryMap.Add("BcdOSLoaderInteger_NxPolicy", DictList);

                DictList = new List<Dictionary<uint, Enum>>();
                // Order matters here: when a number exists in several element enums, GetKey
                // returns the member from the earliest dictionary, so library types win.
                DictList.Add(this["BCDConstants.BcdLibraryElementTypes"]);
                DictList.Add(this["BCDConstants.BcdBootMgrElementTypes"]);
                DictList.Add(this["BCDConstants.BcdResumeElementTypes"]);
                DictList.Add(this["BCDConstants.BcdDeviceObjectElementTypes"]);
                DictList.Add(this["BCDConstants.BcdOSLoaderElementTypes"]);
                DictList.Add(this["BCDConstants.BcdSetupTemplateElementTypes"]);
                BCDDictionaryMap.Add("BcdLibraryElementTypes", DictList);

                // An application object's elements are the library's and its own application's.
                foreach (string application in new[] { "BcdBootMgrElementTypes", "BcdOSLoaderElementTypes", "BcdResumeElementTypes" })
                {
                    DictList = new List<Dictionary<uint, Enum>>();
                    DictList.Add(this["BCDConstants.BcdLibraryElementTypes"]);
                    DictList.Add(this["BCDConstants." + application]);
                    // The key is the bare application name, the same string ElementContext
                    // returns.
                    BCDDictionaryMap.Add(application, DictList);
                }

            }
        }

        /// <summary>
        /// The context that names the elements of an object of this type: an application object
        /// (type 0x1.......) names its application in the low 20 bits, 1 and 2 being boot managers.
        /// </summary>
        internal static string ElementContext(uint objectType)
        {
            // The top four bits hold the object class, and only class 1 names an application. For
            // example, 0x10200003 >> 28 is 1, and 0x10200003 & 0xFFFFF is 3, which gives the OS
            // loader context.
            if ((objectType >> 28) == 1)
            {
                switch (objectType & 0xFFFFF)
                {
                    case 1:
                    case 2:
                        return "BcdBootMgrElementTypes";
                    case 3:
                        return "BcdOSLoaderElementTypes";
                    case 4:
                        return "BcdResumeElementTypes";
                }
            }
            // Non-application objects and unknown application numbers both fall back to the
            // library element context.
            return "BcdLibraryElementTypes";
        }

        /// <summary>
        /// returns true if a value is successfully found based on the type context_string
        /// Sets the data argument to the key object if something is found
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        internal bool GetKey(ref object Data, string context)
        {
            // Strings are left as they are, and so is any value when the context is null or empty.
            if (!(Data is string) && !String.IsNullOrEmpty(context))
            {
                // This throws if Data cannot be converted to a non-negative value. A value past 32
                // bits (a 64-bit integer element) names nothing and is kept as it is.
                var longdata = Convert.ToUInt64(Data);
                // The truncated value is used only after the check below confirms that longdata
                // fits in 32 bits.
                var uintdata = (uint)longdata;
                List<Dictionary<uint, Enum>> DictList;
                if (longdata <= uint.MaxValue && BCDDictionaryMap.TryGetValue(context, out DictList))
                {
                    // The first dictionary that holds the number wins. For context
                    // "BcdResumeElementTypes", library types are checked before resume types.
                    foreach (var dict in DictList)
                    {
                        Enum value;
                        if (dict.TryGetValue(uintdata, out value))
                        {
                            // Data now holds the enum member in place of the number.
                            Data = value;
                            return true;
                        }
                    }
                }
            }
            // A false result leaves Data untouched.
            return false;
        }


        /// <summary>
        /// Runs the same cleanup as Dispose, with disposing set to false.
        /// </summary>
        ~BCDNameLookUp()
        {
            Dispose(false);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Serializes Dispose calls, so a concurrent Dispose and finalizer cannot both run the
        /// cleanup.
        /// </summary>
        protected object disposelock = new object();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            lock (disposelock)
            {
                if (!IsDisposed)
                {
                    // Only the type-name map is cleared. BCDDictionaryMap and the dictionaries it
                    // lists are left as they are.
                    BCDDicts.Clear();
                    IsDisposed = true;
                    // Clearing the shared reference makes the next Singleton access construct a
                    // fresh instance instead of returning a disposed one.
                    if (this == _Singleton)
                    {
                        _Singleton = null;
                    }
                }
            }
        }

        /// <summary>
        /// Set once cleanup has run, which makes any later Dispose call a no-op.
        /// </summary>
        protected bool IsDisposed { get; private set; }

        #endregion
    }

}
