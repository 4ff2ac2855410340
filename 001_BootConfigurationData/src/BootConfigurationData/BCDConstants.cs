// The documented constants of the boot configuration data (BCD) WMI provider: element type codes
// and the values of the integer elements that BCDNameLookUp names. BCDNameLookUp keys them by
// Type.ToString(), so they stay in this top-level namespace.
namespace BCDConstants
{
    /// <summary>
    /// The type codes read as hex digits. The first digit is the element class, the second is the
    /// data format as numbered in BcdDataFormats, and the low 24 bits are the subtype. For example,
    /// 0x25000004 is class 2, format 5 (Integer), subtype 4. The boot manager, OS loader and resume
    /// enums all use class 2.
    /// </summary>
    public enum BcdBootMgrElementTypes : uint
    {
        BcdBootMgrObjectList_DisplayOrder = 0x24000001,
        BcdBootMgrObjectList_BootSequence = 0x24000002,
        /// <summary>
        /// Class 2 codes repeat across object kinds. 0x23000003 is DefaultObject here but
        /// AssociatedResumeObject for an OS loader. A code therefore names an element only together
        /// with the enum of the object it was read from.
        /// </summary>
        BcdBootMgrObject_DefaultObject = 0x23000003,
        BcdBootMgrInteger_Timeout = 0x25000004,
        BcdBootMgrBoolean_AttemptResume = 0x26000005,
        BcdBootMgrObject_ResumeObject = 0x23000006,
        BcdBootMgrObjectList_ToolsDisplayOrder = 0x24000010,
        BcdBootMgrBoolean_DisplayBootMenu = 0x26000020,
        BcdBootMgrBoolean_NoErrorDisplay = 0x26000021,
        BcdBootMgrDevice_BcdDevice = 0x21000022,
        BcdBootMgrString_BcdFilePath = 0x22000023,
        BcdBootMgrBoolean_ProcessCustomActionsFirst = 0x26000028,
        BcdBootMgrIntegerList_CustomActionsList = 0x27000030,
        BcdBootMgrBoolean_PersistBootSequence = 0x26000031,
    }

    /// <summary>
    /// These are the format digits of an element type code, so (code &gt;&gt; 24) &amp; 0xF gives
    /// the format. For 0x14000006 that is 4, ObjectList.
    /// </summary>
    public enum BcdDataFormats : uint
    {
        Device = 1,
        String = 2,
        Object = 3,
        ObjectList = 4,
        Integer = 5,
        Boolean = 6,
        IntegerList = 7,
    }

    /// <summary>
    /// Device class codes start with 3, so they never collide with the class 1, 2 or 4 codes.
    /// </summary>
    public enum BcdDeviceObjectElementTypes : uint
    {
        BcdDeviceInteger_RamdiskImageOffset = 0x35000001,
        BcdDeviceInteger_TftpClientPort = 0x35000002,
        BcdDeviceInteger_SdiDevice = 0x31000003,
        BcdDeviceInteger_SdiPath = 0x32000004,
        BcdDeviceInteger_RamdiskImageLength = 0x35000005,
        BcdDeviceBoolean_RamdiskExportAsCd = 0x36000006,
        BcdDeviceInteger_RamdiskTftpBlockSize = 0x36000007,
        BcdDeviceInteger_RamdiskTftpWindowSize = 0x36000008,
        BcdDeviceBoolean_RamdiskMulticastEnabled = 0x36000009,
        BcdDeviceBoolean_RamdiskMulticastTftpFallback = 0x3600000A,
        BcdDeviceBoolean_RamdiskTftpVarWindow = 0x3600000B,
    }

    /// <summary>
    /// These are small type numbers, not element type codes. The first four match
    /// BcdSetup_DeviceType: Boot, Partition, File and Ramdisk are 1 to 4 in both.
    /// </summary>
    public enum BcdDeviceTypes : uint
    {
        BootDevice = 1,
        PartitionDevice = 2,
        FileDevice = 3,
        RamdiskDevice = 4,
        UnknownDevice = 5,
        QualifiedPartition = 6,
        VMBusDevice = 7,
        LocateDevice = 8,
        UriDevice = 9,
        CompositeDevice = 10,
    }

    /// <summary>
    /// An enum named Bcd&lt;Group&gt;_&lt;Name&gt; lists the values of the integer element
    /// Bcd&lt;Group&gt;Integer_&lt;Name&gt;. For example, this one holds the values of
    /// BcdLibraryInteger_ConfigAccessPolicy (0x15000047).
    /// </summary>
    public enum BcdLibrary_ConfigAccessPolicy : uint
    {
        ConfigAccessPolicyDefault = 0,
        ConfigAccessPolicyDisallowMmConfig = 1,
    }

