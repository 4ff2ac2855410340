using System;
using System.Management;
using System.Text;

using IntervalZero.RTX64;

namespace BootConfigurationData
{
    // see http://msdn.microsoft.com/en-us/library/gg305457.aspx - Boot Configuration Options
    public class BootConfiguration
    {
        /// <summary>
        /// Created on first use and then reused for every store and object this instance opens. The
        /// scope points at the root\WMI namespace, where the boot configuration provider lives.
        /// Impersonation together with EnablePrivileges lets provider calls use privileges the
        /// process token already holds.
        /// </summary>
        internal ManagementScope _MgrScope = null;
        internal ManagementScope MgrScope
        {
            get
            {
                if (_MgrScope == null)
                {
                    string scope = @"root\WMI";

                    ConnectionOptions op = new ConnectionOptions();
                    op.Impersonation = ImpersonationLevel.Impersonate;
                    op.EnablePrivileges = true;
                    _MgrScope = new ManagementScope(scope, op);
                }
                return _MgrScope;
            }
        }

        /// <summary>
        /// Check whether Guid is a valid boot entry, e.g. a string must include redundant "{" and "}" GUIDs are also converted to string when it is passed in
        /// </summary>
        private bool IsValidGuid(string guid)
        {
            // Null or empty input returns false without contacting WMI. A new store is opened on
            // every call, so each check costs a separate WMI round trip.
            if (!String.IsNullOrEmpty(guid))
            {
                BcdStore store = new BcdStore(MgrScope, "");

                ManagementBaseObject bcdObject;
                try
                {
                    store.OpenObject(guid, out bcdObject);
                }
                catch (Exception)
                {
                    // if this guid entry does not exist, exception OpenObject() is thrown 
                    return false;
                }

                // OpenObject may also complete without throwing yet leave the object null. That
                // case counts as not found as well.
                if (bcdObject != null)
                {
                    // this guid entry exists
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds one text block per boot menu entry, in the boot manager's display order. Each
        /// block is the entry description, then one "Name value" line per string or integer loader
        /// setting that could be read, then a blank line. Every failure is rewrapped at the end,
        /// including the RTX64Exceptions thrown below. Callers therefore always get the outer
        /// "Failed to get the boot configurations!" message with the inner details appended.
        /// </summary>
        public string GetBootList()
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                BcdObject bootManager = null;
                {
                    string bootManagerGuid;
                    // If the alias is absent, TryGetValue leaves bootManagerGuid null and IsValidGuid
                    // returns false. A missing alias therefore surfaces as the exception below
                    // rather than as a null reference.
                    BootConfigManager.GuidNameDict.TryGetValue("{bootmgr}", out bootManagerGuid);

                    if (!IsValidGuid(bootManagerGuid))
                    {
                        throw new RTX64Exception("Failed to get boot manager!");
                    }

                    bootManager = new BcdObject(MgrScope, bootManagerGuid, String.Empty);
                    if (bootManager == null)
                    {
                        throw new RTX64Exception("Failed to get boot manager!");
                    }
                }

                //get boot entry GUIDs
                ManagementBaseObject displayOrder;
                // The boot manager's display-order element (0x24000001): its format digit 4 marks
                // an object list, whose Ids property holds the entry GUIDs as a string array.
                // Entries are printed in exactly that order.
                bootManager.GetElement((uint)BCDConstants.BcdBootMgrElementTypes.BcdBootMgrObjectList_DisplayOrder,
                                       out displayOrder);
                if (displayOrder == null)
                {
                    throw new RTX64Exception("Failed to get boot display manager order!");
                }
                // A missing Ids property or a null value throws here. The outer catch then turns
                // it into the combined failure message.
                foreach (string entryGuid in (string[])displayOrder.Properties["Ids"].Value)
                {
                    // use each GUID to get related elements
                    BcdObject bootEntry = new BcdObject(MgrScope, entryGuid, String.Empty);
                    if (bootEntry == null)
                    {
                        throw new RTX64Exception("Failed to get boot entry!");
                    }

                    ManagementBaseObject element;
                    // The shared library description string. Unlike the loader elements below, an
                    // exception here is not caught per entry, so it aborts the whole list.
                    bool hasGetContent = bootEntry.GetElement((uint)BCDConstants.BcdLibraryElementTypes.BcdLibraryString_Description,
                                                              out element);
                    if (hasGetContent)
                    {
                        // The description is printed first and without a label, heading the
                        // entry's block.
                        sb.AppendLine(element.GetPropertyValue("String").ToString());
                    }

                    // Enum.GetValues returns the members sorted by unsigned value, so settings
                    // print in element-code order whatever their declaration order. Every member
                    // added to the enum is queried for every entry.
                    foreach (BcdOSLoaderElementTypes type in Enum.GetValues(typeof(BcdOSLoaderElementTypes)))
                    {

                        try
                        {
                            hasGetContent = bootEntry.GetElement((uint)type, out element);
                        }
                        catch
                        {
                            // for some element names defined in BcdOSLoaderElementTypes, bootEntry.GetElement returns a ManagementException,
                            // as most of these element values are empty, continue to catch the exception here
                            hasGetContent = false;
                        }

                        if (hasGetContent)
                        {
                            // a element returns two properites - Element & properties, 
                            // but element has no value and properties has value
                            foreach (PropertyData property in element.Properties)
                            {
                                // Object-typed properties, such as the embedded element itself,
                                // are skipped before the name test.
                                if (property.Type != CimType.Object)
                                {
                                    // Only a property named String or Integer is printed, compared
                                    // case-insensitively. An element whose value sits under any
                                    // other property name produces no line, even when it was read
                                    // successfully.
                                    if (String.Compare(property.Name, "String", StringComparison.CurrentCultureIgnoreCase) == 0
                                        || String.Compare(property.Name, "Integer", StringComparison.CurrentCultureIgnoreCase) == 0)
                                    {
                                        // The label is the member name with its prefix removed,
                                        // e.g. BcdOSLoaderString_SystemRoot becomes SystemRoot.
                                        // All five prefixes are tried, so the label never depends
                                        // on which prefix a member carries.
                                        string elementName = type.ToString();
                                        foreach (string str in new string[] { "BcdOSLoaderDevice_", "BcdOSLoaderObject_", "BcdOSLoaderBoolean_", "BcdOSLoaderString_", "BcdOSLoaderInteger_" })
                                        {
                                            elementName = elementName.Replace(str, "");
                                        }

                                        // The label is left-aligned in a 20-character field. For
                                        // example, "SystemRoot" (10 characters) gets 10 padding
                                        // spaces, then the separator space, then the value. Longer
                                        // labels such as HypervisorDebuggerBusParams (27
                                        // characters) are not truncated and push the value further
                                        // right.
                                        sb.AppendLine(String.Format("{0,-20} {1}",
                                                                    elementName,
                                                                    element.GetPropertyValue(property.Name).ToString()));
                                        // This gives at most one line per element, even if both a
                                        // String and an Integer property were present.
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    // A blank line ends each entry's block, including the last one.
                    sb.AppendLine();
                }

            }
            catch (Exception ex)
            {
                throw new RTX64Exception(String.Format("Failed to get the boot configurations!\n{0}\n", RTX64Exception.GetExtendedExceptionMessage(ex)));
            }

            return sb.ToString();
        }

        /// <summary>
        /// BCD element type codes that are queried for every boot entry. The second hex digit gives
        /// the value format, matching the summaries: 1 device, 2 string, 3 object, 5 integer, 6
        /// boolean. For example, 0x25000020 is 620757024 in decimal and holds an integer. The
        /// format follows the code, not the member's name prefix; the prefix only shapes the
        /// printed label.
        /// </summary>
        internal enum BcdOSLoaderElementTypes : uint
        {
            /// <summary>
            /// 553648129,        Device
            /// </summary>
            BcdOSLoaderDevice_OSDevice = 0x21000001,	//BcdOSLoaderDevice_OSDevice

            /// <summary>
            /// 570425346,        String            
            /// </summary>
            BcdOSLoaderString_SystemRoot = 0x22000002,	//BcdOSLoaderString_SystemRoot         

            /// <summary>
            /// 587202563,        Object
            /// </summary>
            BcdOSLoaderObject_AssociatedResumeObject = 0x23000003,  // BcdOSLoaderObject_AssociatedResumeObject

            /// <summary>
            /// 637534224,        Boolean
            /// </summary>
            BcdOSLoaderBoolean_DetectKernelAndHal = 0x26000010, //26000010 

            /// <summary>
            /// 570425361,        String
            /// </summary>
            BcdOSLoaderString_KernelPath = 0x22000011,  // BcdOSLoaderString_KernelPath

            /// <summary>
            /// 570425362,        String
            /// </summary>
            BcdOSLoaderString_HalPath = 0x22000012,         // BcdOSLoaderString_HalPath

            /// <summary>
            ///  570425363,        String
            /// </summary>
            BcdOSLoaderString_DbgTransportPath = 0x22000013,    // BcdOSLoaderString_DbgTransportPath

            /// <summary>
            /// 620757024,        Integer
            /// </summary>
            BcdOSLoaderInteger_NxPolicy = 0x25000020,   //NxPolicy

            /// <summary>
            /// 620757025,        Integer
            /// </summary>
            BcdOSLoaderInteger_PAEPolicy = 0x25000021,  //PAEPolicy

            /// <summary>
            /// 637534242,        Boolean
            /// </summary>
            BcdOSLoaderBoolean_WinPEMode = 0x26000022,	// WinPEMode

            /// <summary>
            /// 637534244,        Boolean
            /// </summary>
            BcdOSLoaderBoolean_DisableCrashAutoReboot = 0x26000024,		// DisableCrashAutoReboot

            /// <summary>
            /// 637534245,        Boolean
            /// </summary>
            BcdOSLoaderBoolean_UseLastGoodSettings = 0x26000025,		// UseLastGoodSettings

            /// <summary>
            /// 637534247,        Boolean 
            /// </summary>
            BcdOSLoaderBoolean_AllowPrereleaseSignatures = 0x26000027,		// AllowPrereleaseSignatures

            /// <summary>
            /// 637534256,        Boolean
            ///  </summary>
            BcdOSLoaderBoolean_NoLowMemory = 0x26000030,		// NoLowMemory

            /// <summary>
            /// 620757041,        integer
            /// </summary>
            BcdOSLoaderInteger_RemoveMemory = 0x25000031,		// RemoveMemory

            /// <summary>
            /// 620757042,        Integer
            /// </summary>
            BcdOSLoaderInteger_IncreaseUserVa = 0x25000032,     // IncreaseUserVa                 

            /// <summary>
            /// 637534272,        Boolean
            /// </summary>
            BcdOSLoaderBoolean_UseVgaDriver = 0x26000040,       // UseVgaDriver

            /// <summary>
            /// 637534273,        Boolean
            /// </summary>
            BcdOSLoaderBoolean_DisableBootDisplay = 0x26000041,     // DisableBootDisplay

            /// <summary>
            /// 637534274,        Boolean
            /// </summary>
            BcdOSLoaderBoolean_DisableVesaBios = 0x26000042,        // DisableVesaBios

            /// <summary>
            ///     637534275,        Boolean   
            /// </summary>
            BcdOSLoaderBoolean_DisableVgaMode = 0x26000043,     // DisableVgaMode

            /// <summary>
            /// 620757072,        Integer   
            /// </summary>
            BcdOSLoaderInteger_ClusterModeAddressing = 0x25000050,      //ClusterModeAddressing

            /// <summary>
            /// 637534289,        Boolean  
            /// </summary>
            BcdOSLoaderBoolean_UsePhysicalDestination = 0x26000051,     //UsePhysicalDestination

            /// <summary>
            /// 620757074,        Integer  
            /// </summary>
            BcdOSLoaderInteger_RestrictApicCluster = 0x25000052,        // RestrictApicCluster

            /// <summary>
            /// 637534292,        Boolean 
            /// </summary>
            BcdOSLoaderBoolean_UseLegacyApicMode = 0x26000054,      //UseLegacyApicMode

            /// <summary>
            /// 620757077,        Integer 
            /// </summary>
            BcdOSLoaderInteger_X2ApicPolicy = 0x25000055,       // X2ApicPolicy

            /// <summary>
            /// 637534304,        Boolean   
            /// </summary>
            BcdOSLoaderBoolean_UseBootProcessorOnly = 0x26000060,       // UseBootProcessorOnly

            /// <summary>
            /// 620757089,        Integer    
            /// </summary>
            BcdOSLoaderInteger_NumberOfProcessors = 0x25000061,     // NumberOfProcessors

            /// <summary>
            /// 637534306,        Boolean     
            /// </summary>
            BcdOSLoaderBoolean_ForceMaximumProcessors = 0x26000062,     // ForceMaximumProcessors

            /// <summary>
            /// 620757091,        Integer    
            /// </summary>
            BcdOSLoaderInteger_ProcessorConfigurationFlags = 0x25000063,        //ProcessorConfigurationFlags

            /// <summary>
            /// 637534308,        Boolean      
            /// </summary>
            BcdOSLoaderBoolean_MaximizeGroupsCreated = 0x26000064,      // MaximizeGroupsCreated

            /// <summary>
            /// 637534309,        Boolean      
            /// </summary>
            BcdOSLoaderBoolean_ForceGroupAwareness = 0x26000065,        // ForceGroupAwareness

            /// <summary>
            /// 620757094,        Integer    
            /// </summary>
            BcdOSLoaderInteger_GroupSize = 0x25000066,      // GroupSize

            /// <summary>
            /// 637534320,        Boolean              
            /// </summary>
            BcdOSLoaderBoolean_UseFirmwarePciSettings = 0x26000070,     // UseFirmwarePciSettings

            /// <summary>
            /// 620757105,        Integer                
            /// </summary>
            BcdOSLoaderInteger_MsiPolicy = 0x25000071,      // MsiPolicy

            /// <summary>
            /// 620757120,        Integer      
            /// </summary>
            BcdOSLoaderInteger_SafeBoot = 0x25000080,       // SafeBoot            

            /// <summary>
            /// 637534337,        Boolean  
            /// SafeBootAlternateShell
            /// </summary>
            BcdOSLoaderBoolean_SafeBootAlternateShell = 0x26000081,     // SafeBootAlternateShell

            /// <summary>
            /// 637534352,        Boolean                 
            /// </summary>
            BcdOSLoaderBoolean_BootLogInitialization = 0x26000090,      // BootLogInitialization

            /// <summary>
            /// 637534353,        Boolean                  
            /// </summary>
            BcdOSLoaderBoolean_VerboseObjectLoadMode = 0x26000091,      // VerboseObjectLoadMode

            /// <summary>
            /// 637534368,        Boolean                         
            /// </summary>
            BcdOSLoaderBoolean_KernelDebuggerEnabled = 0x260000A0,  //KernelDebuggerEnabled

            /// <summary>
            /// 637534369,        Boolean                           
            /// </summary>
            BcdOSLoaderBoolean_DebuggerHalBreakpoint = 0x260000A1,      // DebuggerHalBreakpoint

            /// <summary>
            /// 637534370,        Boolean                          
            /// </summary>
            BcdOSLoaderBoolean_UsePlatformClock = 0x260000A2,       // UsePlatformClock

            /// <summary>
            /// 637534371,        Boolean      
            /// </summary>
            BcdOSLoaderBoolean_ForceLegacyPlatform = 0x260000A3,        // ForceLegacyPlatform

            /// <summary>
            /// 620757158,        Integer                 
            /// </summary>
            BcdOSLoaderInteger_TscSyncPolicy = 0x250000A6,      // TscSyncPolicy

            /// <summary>
            /// 637534384,        Boolean                   
            /// </summary>
            BcdOSLoaderBoolean_EmsEnabled = 0x260000B0,     //EmsEnabled

            /// <summary>
            /// 620757185,        Integer  
            /// </summary>
            BcdOSLoaderInteger_DriverLoadFailurePolicy = 0x250000c1,        // DriverLoadFailurePolicy

            /// <summary>
            /// 620757186,        Integer  
            /// </summary>
            BcdOSLoaderInteger_BootMenuPolicy = 0x250000c2,     // BootMenuPolicy

            /// <summary>
            /// 637534403,        Boolean                          
            /// </summary>
            BcdOSLoaderBoolean_AdvancedOptionsOneTime = 0x260000C3,     // AdvancedOptionsOneTime

            /// <summary>
            /// 620757216,        Integer  
            /// </summary>
            BcdOSLoaderInteger_BootStatusPolicy = 0x250000E0,       // BootStatusPolicy

            /// <summary>
            /// 637534433,        Boolean    
            /// </summary>
            BcdOSLoaderBoolean_DisableElamDrivers = 0x260000E1,     //DisableElamDrivers

            /// <summary>
            /// 620757232,        Integer                          
            /// </summary>
            BcdOSLoaderInteger_HypervisorLaunchType = 0x250000F0,       // HypervisorLaunchType

            /// <summary>
            /// 637534450,        Boolean                      
            /// </summary>
            BcdOSLoaderBoolean_HypervisorDebuggerEnabled = 0x260000F2,      // HypervisorDebuggerEnabled

            /// <summary>
            /// 620757235,        Integer                      
            /// </summary>
            BcdOSLoaderInteger_HypervisorDebuggerType = 0x250000F3,     //HypervisorDebuggerType

            /// <summary>
            /// 620757236,        Integer                      
            /// </summary>
            BcdOSLoaderInteger_HypervisorDebuggerPortNumber = 0x250000F4,       // HypervisorDebuggerPortNumber

            /// <summary>
            /// 620757237,        Integer                      
            /// </summary>
            BcdOSLoaderInteger_HypervisorDebuggerBaudrate = 0x250000F5,     //HypervisorDebuggerBaudrate

            /// <summary>
            /// 620757238,        Integer                      
            /// </summary>
            BcdOSLoaderInteger_HypervisorDebugger1394Channel = 0x250000F6,      //HypervisorDebugger1394Channel

            /// <summary>
            /// 620757239,        Integer                      
            /// </summary>
            BcdOSLoaderInteger_BootUxPolicy = 0x250000F7,       // BootUxPolicy

            /// <summary>
            /// 570425593,        String                       
            /// </summary>
            BcdOSLoaderString_HypervisorDebuggerBusParams = 0x220000F9,     //HypervisorDebuggerBusParams

            /// <summary>
            /// 620757242,        Integer                      
            /// </summary>
            BcdOSLoaderInteger_HypervisorNumProc = 0x250000FA,      // HypervisorNumProc

            /// <summary>
            /// 620757243,        Integer                      
            /// </summary>
            BcdOSLoaderInteger_HypervisorRootProcPerNode = 0x250000FB,      //HypervisorRootProcPerNode

            /// <summary>
            /// 637534460,        Boolean                      
            /// </summary>
            BcdOSLoaderBoolean_HypervisorUseLargeVTlb = 0x260000FC,     //HypervisorUseLargeVTlb

            /// <summary>
            /// 620757245,        Integer                      
            /// </summary>
            BcdOSLoaderInteger_HypervisorDebuggerNetHostIp = 0x250000FD,        //HypervisorDebuggerNetHostIp

            /// <summary>
            /// 620757246,        Integer                      
            /// </summary>
            BcdOSLoaderInteger_HypervisorDebuggerNetHostPort = 0x250000FE,      // HypervisorDebuggerNetHostPort

            /// <summary>
            /// 620757248,        Integer                      
            /// </summary>
            BcdOSLoaderInteger_TpmBootEntropyPolicy = 0x25000100,       // TpmBootEntropyPolicy

            /// <summary>
            /// 570425616,        String                       
            /// </summary>
            BcdOSLoaderString_HypervisorDebuggerNetKey = 0x22000110,    //  HypervisorDebuggerNetKey

            /// <summary>
            /// 637534484,        Boolean                      
            /// </summary>
            BcdOSLoaderBoolean_HypervisorDebuggerNetDhcp = 0x26000114,      //HypervisorDebuggerNetDhcp

            /// <summary>
            /// 620757269,        Integer                           
            /// </summary>
            BcdOSLoaderInteger_HypervisorIommuPolicy = 0x25000115,      //HypervisorIommuPolicy

            /// <summary>
            /// 620757291,        Integer                    
            /// </summary>
            BcdOSLoaderInteger_XSaveDisable = 0x2500012B,       // XSaveDisable
        };
    }
}
