namespace Rtx64ControlPanel
{
    using System;
    using System.ComponentModel;
    using System.ServiceProcess;
    using System.Management;
    using System.Windows;
    using System.Windows.Input;
    using IntervalZero.RTX64;
    public static partial class RoutedCommands
    {
        /// <summary>
        /// The static constructor runs once, before the first use of any static member of
        /// RoutedCommands, so every command and binding below already exists when a window first
        /// reads one. If any statement here throws, the runtime marks the type as failed, and every
        /// later access to RoutedCommands throws TypeInitializationException. A single failure here
        /// disables every command in the panel, not just the one that failed.
        /// </summary>
        static RoutedCommands()
        {
            // Each command is assigned before the binding that references it. The CommandBinding
            // constructor receives the command instance, so building a binding ahead of its
            // command would pass it null. Keep that pair order when adding or moving entries. The
            // first argument is the display text and the second is the command's Name.
            AddIpv4ConfigurationCmd = new RoutedUICommand("AddIpv4Configuration", "AddIpv4ConfigurationCmd", typeof(RoutedCommands));
            AddIpv4ConfigurationCmdBinding = new CommandBinding(AddIpv4ConfigurationCmd, AddIpv4Configuration_Executed, AddIpv4Configuration_CanExecute);
            CatPriorityCmd = new RoutedUICommand("CatPriorityCmd", "CatPriorityCmd", typeof(RoutedCommands));
            CatPriorityCmdBinding = new CommandBinding(CatPriorityCmd, CatPriority_Executed, CatPriority_CanExecute);
            DefaultTimeQuantumCmd = new RoutedUICommand("DefaultTimeQuantum", "DefaultTimeQuantumCmd", typeof(RoutedCommands));
            DefaultTimeQuantumCmdBinding = new CommandBinding(DefaultTimeQuantumCmd, DefaultTimeQuantum_Executed, DefaultTimeQuantum_CanExecute);
            EnableSpeedStepCmd = new RoutedUICommand("EnableSpeedStep", "EnableSpeedStepCmd", typeof(RoutedCommands));
            EnableSpeedStepCmdBinding = new CommandBinding(EnableSpeedStepCmd, EnableSpeedStep_Executed, EnableSpeedStep_CanExecute);
            EnableWatchdogTimeOutCmd = new RoutedUICommand("EnableWatchdogTimeOut", "EnableWatchdogTimeOutCmd", typeof(RoutedCommands));
            // This binding field is named EnableWatchdogTimeOutBinding, without the "Cmd" suffix
            // used by most other binding fields. Search for it by the command it binds.
            EnableWatchdogTimeOutBinding = new CommandBinding(EnableWatchdogTimeOutCmd, EnableWatchdogTimeOut_Executed, EnableWatchdogTimeOut_CanExecute);
            FreeStackOnTerminateThreadCmd = new RoutedUICommand("FreeStackOnTerminateThread", "FreeStackOnTerminateThreadCmd", typeof(RoutedCommands));
            FreeStackOnTerminateThreadCmdBinding = new CommandBinding(FreeStackOnTerminateThreadCmd, FreeStackOnTerminateThread_Executed, FreeStackOnTerminateThread_CanExecute);
            HalTimerPeriodCmd = new RoutedUICommand("HalTimerPeriod", "HalTimerPeriodCmd", typeof(RoutedCommands));
            HalTimerPeriodCmdBinding = new CommandBinding(HalTimerPeriodCmd, HalTimerPeriod_Executed, HalTimerPeriod_CanExecute);
            LaunchActivationUtilityCmd = new RoutedUICommand("LaunchActivationUtility", "LaunchActivationUtilityCmd", typeof(RoutedCommands));
            LaunchActivationUtilityCmdBinding = new CommandBinding(LaunchActivationUtilityCmd, LaunchActivationUtility_Executed, LaunchActivationUtility_CanExecute);
            // Starts signaled, so the first WaitOne returns at once and resets the event. After
            // that, each Set lets exactly one waiting caller through, and the event then resets
            // itself. Changing the initial state to false would block the first waiter until some
            // other path calls Set.
            AllowClose = new System.Threading.AutoResetEvent(true);
            // Setting Source loads the XAML right away, inside the static constructor. If the
            // resource path is wrong or the dictionary fails to parse, the whole class becomes
            // unusable, as described above. The URI is relative to this assembly's component
            // resources, so the assembly name in the path must match.
            ControlPanelResourceDict = new ResourceDictionary { Source = new Uri("/Rtx64ControlPanel;component/Rtx64ControlPanelResourceDictionary.xaml", UriKind.RelativeOrAbsolute) };
            // This is a dedicated object used only as a lock target. Both StackLock and ProgLock
            // are created once here and never replaced. Code that locks on one of them always
            // locks the same instance.
            StackLock = new object();
            LaunchControlPanelCmd = new RoutedUICommand("LaunchControlPanel", "LaunchControlPanelCmd", typeof(RoutedCommands));
            LaunchControlPanelCmdBinding = new CommandBinding(LaunchControlPanelCmd, LaunchControlPanel_Executed, LaunchControlPanel_CanExecute);
            LaunchRelativeShellCmd = new RoutedUICommand("LaunchRelativeShellCmd", "LaunchRelativeShellCmd", typeof(RoutedCommands));
            // The binding field is LaunchRelativeCmdBinding, while the command is
            // LaunchRelativeShellCmd. Match the two by the constructor argument, not by name.
            LaunchRelativeCmdBinding = new CommandBinding(LaunchRelativeShellCmd, LaunchRelativeShell_Executed, LaunchRelativeShell_CanExecute);
            LaunchRtx64AnalyzerCmd = new RoutedUICommand("LaunchRtx64Analyzer", "LaunchRtx64AnalyzerCmd", typeof(RoutedCommands));
            LaunchRtx64AnalyzerCmdBinding = new CommandBinding(LaunchRtx64AnalyzerCmd, LaunchRtx64Analyzer_Executed, LaunchRtx64Analyzer_CanExecute);
            LaunchShellCmd = new RoutedUICommand("LaunchShellCmd", "LaunchShellCmd", typeof(RoutedCommands));
            LaunchShellCmdBinding = new CommandBinding(LaunchShellCmd, LaunchShell_Executed, LaunchShell_CanExecute);
            // The display text "SetInteruptProcessor" is shared with the interrupt ideal processor
            // and MTU commands. Several network commands also share the text
            // "SetNetworkInterface". The Text value therefore does not identify a command, and
            // only the instance or the Name distinguishes them.
            SetNetworkInterfaceLinkStatusIdealProcessorCmd = new RoutedUICommand("SetInteruptProcessor", "SetNetworkInterfaceLinkStatusIdealProcessorCmd", typeof(RoutedCommands));
            SetNetworkInterfaceLinkStatusIdealProcessorCmdBinding = new CommandBinding(SetNetworkInterfaceLinkStatusIdealProcessorCmd, SetNetworkInterfaceLinkStatusIdealProcessor_Executed, SetNetworkInterfaceLinkStatusIdealProcessor_CanExecute);
            LocalMemoryPoolExpandSizeCmd = new RoutedUICommand("LocalMemoryPoolExpandSize", "LocalMemoryPoolExpandSizeCmd", typeof(RoutedCommands));
            LocalMemoryPoolExpandSizeCmdBinding = new CommandBinding(LocalMemoryPoolExpandSizeCmd, LocalMemoryPoolExpandSize_Executed, LocalMemoryPoolExpandSize_CanExecute);
            LocalMemoryPoolInitialSizeCmd = new RoutedUICommand("LocalMemoryPoolInitialSize", "LocalMemoryPoolInitialSizeCmd", typeof(RoutedCommands));
            LocalMemoryPoolInitialSizeCmdBinding = new CommandBinding(LocalMemoryPoolInitialSizeCmd, LocalMemoryPoolInitialSize_Executed, LocalMemoryPoolInitialSize_CanExecute);
            MbaPriorityCmd = new RoutedUICommand("MbaPriorityCmd", "MbaPriorityCmd", typeof(RoutedCommands));
            MbaPriorityCmdBinding = new CommandBinding(MbaPriorityCmd, MbaPriority_Executed, MbaPriority_CanExecute);
            MemoryAutoExpandCmd = new RoutedUICommand("MemoryAutoExpand", "MemoryAutoExpandCmd", typeof(RoutedCommands));
            MemoryAutoExpandCmdBinding = new CommandBinding(MemoryAutoExpandCmd, MemoryAutoExpand_Executed, MemoryAutoExpand_CanExecute);
            MemoryAutoShrinkCmd = new RoutedUICommand("MemoryAutoShrink", "MemoryAutoShrinkCmd", typeof(RoutedCommands));
            MemoryAutoShrinkCmdBinding = new CommandBinding(MemoryAutoShrinkCmd, MemoryAutoShrink_Executed, MemoryAutoShrink_CanExecute);
            ModifyIpv4ConfigurationCmd = new RoutedUICommand("ModifyIpv4Configuration", "ModifyIpv4ConfigurationCmd", typeof(RoutedCommands));
            ModifyIpv4ConfigurationCmdBinding = new CommandBinding(ModifyIpv4ConfigurationCmd, ModifyIpv4Configuration_Executed, ModifyIpv4Configuration_CanExecute);
            MonitorAutoRotateLogFilesCmd = new RoutedUICommand("MonitorAutoRotateLogFiles", "MonitorAutoRotateLogFilesCmd", typeof(RoutedCommands));
            MonitorAutoRotateLogFilesCmdBinding = new CommandBinding(MonitorAutoRotateLogFilesCmd, MonitorAutoRotateLogFiles_Executed, MonitorAutoRotateLogFiles_CanExecute);
            MonitorAutoStartCmd = new RoutedUICommand("MonitorAutoStart", "MonitorAutoStartCmd", typeof(RoutedCommands));
            MonitorAutoStartCmdBinding = new CommandBinding(MonitorAutoStartCmd, MonitorAutoStart_Executed, MonitorAutoStart_CanExecute);
            MonitorEnableAllEventsCmd = new RoutedUICommand("MonitorEnableAllEvents", "MonitorEnableAllEventsCmd", typeof(RoutedCommands));
            MonitorEnableAllEventsCmdBinding = new CommandBinding(MonitorEnableAllEventsCmd, MonitorEnableAllEvents_Executed, MonitorEnableAllEvents_CanExecute);
            MonitorEnableCmd = new RoutedUICommand("MonitorEnable", "MonitorEnableCmd", typeof(RoutedCommands));
            MonitorEnableCmdBinding = new CommandBinding(MonitorEnableCmd, MonitorEnable_Executed, MonitorEnable_CanExecute);
            MonitorEnableEventCmd = new RoutedUICommand("MonitorEnableEvent", "MonitorEnableEventCmd", typeof(RoutedCommands));
            MonitorEnableEventCmdBinding = new CommandBinding(MonitorEnableEventCmd, MonitorEnableEvent_Executed, MonitorEnableEvent_CanExecute);
            MonitorLogFolderCmd = new RoutedUICommand("MonitorLogFolder", "MonitorLogFolderCmd", typeof(RoutedCommands));
            MonitorLogFolderCmdBinding = new CommandBinding(MonitorLogFolderCmd, MonitorLogFolder_Executed, MonitorLogFolder_CanExecute);
            MonitorLogSizeMaxCmd = new RoutedUICommand("MonitorLogSizeMax", "MonitorLogSizeMaxCmd", typeof(RoutedCommands));
            MonitorLogSizeMaxCmdBinding = new CommandBinding(MonitorLogSizeMaxCmd, MonitorLogSizeMax_Executed, MonitorLogSizeMax_CanExecute);
            // The command's Name is "MonitorMTBSizeCmd", with capital letters, while the field is
            // MonitorMtbSizeCmd. Anything that looks the command up by Name must use the Name's
            // spelling.
            MonitorMtbSizeCmd = new RoutedUICommand("MonitorMTBSize", "MonitorMTBSizeCmd", typeof(RoutedCommands));
            MonitorMtbSizeCmdBinding = new CommandBinding(MonitorMtbSizeCmd, MonitorMTBSize_Executed, MonitorMTBSize_CanExecute);
            NavigateToPageCmd = new RoutedUICommand("NavigateToPage", "NavigateToPageCmd", typeof(RoutedCommands));
            NavigateToPageCmdBinding = new CommandBinding(NavigateToPageCmd, NavigateToPage_Executed, NavigateToPage_CanExecute);
            OpenHelpCmd = new RoutedUICommand("OpenHelp", "OpenHelpCmd", typeof(RoutedCommands));
            OpenHelpCmdBinding = new CommandBinding(OpenHelpCmd, OpenHelp_Executed, OpenHelp_CanExecute);
            PriorityInversionEnabledCmd = new RoutedUICommand("PriorityInversionEnabled", "PriorityInversionEnabledCmd", typeof(RoutedCommands));
            // The binding field spells "enabled" in lower case, unlike the command field. Both
            // refer to the same command.
            PriorityInversionenabledCmdBinding = new CommandBinding(PriorityInversionEnabledCmd, PriorityInversionEnabled_Executed, PriorityInversionEnabled_CanExecute);
            SetNetworkInterfaceReceiveIdealProcessorCmd = new RoutedUICommand("SetNetworkInterfaceReceiveIdealProcessor", "SetNetworkInterfaceReceiveIdealProcessorCmd", typeof(RoutedCommands));
            SetNetworkInterfaceReceiveIdealProcessorCmdBinding = new CommandBinding(SetNetworkInterfaceReceiveIdealProcessorCmd, SetNetworkInterfaceReceiveIdealProcessor_Executed, SetNetworkInterfaceReceiveIdealProcessor_CanExecute);

            // The display text "SetNetworkInterface" is also used by the gateway, address, prefix,
            // mask, driver, buffer and PCI location commands.
            SetNetworkInterfaceReceivePriorityCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceReceivePriorityCmd", typeof(RoutedCommands));
            SetNetworkInterfaceReceivePriorityCmdBinding = new CommandBinding(SetNetworkInterfaceReceivePriorityCmd, SetNetworkInterfaceReceivePriority_Executed, SetNetworkInterfaceReceivePriority_CanExecute);

            RemoveIpv4ConfigurationCmd = new RoutedUICommand("RemoveIpv4Configuration", "RemoveIpv4ConfigurationCmd", typeof(RoutedCommands));
            RemoveIpv4ConfigurationCmdBinding = new CommandBinding(RemoveIpv4ConfigurationCmd, RemoveIpv4Configuration_Executed, RemoveIpv4Configuration_CanExecute);
 
            // Both the Name and the display text are "RdtEnableCommand", and the binding field
            // adds "CmdBinding" after that. The handlers are RdtEnableCommand_Executed and
            // RdtEnableCommand_CanExecute.
            RdtEnableCommand = new RoutedUICommand("RdtEnableCommand", "RdtEnableCommand", typeof(RoutedCommands));
            RdtEnableCommandCmdBinding = new CommandBinding(RdtEnableCommand, RdtEnableCommand_Executed, RdtEnableCommand_CanExecute);

 
           // The handlers for this command are SearchPathCmd_Executed and
           // SearchPathCmd_CanExecute. Unlike most handlers here, their names keep the "Cmd"
           // suffix.
           SearchPathCmd = new RoutedUICommand("SearchPathCmd", "SearchPathCmd", typeof(RoutedCommands));
            SearchPathCmdBinding = new CommandBinding(SearchPathCmd, SearchPathCmd_Executed, SearchPathCmd_CanExecute);

            // Network

            SetNetworkInterfaceFriendlyNameCmd = new RoutedUICommand("RenameInterface", "SetNetworkInterfaceFriendlyNameCmd", typeof(RoutedCommands));
            SetNetworkInterfaceFriendlyNameCmdBinding = new CommandBinding(SetNetworkInterfaceFriendlyNameCmd, SetNetworkInterfaceFriendlyName_Executed, SetNetworkInterfaceFriendlyName_CanExecute);

            RequestLocalMemoryCmd = new RoutedUICommand("RequestLocalMemory", "RequestLocalMemoryCmd", typeof(RoutedCommands));
            RequestLocalMemoryCmdBinding = new CommandBinding(RequestLocalMemoryCmd, RequestLocalMemory_Executed, RequestLocalMemory_CanExecute);

            ResetPageDefaultsCmd = new RoutedUICommand("ResetPageDefaults", "ResetPageDefaultsCmd", typeof(RoutedCommands));
            ResetPageDefaultsCmdBinding = new CommandBinding(ResetPageDefaultsCmd, ResetPageDefaults_Executed, ResetPageDefaults_CanExecute);

            RestartComputerCmd = new RoutedUICommand("RestartComputer", "RestartComputerCmd", typeof(RoutedCommands));
            RestartComputerCmdBinding = new CommandBinding(RestartComputerCmd, RestartComputer_Executed, RestartComputer_CanExecute);

            // The command's Name is "ReStartStackCmd", with a capital S in the middle, which
            // differs from the field name RestartStackCmd.
            RestartStackCmd = new RoutedUICommand("ReStartStack", "ReStartStackCmd", typeof(RoutedCommands));
            RestartStackCmdBinding = new CommandBinding(RestartStackCmd, RestartStack_Executed, RestartStack_CanExecute);
            // ProgLock is the second lock object. It is separate from StackLock, so code holding
            // one does not block code holding the other.
            ProgLock = new object();

            // The binding field is RestartSubsystemCmdBinding, while the command field is
            // RestartStartSubsystemCmd.
            RestartStartSubsystemCmd = new RoutedUICommand("RestartStartSubsystemCmd", "RestartStartSubsystemCmd", typeof(RoutedCommands));
            RestartSubsystemCmdBinding = new CommandBinding(RestartStartSubsystemCmd, RestartStartSubsystem_Executed, RestartStartSubsystem_CanExecute);


            SetNetworkInterfaceGatewayCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceGatewayCmd", typeof(RoutedCommands));
            SetNetworkInterfaceGatewayCmdBinding = new CommandBinding(SetNetworkInterfaceGatewayCmd, SetNetworkInterfaceGateway_Executed, SetNetworkInterfaceGateway_CanExecute);

            SetNetworkInterfaceInterrupTypeCmd = new RoutedUICommand("SetNetworkInterfaceInterrupType", "SetNetworkInterfaceInterrupTypeCmd", typeof(RoutedCommands));
            SetNetworkInterfaceInterrupTypeCmdBinding = new CommandBinding(SetNetworkInterfaceInterrupTypeCmd, SetNetworkInterfaceInterrupType_Executed, SetNetworkInterfaceInterrupType_CanExecute);

            SetNetworkInterfaceInterruptPriorityCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceInterruptPriorityCmd", typeof(RoutedCommands));
            SetNetworkInterfaceInterruptPriorityCmdBinding = new CommandBinding(SetNetworkInterfaceInterruptPriorityCmd, SetNetworkInterfaceInterruptPriority_Executed, SetNetworkInterfaceInterruptPriority_CanExecute);

            SetNetworkInterfaceInteruptIdealProcessorCmd = new RoutedUICommand("SetInteruptProcessor", "SetNetworkInterfaceInteruptIdealProcessorCmd", typeof(RoutedCommands));
            SetNetworkInterfaceInteruptIdealProcessorCmdBinding = new CommandBinding(SetNetworkInterfaceInteruptIdealProcessorCmd, SetNetworkInterfaceInteruptIdealProcessor_Executed, SetNetworkInterfaceInteruptIdealProcessor_CanExecute);

            SetNetworkInterfaceIpV4AddressCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceIpV4AddressCmd", typeof(RoutedCommands));
            SetNetworkInterfaceIpV4AddressCmdBinding = new CommandBinding(SetNetworkInterfaceIpV4AddressCmd, SetNetworkInterfaceIpV4Address_Executed, SetNetworkInterfaceIpV4Address_CanExecute);

            SetNetworkInterfaceIpV6AddressCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceIpV6AddressCmd", typeof(RoutedCommands));
            SetNetworkInterfaceIpV6AddressCmdBinding = new CommandBinding(SetNetworkInterfaceIpV6AddressCmd, SetNetworkInterfaceIpV6Address_Executed, SetNetworkInterfaceIpV6Address_CanExecute);

            SetNetworkInterfaceIpv6PrefixCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceIpv6PrefixCmd", typeof(RoutedCommands));
            SetNetworkInterfaceIpv6PrefixCmdBinding = new CommandBinding(SetNetworkInterfaceIpv6PrefixCmd, SetNetworkInterfaceIpv6Prefix_Executed, SetNetworkInterfaceIpv6Prefix_CanExecute);

            SetNetworkInterfaceLinkStatusCmd = new RoutedUICommand("SetNetworkInterfaceLinkStatus", "SetNetworkInterfaceLinkStatusCmd", typeof(RoutedCommands));
            SetNetworkInterfaceLinkStatusCmdBinding = new CommandBinding(SetNetworkInterfaceLinkStatusCmd, SetNetworkInterfaceLinkStatus_Executed, SetNetworkInterfaceLinkStatus_CanExecute);

            SetNetworkInterfaceLinkStatusPriorityCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceLinkStatusPriorityCmd", typeof(RoutedCommands));
            SetNetworkInterfaceLinkStatusPriorityCmdBinding = new CommandBinding(SetNetworkInterfaceLinkStatusPriorityCmd, SetNetworkInterfaceLinkStatusPriority_Executed, SetNetworkInterfaceLinkStatusPriority_CanExecute);

            // The MTU command reuses the display text "SetInteruptProcessor" rather than a text of
            // its own.
            SetNetworkInterfaceMtuCmd = new RoutedUICommand("SetInteruptProcessor", "SetNetworkInterfaceMtuCmd", typeof(RoutedCommands));
            SetNetworkInterfaceMtuCmdBinding = new CommandBinding(SetNetworkInterfaceMtuCmd, SetNetworkInterfaceMtu_Executed, SetNetworkInterfaceMtu_CanExecute);


            SetNetworkInterfaceNetMaskCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceNetMaskCmd", typeof(RoutedCommands));
            SetNetworkInterfaceNetMaskCmdBinding = new CommandBinding(SetNetworkInterfaceNetMaskCmd, SetNetworkInterfaceNetMask_Executed, SetNetworkInterfaceNetMask_CanExecute);

            SetNetworkInterfaceDriverCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceDriverCmd", typeof(RoutedCommands));
            SetNetworkInterfaceDriverCmdBinding = new CommandBinding(SetNetworkInterfaceDriverCmd, SetNetworkInterfaceDriver_Executed, SetNetworkInterfaceDriver_CanExecute);

            SetNetworkInterfaceNumReceiveBuffersCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceNumReceiveBuffersCmd", typeof(RoutedCommands));
            SetNetworkInterfaceNumReceiveBuffersCmdBinding = new CommandBinding(SetNetworkInterfaceNumReceiveBuffersCmd, SetNetworkInterfaceNumReceiveBuffers_Executed, SetNetworkInterfaceNumReceiveBuffers_CanExecute);

            SetNetworkInterfaceNumTransmitBuffersCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceNumTransmitBuffersCmd", typeof(RoutedCommands));
            SetNetworkInterfaceNumTransmitBuffersCmdBinding = new CommandBinding(SetNetworkInterfaceNumTransmitBuffersCmd, SetNetworkInterfaceNumTransmitBuffers_Executed, SetNetworkInterfaceNumTransmitBuffers_CanExecute);

            SetNetworkInterfacePciBusLocationCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfacePciBusLocationCmd", typeof(RoutedCommands));
            SetNetworkInterfacePciBusLocationCmdBinding = new CommandBinding(SetNetworkInterfacePciBusLocationCmd, SetNetworkInterfacePciBusLocation_Executed, SetNetworkInterfacePciBusLocation_CanExecute);



            StackIdealProcessorCmd = new RoutedUICommand("StackIdealProcessor", "StackIdealProcessorCmd", typeof(RoutedCommands));
            StackIdealProcessorCmdBinding = new CommandBinding(StackIdealProcessorCmd, StackIdealProcessor_Executed, StackIdealProcessor_CanExecute);

            StackIpFragmentTimeoutCmd = new RoutedUICommand("StackIpFragmentTimeout", "StackIpFragmentTimeoutCmd", typeof(RoutedCommands));
            StackIpFragmentTimeoutCmdBinding = new CommandBinding(StackIpFragmentTimeoutCmd, StackIpFragmentTimeout_Executed, StackIpFragmentTimeout_CanExecute);

            StackMaxArpEntriesCmd = new RoutedUICommand("StackMaxArpEntries", "StackMaxArpEntriesCmd", typeof(RoutedCommands));
            StackMaxArpEntriesCmdBinding = new CommandBinding(StackMaxArpEntriesCmd, StackMaxArpEntries_Executed, StackMaxArpEntries_CanExecute);

            StackMaxSocketsCmd = new RoutedUICommand("StackMaxSockets", "StackMaxSocketsCmd", typeof(RoutedCommands));
            StackMaxSocketsCmdBinding = new CommandBinding(StackMaxSocketsCmd, StackMaxSockets_Executed, StackMaxSockets_CanExecute);

            StackMemoryAllocationCmd = new RoutedUICommand("StackMemoryAllocation", "StackMemoryAllocationCmd", typeof(RoutedCommands));
            StackMemoryAllocationCmdBinding = new CommandBinding(StackMemoryAllocationCmd, StackMemoryAllocation_Executed, StackMemoryAllocation_CanExecute);

            StackMTUCmd = new RoutedUICommand("StackMTU", "StackMTUCmd", typeof(RoutedCommands));
            StackMTUCmdBinding = new CommandBinding(StackMTUCmd, StackMTU_Executed, StackMTU_CanExecute);

            StackPriorityCmd = new RoutedUICommand("StackPriority", "StackPriorityCmd", typeof(RoutedCommands));
            StackPriorityCmdBinding = new CommandBinding(StackPriorityCmd, StackPriority_Executed, StackPriority_CanExecute);

            StackTickIntervalCmd = new RoutedUICommand("StackTickInterval", "StackTickIntervalCmd", typeof(RoutedCommands));
            StackTickIntervalCmdBinding = new CommandBinding(StackTickIntervalCmd, StackTickInterval_Executed, StackTickInterval_CanExecute);

            StackTimerIdealProcessorCmd = new RoutedUICommand("StackTimerIdealProcessor", "StackTimerIdealProcessorCmd", typeof(RoutedCommands));
            StackTimerIdealProcessorCmdBinding = new CommandBinding(StackTimerIdealProcessorCmd, StackTimerIdealProcessor_Executed, StackTimerIdealProcessor_CanExecute);

            StackVerboseModeCmd = new RoutedUICommand("StackVerboseMode", "StackVerboseModeCmd", typeof(RoutedCommands));
            StackVerboseModeCmdBinding = new CommandBinding(StackVerboseModeCmd, StackVerboseMode_Executed, StackVerboseMode_CanExecute);

            // Static bool fields already start as false. This line only restates that starting
            // value, so that it is visible next to the rest of the setup.
            error = false;

            StartStackCmd = new RoutedUICommand("StartStack", "StartStackCmd", typeof(RoutedCommands));
            // A single BackgroundWorker is shared by every use through this field. It is created
            // once here and is not recreated in this constructor.
            Stackworker = new BackgroundWorker();

            // Without this flag, calling ReportProgress on the worker throws
            // InvalidOperationException. Any ProgressChanged handler relies on this setting
            // staying true.
            Stackworker.WorkerReportsProgress = true;

            // The start stack binding is created after the worker is set up. By the time any
            // handler bound here can run, Stackworker is already non-null.
            StartStackCmdBinding = new CommandBinding(StartStackCmd, StartStack_Executed, StartStack_CanExecute);

            StartStackWithSubSystemCmd = new RoutedUICommand("StartStackWithSubSystem", "StartStackWithSubSystemCmd", typeof(RoutedCommands));
            StartStackWithSubSystemCmdBinding = new CommandBinding(StartStackWithSubSystemCmd, StartStackWithSubSystem_Executed, StartStackWithSubSystem_CanExecute);

            // The three process names include the ".rtss" extension and are all lower case.
            // Entries added later should follow the same form to stay consistent with the existing
            // ones.
            HiddenProcess = new string[] { "rttcpip.rtss", "rtx64nal.rtss", "rtx64tmagent.rtss" };

            // Like error, this field starts as false by default. The assignment makes the starting
            // state explicit.
            _rtNalIsRunning = false;

            StartSubsystemCmd = new RoutedUICommand("StartSubsystem", "StartSubsystemCmd", typeof(RoutedCommands));
            // The binding field here is StartSubSystemCommandBinding, which uses "Command" rather
            // than the "Cmd" suffix.
            StartSubSystemCommandBinding = new CommandBinding(StartSubsystemCmd, StartSubsystem_Executed, StartSubsystem_CanExecute);

            StopatFirstExceptionBehaviorCmd = new RoutedUICommand("StopatFirstExceptionBehavior", "StopatFirstExceptionBehaviorCmd", typeof(RoutedCommands));
            StopatFirstExceptionBehaviorCmdBinding = new CommandBinding(StopatFirstExceptionBehaviorCmd, StopatFirstExceptionBehavior_Executed, StopatFirstExceptionBehavior_CanExecute);

            SubsystemStartupTypeCmd = new RoutedUICommand("SubsystemStartupType", "SubsystemStartupTypeCmd", typeof(RoutedCommands));
            SubsystemStartupTypeCmdBinding = new CommandBinding(SubsystemStartupTypeCmd, SubsystemStartupType_Executed, SubsystemStartupType_CanExecute);

            TerminateFaultingProcessOnExceptionCmd = new RoutedUICommand("TerminateFaultingProcessOnException", "TerminateFaultingProcessOnExceptionCmd", typeof(RoutedCommands));
            TerminateFaultingProcessOnExceptionCmdBinding = new CommandBinding(TerminateFaultingProcessOnExceptionCmd, TerminateFaultingProcessOnException_Executed, TerminateFaultingProcessOnException_CanExecute);

            ToggleMonitoringComponentCmd = new RoutedUICommand("ToggleMonitoringComponent", "ToggleMonitoringComponentCmd", typeof(RoutedCommands));
            // The CanExecute handler's name ends in "CanExecut". Refer to it by that exact name.
            ToggleMonitoringComponentCmdBinding = new CommandBinding(ToggleMonitoringComponentCmd, ToggleMonitoringComponent_Executed, ToggleMonitoringComponent_CanExecut);

            UseStructuredExceptionHandlingCmd = new RoutedUICommand("UseStructuredExceptionHandling", "UseStructuredExceptionHandlingCmd", typeof(RoutedCommands));
            UseStructuredExceptionHandlingCmdBinding = new CommandBinding(UseStructuredExceptionHandlingCmd, UseStructuredExceptionHandling_Executed, UseStructuredExceptionHandling_CanExecute);

            WatchdogTimeOutCmd = new RoutedUICommand("WatchdogTimeOut", "WatchdogTimeOutCmd", typeof(RoutedCommands));
            WatchdogTimeOutCmdBinding = new CommandBinding(WatchdogTimeOutCmd, WatchdogTimeOut_Executed, WatchdogTimeOut_CanExecute);

            // Here the display text repeats the Name, "WindowsEnergyPerformanceBiasCmd". The same
            // holds for CatPriorityCmd, MbaPriorityCmd, LaunchShellCmd, LaunchRelativeShellCmd,
            // SearchPathCmd, RdtEnableCommand and RestartStartSubsystemCmd. Any UI that shows the
            // Text of these commands shows that identifier.
            WindowsEnergyPerformanceBiasCmd = new RoutedUICommand("WindowsEnergyPerformanceBiasCmd", "WindowsEnergyPerformanceBiasCmd", typeof(RoutedCommands));
            WindowsEnergyPerformanceBiasCmdBinding = new CommandBinding(WindowsEnergyPerformanceBiasCmd, WindowsEnergyPerformanceBias_Executed, WindowsEnergyPerformanceBias_CanExecute);
        }
    }
}