    public enum BcdLibrary_DebuggerStartPolicy : uint
    {
        DebuggerStartActive = 0,
        DebuggerStartAutoEnable = 1,
        DebuggerStartDisable = 2,
    }

    public enum BcdLibrary_DebuggerType : uint
    {
        DebuggerSerial = 0,
        Debugger1394 = 1,
        DebuggerUsb = 2,
        DebuggerNet = 3,
        DebuggerLocal = 4,
    }

    public enum BcdLibrary_FirstMegabytePolicy : uint
    {
        FirstMegabytePolicyUseNone = 0,
        FirstMegabytePolicyUseAll = 1,
        FirstMegabytePolicyUsePrivate = 2,
    }

    public enum BcdLibrary_SiPolicy : uint
    {
        SiPolicyDefault = 0,
        SiPolicyEnforce = 1,
    }

    /// <summary>
    /// Library class codes start with 1, so they do not overlap the class 2 codes of the boot
    /// manager, OS loader and resume enums.
    /// </summary>
    public enum BcdLibraryElementTypes : uint
    {
        BcdLibraryDevice_ApplicationDevice = 0x11000001,
        BcdLibraryString_ApplicationPath = 0x12000002,
        BcdLibraryString_Description = 0x12000004,
        BcdLibraryString_PreferredLocale = 0x12000005,
        BcdLibraryObjectList_InheritedObjects = 0x14000006,
        BcdLibraryInteger_TruncatePhysicalMemory = 0x15000007,
        BcdLibraryObjectList_RecoverySequence = 0x14000008,
        BcdLibraryBoolean_AutoRecoveryEnabled = 0x16000009,
        BcdLibraryIntegerList_BadMemoryList = 0x1700000A,
        BcdLibraryBoolean_AllowBadMemoryAccess = 0x1600000B,
        BcdLibraryInteger_FirstMegabytePolicy = 0x1500000C,
        BcdLibraryInteger_RelocatePhysicalMemory = 0x1500000D,
        BcdLibraryInteger_AvoidLowPhysicalMemory = 0x1500000E,
        BcdLibraryBoolean_DebuggerEnabled = 0x16000010,
        BcdLibraryInteger_DebuggerType = 0x15000011,
        BcdLibraryInteger_SerialDebuggerPortAddress = 0x15000012,
        BcdLibraryInteger_SerialDebuggerPort = 0x15000013,
        BcdLibraryInteger_SerialDebuggerBaudRate = 0x15000014,
        BcdLibraryInteger_1394DebuggerChannel = 0x15000015,
        BcdLibraryString_UsbDebuggerTargetName = 0x12000016,
        BcdLibraryBoolean_DebuggerIgnoreUsermodeExceptions = 0x16000017,
        BcdLibraryInteger_DebuggerStartPolicy = 0x15000018,
        BcdLibraryString_DebuggerBusParameters = 0x12000019,
        BcdLibraryInteger_DebuggerNetHostIP = 0x1500001A,
        BcdLibraryInteger_DebuggerNetPort = 0x1500001B,
        BcdLibraryBoolean_DebuggerNetDhcp = 0x1600001C,
        BcdLibraryString_DebuggerNetKey = 0x1200001D,
        BcdLibraryBoolean_EmsEnabled = 0x16000020,
        BcdLibraryInteger_EmsPort = 0x15000022,
        BcdLibraryInteger_EmsBaudRate = 0x15000023,
        BcdLibraryString_LoadOptionsString = 0x12000030,
        BcdLibraryBoolean_DisplayAdvancedOptions = 0x16000040,
        BcdLibraryBoolean_DisplayOptionsEdit = 0x16000041,
        BcdLibraryDevice_BsdLogDevice = 0x11000043,
        BcdLibraryString_BsdLogPath = 0x12000044,
        BcdLibraryBoolean_GraphicsModeDisabled = 0x16000046,
        BcdLibraryInteger_ConfigAccessPolicy = 0x15000047,
        BcdLibraryBoolean_DisableIntegrityChecks = 0x16000048,
        BcdLibraryBoolean_AllowPrereleaseSignatures = 0x16000049,
        BcdLibraryString_FontPath = 0x1200004A,
        BcdLibraryInteger_SiPolicy = 0x1500004B,
        BcdLibraryInteger_FveBandId = 0x1500004C,
        BcdLibraryBoolean_ConsoleExtendedInput = 0x16000050,
        BcdLibraryInteger_GraphicsResolution = 0x15000052,
        BcdLibraryBoolean_RestartOnFailure = 0x16000053,
        BcdLibraryBoolean_GraphicsForceHighestMode = 0x16000054,
        BcdLibraryBoolean_IsolatedExecutionContext = 0x16000060,
        BcdLibraryBoolean_BootUxDisable = 0x1600006C,
        BcdLibraryBoolean_BootShutdownDisabled = 0x16000074,
        BcdLibraryIntegerList_AllowedInMemorySettings = 0x17000077,
        BcdLibraryBoolean_ForceFipsCrypto = 0x16000079,
    }

    public enum BcdMemDiag_TestMix : uint
    {
        Basic = 0,
        Extended = 1,
    }

    public enum BcdMemDiag_TesttoFail : uint
    {
        StopOnFirstFailure = 0,
        RunAllTests = 1,
    }

    public enum BcdOSLoader_BootStatusPolicy : uint
    {
        DisplayAllFailures = 0,
        IgnoreAllFailures = 1,
        IgnoreShutdownFailures = 2,
        IgnoreBootFailures = 3,
    }

    public enum BcdOSLoader_BootUxPolicy : uint
    {
        Disabled = 0,
        Basic = 1,
        Standard = 2,
    }

    public enum BcdOSLoader_DriverLoadFailurePolicy : uint
    {
        Fatal = 0,
        UseErrorControl = 1,
    }

    /// <summary>
    /// The values are not the library debugger numbers. Net is 2 here but DebuggerNet is 3 in
    /// BcdLibrary_DebuggerType, so a value cannot be carried from one element to the other by name.
    /// </summary>
    public enum BcdOSLoader_HypervisorDebuggerType : uint
    {
        Serial = 0,
        Ieee1394 = 1,
        Net = 2,
    }

    public enum BcdOSLoader_HypervisorLaunchType : uint
    {
        Off = 0,
        Auto = 1,
    }

    public enum BcdOSLoader_NxPolicy : uint
    {
        OptIn = 0,
        OptOut = 1,
        AlwaysOff = 2,
        AlwaysOn = 3,
    }

    /// <summary>
    /// The same names carry different numbers across these enums. ForceEnable is 1 here but 2 in
    /// BcdOSLoader_TpmBootEntropyPolicy.
    /// </summary>
    public enum BcdOSLoader_PAEPolicy : uint
    {
        Default = 0,
        ForceEnable = 1,
        ForceDisable = 2,
    }

    public enum BcdOSLoader_SafeBoot : uint
    {
        Minimal = 0,
        Network = 1,
        DsRepair = 2,
    }

    public enum BcdOSLoader_TpmBootEntropyPolicy : uint
    {
        Default = 0,
        ForceDisable = 1,
        ForceEnable = 2,
    }

    public enum BcdOSLoader_X2APICPolicy : uint
    {
        Default = 0,
        Disable = 1,
        Enable = 2,
    }

    public enum BcdOSLoaderElementTypes : uint
    {
        BcdOSLoaderDevice_OSDevice = 0x21000001,
        BcdOSLoaderString_SystemRoot = 0x22000002,
        BcdOSLoaderObject_AssociatedResumeObject = 0x23000003,
        BcdOSLoaderBoolean_DetectKernelAndHal = 0x26000010,
        BcdOSLoaderString_KernelPath = 0x22000011,
        BcdOSLoaderString_HalPath = 0x22000012,
        BcdOSLoaderString_DbgTransportPath = 0x22000013,
        BcdOSLoaderInteger_NxPolicy = 0x25000020,
        BcdOSLoaderInteger_PAEPolicy = 0x25000021,
        BcdOSLoaderBoolean_WinPEMode = 0x26000022,
        BcdOSLoaderBoolean_DisableCrashAutoReboot = 0x26000024,
        BcdOSLoaderBoolean_UseLastGoodSettings = 0x26000025,
        BcdOSLoaderBoolean_AllowPrereleaseSignatures = 0x26000027,
        BcdOSLoaderBoolean_NoLowMemory = 0x26000030,
        BcdOSLoaderInteger_RemoveMemory = 0x25000031,
        BcdOSLoaderInteger_IncreaseUserVa = 0x25000032,
        BcdOSLoaderBoolean_UseVgaDriver = 0x26000040,
        BcdOSLoaderBoolean_DisableBootDisplay = 0x26000041,
        BcdOSLoaderBoolean_DisableVesaBios = 0x26000042,
        BcdOSLoaderBoolean_DisableVgaMode = 0x26000043,
        BcdOSLoaderInteger_ClusterModeAddressing = 0x25000050,
        BcdOSLoaderBoolean_UsePhysicalDestination = 0x26000051,
        BcdOSLoaderInteger_RestrictApicCluster = 0x25000052,
        BcdOSLoaderBoolean_UseLegacyApicMode = 0x26000054,
        BcdOSLoaderInteger_X2ApicPolicy = 0x25000055,
        BcdOSLoaderBoolean_UseBootProcessorOnly = 0x26000060,
        BcdOSLoaderInteger_NumberOfProcessors = 0x25000061,
        BcdOSLoaderBoolean_ForceMaximumProcessors = 0x26000062,
        BcdOSLoaderInteger_ProcessorConfigurationFlags = 0x25000063,
        BcdOSLoaderBoolean_MaximizeGroupsCreated = 0x26000064,
        BcdOSLoaderBoolean_ForceGroupAwareness = 0x26000065,
        BcdOSLoaderInteger_GroupSize = 0x25000066,
        BcdOSLoaderBoolean_UseFirmwarePciSettings = 0x26000070,
        BcdOSLoaderInteger_MsiPolicy = 0x25000071,
        BcdOSLoaderInteger_SafeBoot = 0x25000080,
        BcdOSLoaderBoolean_SafeBootAlternateShell = 0x26000081,
        BcdOSLoaderBoolean_BootLogInitialization = 0x26000090,
        BcdOSLoaderBoolean_VerboseObjectLoadMode = 0x26000091,
        BcdOSLoaderBoolean_KernelDebuggerEnabled = 0x260000A0,
        BcdOSLoaderBoolean_DebuggerHalBreakpoint = 0x260000A1,
        BcdOSLoaderBoolean_UsePlatformClock = 0x260000A2,
        BcdOSLoaderBoolean_ForceLegacyPlatform = 0x260000A3,
        BcdOSLoaderInteger_TscSyncPolicy = 0x250000A6,
        BcdOSLoaderBoolean_EmsEnabled = 0x260000B0,
        BcdOSLoaderInteger_DriverLoadFailurePolicy = 0x250000c1,
        BcdOSLoaderInteger_BootMenuPolicy = 0x250000c2,
        BcdOSLoaderBoolean_AdvancedOptionsOneTime = 0x260000C3,
        BcdOSLoaderInteger_BootStatusPolicy = 0x250000E0,
        BcdOSLoaderBoolean_DisableElamDrivers = 0x260000E1,
        BcdOSLoaderInteger_HypervisorLaunchType = 0x250000F0,
        BcdOSLoaderBoolean_HypervisorDebuggerEnabled = 0x260000F2,
        BcdOSLoaderInteger_HypervisorDebuggerType = 0x250000F3,
        BcdOSLoaderInteger_HypervisorDebuggerPortNumber = 0x250000F4,
        BcdOSLoaderInteger_HypervisorDebuggerBaudrate = 0x250000F5,
        BcdOSLoaderInteger_HypervisorDebugger1394Channel = 0x250000F6,
        BcdOSLoaderInteger_BootUxPolicy = 0x250000F7,
        BcdOSLoaderString_HypervisorDebuggerBusParams = 0x220000F9,
        BcdOSLoaderInteger_HypervisorNumProc = 0x250000FA,
        BcdOSLoaderInteger_HypervisorRootProcPerNode = 0x250000FB,
        BcdOSLoaderBoolean_HypervisorUseLargeVTlb = 0x260000FC,
        BcdOSLoaderInteger_HypervisorDebuggerNetHostIp = 0x250000FD,
        BcdOSLoaderInteger_HypervisorDebuggerNetHostPort = 0x250000FE,
        BcdOSLoaderInteger_TpmBootEntropyPolicy = 0x25000100,
        BcdOSLoaderString_HypervisorDebuggerNetKey = 0x22000110,
        BcdOSLoaderBoolean_HypervisorDebuggerNetDhcp = 0x26000114,
        BcdOSLoaderInteger_HypervisorIommuPolicy = 0x25000115,
        BcdOSLoaderInteger_XSaveDisable = 0x2500012B,
    }

    public enum BcdResumeElementTypes : uint
    {
        BcdResumeBoolean_UseCustomSettings = 0x26000003,
        BcdResumeDevice_AssociatedOsDevice = 0x21000005,
        BcdResumeBoolean_DebugOptionEnabled = 0x26000006,
        BcdResumeInteger_BootMenuPolicy = 0x25000008,
    }

    /// <summary>
    /// These are the values of BcdSetupInteger_DeviceType (0x45000001). Setup template codes start
    /// with 4.
    /// </summary>
    public enum BcdSetup_DeviceType : uint
    {
        Boot = 1,
        Partition = 2,
        File = 3,
        Ramdisk = 4,
    }

    public enum BcdSetupTemplateElementTypes : uint
    {
        BcdSetupInteger_DeviceType = 0x45000001,
        BcdSetupString_ApplicationRelativePath = 0x42000002,
        BcdSetupString_RamdiskDeviceRelativePath = 0x42000003,
        BcdSetupBoolean_OmitOsLoaderElements = 0x46000004,
        BcdSetupIntegerList_ElementsToMigrateList = 0x47000006,
        BcdSetupBoolean_RecoveryOs = 0x46000010,
    }
}
