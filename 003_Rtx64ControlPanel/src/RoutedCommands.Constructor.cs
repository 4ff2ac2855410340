/*
 * Builds every WPF routed command the control panel exposes, and the CommandBinding that ties each
 * command to an execute handler and a can-execute handler defined in other parts of this partial
 * class. The CLR runs the static constructor once per process, before the first access to any
 * static member, so every command and binding field is ready by the time XAML or code reads it. It
 * also sets up state those handlers share: a close gate event, a loaded resource dictionary, two
 * lock objects, a progress-reporting background worker, a list of three file names and two boolean
 * flags. A binding does nothing until some element adds it to its CommandBindings collection.
 * After that, WPF sends each invocation to the binding's Executed delegate and asks its CanExecute
 * delegate whether bound controls are enabled.
 */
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
        /// Each command is created on the line before its binding because CommandBinding keeps the
        /// command reference it is given, and swapping a pair would pass a still-null field into
        /// the binding. Any exception thrown in this body, including one from loading the resource
        /// dictionary, makes the type unusable for the rest of the process. Every later access to
        /// RoutedCommands then raises TypeInitializationException.
        /// </summary>
        static RoutedCommands()
        {
            // RoutedUICommand takes display text, a command name and an owner type. A MenuItem
            // bound to the command shows the text when no Header is set. Routing matches bindings
            // by command object identity, not by either string.
            AddIpv4ConfigurationCmd = new RoutedUICommand("AddIpv4Configuration", "AddIpv4ConfigurationCmd", typeof(RoutedCommands));
            AddIpv4ConfigurationCmdBinding = new CommandBinding(AddIpv4ConfigurationCmd, AddIpv4Configuration, AddIpv4ConfigurationCheckForCanExecute);
            CatPriorityCmd = new RoutedUICommand("CatPriorityCmd", "CatPriorityCmd", typeof(RoutedCommands));
            // Invoking CatPriorityCmd runs RdtEnableCommandSetCommand and takes its enabled state
            // from RdtEnableCommandCheckForCanExecute. The RdtEnableCommand created further down
            // is bound to Do_Rdt and CanExecuteRdt instead, so the two commands do not share
            // handlers.
            CatPriorityCmdBinding = new CommandBinding(CatPriorityCmd, RdtEnableCommandSetCommand, RdtEnableCommandCheckForCanExecute);
            DefaultTimeQuantumCmd = new RoutedUICommand("DefaultTimeQuantum", "DefaultTimeQuantumCmd", typeof(RoutedCommands));
            DefaultTimeQuantumCmdBinding = new CommandBinding(DefaultTimeQuantumCmd, DefaultTimeQuantumSetCommand, DefaultTimeQuantumCheckForCanExecute);
            EnableSpeedStepCmd = new RoutedUICommand("EnableSpeedStep", "EnableSpeedStepCmd", typeof(RoutedCommands));
            EnableSpeedStepCmdBinding = new CommandBinding(EnableSpeedStepCmd, SpeedStepSetCommand, SpeedStepCheckForCanExecute);
            EnableWatchdogTimeOutCmd = new RoutedUICommand("EnableWatchdogTimeOut", "EnableWatchdogTimeOutCmd", typeof(RoutedCommands));
            // The binding field is EnableWatchdogTimeOutBinding, without the Cmd that most binding
            // fields carry, so references to it must use exactly that name.
            EnableWatchdogTimeOutBinding = new CommandBinding(EnableWatchdogTimeOutCmd, WatchdogTimeOutEnableSetCommand, WatchdogTimeOutCheckForCanExecute);
            FreeStackOnTerminateThreadCmd = new RoutedUICommand("FreeStackOnTerminateThread", "FreeStackOnTerminateThreadCmd", typeof(RoutedCommands));
            FreeStackOnTerminateThreadCmdBinding = new CommandBinding(FreeStackOnTerminateThreadCmd, FreeStackOnTerminateThreadSetCommand, FreeStackOnTerminateThreadCheckForCanExecute);
            HalTimerPeriodCmd = new RoutedUICommand("HalTimerPeriod", "HalTimerPeriodCmd", typeof(RoutedCommands));
            HalTimerPeriodCmdBinding = new CommandBinding(HalTimerPeriodCmd, HalTimerPeriodSetCommand, CheckHalTimerForCanExecute);
            LaunchActivationUtilityCmd = new RoutedUICommand("LaunchActivationUtility", "LaunchActivationUtilityCmd", typeof(RoutedCommands));
            LaunchActivationUtilityCmdBinding = new CommandBinding(LaunchActivationUtilityCmd, LaunchActivationUtility, LaunchActivationUtilityCheckForCanExecute);
            // The AutoResetEvent starts signaled, so the first WaitOne returns at once and resets
            // it. After that, a waiter blocks until some code calls Set, and each Set lets one
            // waiting thread through before the event resets.
            AllowClose = new System.Threading.AutoResetEvent(true);
            // Assigning Source loads the XAML resource named by this assembly-relative URI right
            // away, inside the static constructor. A missing or malformed resource therefore fails
            // type initialization. RelativeOrAbsolute lets the leading-slash form be accepted as a
            // relative URI.
            ControlPanelResourceDict = new ResourceDictionary { Source = new Uri("/Rtx64ControlPanel;component/Rtx64ControlPanelResourceDictionary.xaml", UriKind.RelativeOrAbsolute) };
            // Because StackLock is static and created once, every lock statement that names it
            // contends on the same monitor. A fresh object per call would give no mutual
            // exclusion.
            StackLock = new object();
            LaunchControlPanelCmd = new RoutedUICommand("LaunchControlPanel", "LaunchControlPanelCmd", typeof(RoutedCommands));
            // Executing LaunchControlPanelCmd runs ControlPanelCmdExecute, and its enabled state
            // comes from ControlPanelCmdCanExecute.
            LaunchControlPanelCmdBinding = new CommandBinding(LaunchControlPanelCmd, ControlPanelCmdExecute, ControlPanelCmdCanExecute);
            LaunchRelativeShellCmd = new RoutedUICommand("LaunchRelativeShellCmd", "LaunchRelativeShellCmd", typeof(RoutedCommands));
            // Invoking LaunchRelativeShellCmd runs LaunchDocumentationCmdExecute, and its enabled
            // state comes from LaunchDocumentationCmdCanExecute. Its binding field is named
            // LaunchRelativeCmdBinding.
            LaunchRelativeCmdBinding = new CommandBinding(LaunchRelativeShellCmd, LaunchDocumentationCmdExecute, LaunchDocumentationCmdCanExecute);
            LaunchRtx64AnalyzerCmd = new RoutedUICommand("LaunchRtx64Analyzer", "LaunchRtx64AnalyzerCmd", typeof(RoutedCommands));
            // Invoking LaunchRtx64AnalyzerCmd runs CaptureSubsystemLogCmdExecute, gated by
            // CaptureSubsystemLogCmdCanExecute.
            LaunchRtx64AnalyzerCmdBinding = new CommandBinding(LaunchRtx64AnalyzerCmd, CaptureSubsystemLogCmdExecute, CaptureSubsystemLogCmdCanExecute);
            LaunchShellCmd = new RoutedUICommand("LaunchShellCmd", "LaunchShellCmd", typeof(RoutedCommands));
            // Invoking LaunchShellCmd runs LaunchRTX64ApplicationCmdExecute, gated by
            // LaunchRTX64ApplicationCmdCanExecute.
            LaunchShellCmdBinding = new CommandBinding(LaunchShellCmd, LaunchRTX64ApplicationCmdExecute, LaunchRTX64ApplicationCmdCanExecute);
            // SetNetworkInterfaceInteruptIdealProcessorCmd and SetNetworkInterfaceMtuCmd use the
            // same display text, SetInteruptProcessor. Each is a separate instance, so the shared
            // text only changes what bound items show, not which handler runs.
            SetNetworkInterfaceLinkStatusIdealProcessorCmd = new RoutedUICommand("SetInteruptProcessor", "SetNetworkInterfaceLinkStatusIdealProcessorCmd", typeof(RoutedCommands));
            SetNetworkInterfaceLinkStatusIdealProcessorCmdBinding = new CommandBinding(SetNetworkInterfaceLinkStatusIdealProcessorCmd, SetNetworkInterfaceLinkStatusIdealProcessorCmdExecute, SetNetworkInterfaceLinkStatusIdealProcessorCmdCanExecute);
            LocalMemoryPoolExpandSizeCmd = new RoutedUICommand("LocalMemoryPoolExpandSize", "LocalMemoryPoolExpandSizeCmd", typeof(RoutedCommands));
            LocalMemoryPoolExpandSizeCmdBinding = new CommandBinding(LocalMemoryPoolExpandSizeCmd, SetConfigurationLocalMemoryExpandSizeCmdExecute, SetConfigurationLocalMemoryExpandSizeCanExecute);
            LocalMemoryPoolInitialSizeCmd = new RoutedUICommand("LocalMemoryPoolInitialSize", "LocalMemoryPoolInitialSizeCmd", typeof(RoutedCommands));
            LocalMemoryPoolInitialSizeCmdBinding = new CommandBinding(LocalMemoryPoolInitialSizeCmd, SetConfigurationLocalMemoryInitialSizeCmdExecute, SetConfigurationLocalMemoryInitialSizeCanExecute);
            MbaPriorityCmd = new RoutedUICommand("MbaPriorityCmd", "MbaPriorityCmd", typeof(RoutedCommands));
            // MbaPriorityCmd runs SetConfigurationMemoryBandwidthAllocationCmdExecute, and its
            // enabled state comes from the matching CanExecute method.
            MbaPriorityCmdBinding = new CommandBinding(MbaPriorityCmd, SetConfigurationMemoryBandwidthAllocationCmdExecute, SetConfigurationMemoryBandwidthAllocationCmdCanExecute);
            MemoryAutoExpandCmd = new RoutedUICommand("MemoryAutoExpand", "MemoryAutoExpandCmd", typeof(RoutedCommands));
            MemoryAutoExpandCmdBinding = new CommandBinding(MemoryAutoExpandCmd, SetConfigurationAutoLocalMemoryExpandSizeCmdExecute, SetConfigurationAutoLocalMemoryExpandSizeCanExecute);
            MemoryAutoShrinkCmd = new RoutedUICommand("MemoryAutoShrink", "MemoryAutoShrinkCmd", typeof(RoutedCommands));
            MemoryAutoShrinkCmdBinding = new CommandBinding(MemoryAutoShrinkCmd, SetConfigurationAutoLocalMemoryShrinkSizeCmdExecute, SetConfigurationAutoLocalMemoryShrinkSizeCanExecute);
            ModifyIpv4ConfigurationCmd = new RoutedUICommand("ModifyIpv4Configuration", "ModifyIpv4ConfigurationCmd", typeof(RoutedCommands));
            ModifyIpv4ConfigurationCmdBinding = new CommandBinding(ModifyIpv4ConfigurationCmd, ModifyIpv4ConfigurationCmdExecute, ModifyIpv4ConfigurationCmdCanExecute);
            MonitorAutoRotateLogFilesCmd = new RoutedUICommand("MonitorAutoRotateLogFiles", "MonitorAutoRotateLogFilesCmd", typeof(RoutedCommands));
            // MonitorAutoRotateLogFilesCmd is routed to
            // ChangeConfigurationMonitorDataLoggingCmdExecute and its CanExecute counterpart.
            MonitorAutoRotateLogFilesCmdBinding = new CommandBinding(MonitorAutoRotateLogFilesCmd, ChangeConfigurationMonitorDataLoggingCmdExecute, ChangeConfigurationMonitorDataLoggingCmdCanExecute);
            MonitorAutoStartCmd = new RoutedUICommand("MonitorAutoStart", "MonitorAutoStartCmd", typeof(RoutedCommands));
            MonitorAutoStartCmdBinding = new CommandBinding(MonitorAutoStartCmd, ChangeConfigurationMonitorAutoStartCmdExecute, ChangeConfigurationMonitorAutoStartCmdCanExecute);
            MonitorEnableAllEventsCmd = new RoutedUICommand("MonitorEnableAllEvents", "MonitorEnableAllEventsCmd", typeof(RoutedCommands));
            // MonitorEnableAllEventsCmd and MonitorEnableEventCmd, two lines down, use separate
            // handler pairs: the one here has the All suffix and the later one does not.
            MonitorEnableAllEventsCmdBinding = new CommandBinding(MonitorEnableAllEventsCmd, ChangeConfigurationMonitorAutoEnableEventsCmdAllExecute, ChangeConfigurationMonitorAutoEnableEventsCmdAllCanExecute);
            MonitorEnableCmd = new RoutedUICommand("MonitorEnable", "MonitorEnableCmd", typeof(RoutedCommands));
            // MonitorEnableCmd runs ChangeConfigurationMonitorAutoEnableonCheckCmdExecute; the
            // lowercase "on" in the handler name must be kept when referring to it.
            MonitorEnableCmdBinding = new CommandBinding(MonitorEnableCmd, ChangeConfigurationMonitorAutoEnableonCheckCmdExecute, ChangeConfigurationMonitorAutoEnableonCheckCmdCanExecute);
            MonitorEnableEventCmd = new RoutedUICommand("MonitorEnableEvent", "MonitorEnableEventCmd", typeof(RoutedCommands));
            MonitorEnableEventCmdBinding = new CommandBinding(MonitorEnableEventCmd, ChangeConfigurationMonitorAutoEnableEventsCmdExecute, ChangeConfigurationMonitorAutoEnableEventsCmdCanExecute);
            MonitorLogFolderCmd = new RoutedUICommand("MonitorLogFolder", "MonitorLogFolderCmd", typeof(RoutedCommands));
            MonitorLogFolderCmdBinding = new CommandBinding(MonitorLogFolderCmd, ChangeConfigurationMonitorFolderCmdExecute, ChangeConfigurationMonitorFolderCmdCanExecute);
            MonitorLogSizeMaxCmd = new RoutedUICommand("MonitorLogSizeMax", "MonitorLogSizeMaxCmd", typeof(RoutedCommands));
            MonitorLogSizeMaxCmdBinding = new CommandBinding(MonitorLogSizeMaxCmd, Do_LogSizeMax, CanExecuteLogSizeMax);
            // The command name string is MonitorMTBSizeCmd while the field is MonitorMtbSizeCmd.
            // Only the field reference matters for routing.
            MonitorMtbSizeCmd = new RoutedUICommand("MonitorMTBSize", "MonitorMTBSizeCmd", typeof(RoutedCommands));
            MonitorMtbSizeCmdBinding = new CommandBinding(MonitorMtbSizeCmd, Do_TransferBufferSize, CanExecuteTransferBufferSize);
            NavigateToPageCmd = new RoutedUICommand("NavigateToPage", "NavigateToPageCmd", typeof(RoutedCommands));
            NavigateToPageCmdBinding = new CommandBinding(NavigateToPageCmd, Do_GotoPage, CanExecuteGotoPage);
            OpenHelpCmd = new RoutedUICommand("OpenHelp", "OpenHelpCmd", typeof(RoutedCommands));
            // OpenHelpCmd runs Do_Html5HelpPage, and its enabled state comes from
            // CanExecuteRtx64Help.
            OpenHelpCmdBinding = new CommandBinding(OpenHelpCmd, Do_Html5HelpPage, CanExecuteRtx64Help);
            PriorityInversionEnabledCmd = new RoutedUICommand("PriorityInversionEnabled", "PriorityInversionEnabledCmd", typeof(RoutedCommands));
            // The binding field is spelled PriorityInversionenabledCmdBinding with a lowercase
            // "e", unlike its command field, so references must match that spelling.
            PriorityInversionenabledCmdBinding = new CommandBinding(PriorityInversionEnabledCmd, Do_PriorityInversion, CanExecutePriorityInversion);
            SetNetworkInterfaceReceiveIdealProcessorCmd = new RoutedUICommand("SetNetworkInterfaceReceiveIdealProcessor", "SetNetworkInterfaceReceiveIdealProcessorCmd", typeof(RoutedCommands));
            SetNetworkInterfaceReceiveIdealProcessorCmdBinding = new CommandBinding(SetNetworkInterfaceReceiveIdealProcessorCmd, Do_SetReceiveThreadIdeal, CanExecuteSetReceiveThreadIdeal);

            // SetNetworkInterface is also the display text of several network commands below. Each
            // remains a distinct command because routing uses the instance, not the text.
            SetNetworkInterfaceReceivePriorityCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceReceivePriorityCmd", typeof(RoutedCommands));
            SetNetworkInterfaceReceivePriorityCmdBinding = new CommandBinding(SetNetworkInterfaceReceivePriorityCmd, Do_SetReceivePriority, CanExecuteSetReceivePriority);

            RemoveIpv4ConfigurationCmd = new RoutedUICommand("RemoveIpv4Configuration", "RemoveIpv4ConfigurationCmd", typeof(RoutedCommands));
            // Whether removal is enabled is decided by CanExecuteIpv4, while execution goes to
            // Do_RemoveIpv4.
            RemoveIpv4ConfigurationCmdBinding = new CommandBinding(RemoveIpv4ConfigurationCmd, Do_RemoveIpv4, CanExecuteIpv4);
 
            RdtEnableCommand = new RoutedUICommand("RdtEnableCommand", "RdtEnableCommand", typeof(RoutedCommands));
            // Both the command field and its name string lack a Cmd suffix, while the binding
            // field is RdtEnableCommandCmdBinding.
            RdtEnableCommandCmdBinding = new CommandBinding(RdtEnableCommand, Do_Rdt, CanExecuteRdt);

 
           SearchPathCmd = new RoutedUICommand("SearchPathCmd", "SearchPathCmd", typeof(RoutedCommands));
            SearchPathCmdBinding = new CommandBinding(SearchPathCmd, Do_SearchPath, CanExecuteSearchPath);

            // Network

            SetNetworkInterfaceFriendlyNameCmd = new RoutedUICommand("RenameInterface", "SetNetworkInterfaceFriendlyNameCmd", typeof(RoutedCommands));
            SetNetworkInterfaceFriendlyNameCmdBinding = new CommandBinding(SetNetworkInterfaceFriendlyNameCmd, Do_SetFriendlyName, CanExecuteSetFriendlyName);

            RequestLocalMemoryCmd = new RoutedUICommand("RequestLocalMemory", "RequestLocalMemoryCmd", typeof(RoutedCommands));
            // RequestLocalMemoryCmd runs Do_SetUseLocalMemoryCmd, gated by
            // CanExecuteUseLocalMemoryCmd.
            RequestLocalMemoryCmdBinding = new CommandBinding(RequestLocalMemoryCmd, Do_SetUseLocalMemoryCmd, CanExecuteUseLocalMemoryCmd);

            ResetPageDefaultsCmd = new RoutedUICommand("ResetPageDefaults", "ResetPageDefaultsCmd", typeof(RoutedCommands));
            // This binding is built by ResetCommandBinding instead of inline. The call comes after
            // ResetPageDefaultsCmd is assigned, so the helper sees the command field already set.
            ResetPageDefaultsCmdBinding = ResetCommandBinding();

            RestartComputerCmd = new RoutedUICommand("RestartComputer", "RestartComputerCmd", typeof(RoutedCommands));
            // As with the reset binding, the helper runs only after RestartComputerCmd has been
            // assigned.
            RestartComputerCmdBinding = CreateRestartComputerCmdBinding();

            RestartStackCmd = new RoutedUICommand("ReStartStack", "ReStartStackCmd", typeof(RoutedCommands));
            // CreateRestartStackCmdBinding runs after RestartStackCmd is assigned. The name string
            // here is ReStartStackCmd, with a capital S.
            RestartStackCmdBinding = CreateRestartStackCmdBinding();
            // ProgLock is a second, independent monitor object. Holding a lock on it does not
            // block code that locks StackLock, and the reverse is also true.
            ProgLock = new object();

            RestartStartSubsystemCmd = new RoutedUICommand("RestartStartSubsystemCmd", "RestartStartSubsystemCmd", typeof(RoutedCommands));
            // The binding field is RestartSubsystemCmdBinding, while the command field is
            // RestartStartSubsystemCmd.
            RestartSubsystemCmdBinding = new CommandBinding(RestartStartSubsystemCmd, RestartSubsystem_Executed, RestartSubsystem_CanExecute);


            SetNetworkInterfaceGatewayCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceGatewayCmd", typeof(RoutedCommands));
            SetNetworkInterfaceGatewayCmdBinding = new CommandBinding(SetNetworkInterfaceGatewayCmd, SetNetworkInterfaceGatewayCmd_Executed, SetNetworkInterfaceGatewayCmd_CanExecute);

            SetNetworkInterfaceInterrupTypeCmd = new RoutedUICommand("SetNetworkInterfaceInterrupType", "SetNetworkInterfaceInterrupTypeCmd", typeof(RoutedCommands));
            SetNetworkInterfaceInterrupTypeCmdBinding = new CommandBinding(SetNetworkInterfaceInterrupTypeCmd, SetNetworkInterfaceInterrupTypeCmd_Executed, SetNetworkInterfaceInterrupTypeCmd_CanExecute);

            SetNetworkInterfaceInterruptPriorityCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceInterruptPriorityCmd", typeof(RoutedCommands));
            // The Executed handler is spelled SetNetworkInterfaceInterruptPriorityCmd_Executed and
            // the CanExecute handler SetNetworkInterfaceInteruptPriorityCmd_CanExecute, with one r
            // fewer. Both spellings must be kept when renaming.
            SetNetworkInterfaceInterruptPriorityCmdBinding = new CommandBinding(SetNetworkInterfaceInterruptPriorityCmd, SetNetworkInterfaceInterruptPriorityCmd_Executed, SetNetworkInterfaceInteruptPriorityCmd_CanExecute);

            SetNetworkInterfaceInteruptIdealProcessorCmd = new RoutedUICommand("SetInteruptProcessor", "SetNetworkInterfaceInteruptIdealProcessorCmd", typeof(RoutedCommands));
            // The command field uses the Interupt spelling, while its Executed handler is
            // SetNetworkInterfaceInterruptIdealProcessorCmd_Executed.
            SetNetworkInterfaceInteruptIdealProcessorCmdBinding = new CommandBinding(SetNetworkInterfaceInteruptIdealProcessorCmd, SetNetworkInterfaceInterruptIdealProcessorCmd_Executed, SetNetworkInterfaceInteruptIdealProcessorCmd_CanExecute);

            SetNetworkInterfaceIpV4AddressCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceIpV4AddressCmd", typeof(RoutedCommands));
            SetNetworkInterfaceIpV4AddressCmdBinding = new CommandBinding(SetNetworkInterfaceIpV4AddressCmd, SetNetworkInterfaceIpV4AddressCmd_Executed, SetNetworkInterfaceIpV4AddressCmd_CanExecute);

            SetNetworkInterfaceIpV6AddressCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceIpV6AddressCmd", typeof(RoutedCommands));
            SetNetworkInterfaceIpV6AddressCmdBinding = new CommandBinding(SetNetworkInterfaceIpV6AddressCmd, SetNetworkInterfaceIpV6AddressCmd_Executed, SetNetworkInterfaceIpV6AddressCmd_CanExecute);

            SetNetworkInterfaceIpv6PrefixCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceIpv6PrefixCmd", typeof(RoutedCommands));
            SetNetworkInterfaceIpv6PrefixCmdBinding = new CommandBinding(SetNetworkInterfaceIpv6PrefixCmd, SetNetworkInterfaceIpv6PrefixCmd_Executed, SetNetworkInterfaceIpv6PrefixCmd_CanExecute);

            SetNetworkInterfaceLinkStatusCmd = new RoutedUICommand("SetNetworkInterfaceLinkStatus", "SetNetworkInterfaceLinkStatusCmd", typeof(RoutedCommands));
            // SetNetworkInterfaceLinkStatusCmd differs from the LinkStatusPriority and
            // LinkStatusIdealProcessor commands. Each of the three has its own handler pair.
            SetNetworkInterfaceLinkStatusCmdBinding = new CommandBinding(SetNetworkInterfaceLinkStatusCmd, SetNetworkInterfaceLinkStatusCmd_Executed, SetNetworkInterfaceLinkStatusCmd_CanExecute);

            SetNetworkInterfaceLinkStatusPriorityCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceLinkStatusPriorityCmd", typeof(RoutedCommands));
            SetNetworkInterfaceLinkStatusPriorityCmdBinding = new CommandBinding(SetNetworkInterfaceLinkStatusPriorityCmd, SetNetworkInterfaceLinkStatusPriorityCmd_Executed, SetNetworkInterfaceLinkStatusPriorityCmd_CanExecute);

            SetNetworkInterfaceMtuCmd = new RoutedUICommand("SetInteruptProcessor", "SetNetworkInterfaceMtuCmd", typeof(RoutedCommands));
            // The MTU command carries the display text SetInteruptProcessor; only its instance and
            // handlers identify it.
            SetNetworkInterfaceMtuCmdBinding = new CommandBinding(SetNetworkInterfaceMtuCmd, SetNetworkInterfaceMtuCmd_Executed, SetNetworkInterfaceMtuCmd_CanExecute);


            SetNetworkInterfaceNetMaskCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceNetMaskCmd", typeof(RoutedCommands));
            SetNetworkInterfaceNetMaskCmdBinding = new CommandBinding(SetNetworkInterfaceNetMaskCmd, SetNetworkInterfaceNetMaskCmd_Executed, SetNetworkInterfaceNetMaskCmd_CanExecute);

            SetNetworkInterfaceDriverCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceDriverCmd", typeof(RoutedCommands));
            // The driver, buffer-count and bus-location commands from here down name their
            // handlers without the Cmd_Executed and Cmd_CanExecute suffixes used just above.
            SetNetworkInterfaceDriverCmdBinding = new CommandBinding(SetNetworkInterfaceDriverCmd, SetNetworkInterfaceDriver, CanSetNetworkInterfaceDriverExecute);

            SetNetworkInterfaceNumReceiveBuffersCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceNumReceiveBuffersCmd", typeof(RoutedCommands));
            SetNetworkInterfaceNumReceiveBuffersCmdBinding = new CommandBinding(SetNetworkInterfaceNumReceiveBuffersCmd, SetNetworkInterfaceNumReceiveBuffers, CanSetNetworkInterfaceNumReceiveBufferExecute);

            SetNetworkInterfaceNumTransmitBuffersCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfaceNumTransmitBuffersCmd", typeof(RoutedCommands));
            SetNetworkInterfaceNumTransmitBuffersCmdBinding = new CommandBinding(SetNetworkInterfaceNumTransmitBuffersCmd, SetNetworkInterfaceNumTransmitBuffers, CanSetNetworkInterfaceNumTransmitBuffersExecute);

            SetNetworkInterfacePciBusLocationCmd = new RoutedUICommand("SetNetworkInterface", "SetNetworkInterfacePciBusLocationCmd", typeof(RoutedCommands));
            SetNetworkInterfacePciBusLocationCmdBinding = new CommandBinding(SetNetworkInterfacePciBusLocationCmd, SetNetworkInterfacePciBusLocation, CanSetNetworkInterfacePciBusLocationExecute);



            StackIdealProcessorCmd = new RoutedUICommand("StackIdealProcessor", "StackIdealProcessorCmd", typeof(RoutedCommands));
            // StackIdealProcessorCmd and StackTimerIdealProcessorCmd use
            // CanStackProcessorCmdExecute. The other stack settings use CanStackCmdExecute, so the
            // two processor choices can be enabled under a separate rule.
            StackIdealProcessorCmdBinding = new CommandBinding(StackIdealProcessorCmd, SetStackIdealProcessor, CanStackProcessorCmdExecute);

            StackIpFragmentTimeoutCmd = new RoutedUICommand("StackIpFragmentTimeout", "StackIpFragmentTimeoutCmd", typeof(RoutedCommands));
            // Every stack setting from here to StackVerboseModeCmd except
            // StackTimerIdealProcessorCmd shares CanStackCmdExecute, and so does
            // StartStackWithSubSystemCmd. Changing that one method enables or disables all of them
            // together.
            StackIpFragmentTimeoutCmdBinding = new CommandBinding(StackIpFragmentTimeoutCmd, SetStackIpFragmentTimeout, CanStackCmdExecute);

            StackMaxArpEntriesCmd = new RoutedUICommand("StackMaxArpEntries", "StackMaxArpEntriesCmd", typeof(RoutedCommands));
            StackMaxArpEntriesCmdBinding = new CommandBinding(StackMaxArpEntriesCmd, SetStackMaxArpEntries, CanStackCmdExecute);

            StackMaxSocketsCmd = new RoutedUICommand("StackMaxSockets", "StackMaxSocketsCmd", typeof(RoutedCommands));
            StackMaxSocketsCmdBinding = new CommandBinding(StackMaxSocketsCmd, SetStackMaxSockets, CanStackCmdExecute);

            StackMemoryAllocationCmd = new RoutedUICommand("StackMemoryAllocation", "StackMemoryAllocationCmd", typeof(RoutedCommands));
            StackMemoryAllocationCmdBinding = new CommandBinding(StackMemoryAllocationCmd, SetStackMemory, CanStackCmdExecute);

            StackMTUCmd = new RoutedUICommand("StackMTU", "StackMTUCmd", typeof(RoutedCommands));
            StackMTUCmdBinding = new CommandBinding(StackMTUCmd, SetStackMTU, CanStackCmdExecute);

            StackPriorityCmd = new RoutedUICommand("StackPriority", "StackPriorityCmd", typeof(RoutedCommands));
            // StackPriorityCmd runs SetStackTimerPriority.
            StackPriorityCmdBinding = new CommandBinding(StackPriorityCmd, SetStackTimerPriority, CanStackCmdExecute);

            StackTickIntervalCmd = new RoutedUICommand("StackTickInterval", "StackTickIntervalCmd", typeof(RoutedCommands));
            StackTickIntervalCmdBinding = new CommandBinding(StackTickIntervalCmd, SetStackTickInterval, CanStackCmdExecute);

            StackTimerIdealProcessorCmd = new RoutedUICommand("StackTimerIdealProcessor", "StackTimerIdealProcessorCmd", typeof(RoutedCommands));
            StackTimerIdealProcessorCmdBinding = new CommandBinding(StackTimerIdealProcessorCmd, SetStackTimerIdealProcessor, CanStackProcessorCmdExecute);

            StackVerboseModeCmd = new RoutedUICommand("StackVerboseMode", "StackVerboseModeCmd", typeof(RoutedCommands));
            // The handler name is SetStackVerbosemode with a lowercase "m".
            StackVerboseModeCmdBinding = new CommandBinding(StackVerboseModeCmd, SetStackVerbosemode, CanStackCmdExecute);

            // The static error flag starts false and is shared by every caller of the class.
            error = false;

            StartStackCmd = new RoutedUICommand("StartStack", "StartStackCmd", typeof(RoutedCommands));
            // One BackgroundWorker serves the whole process. Calling RunWorkerAsync while it is
            // still busy throws InvalidOperationException, so two runs cannot overlap on this
            // instance.
            Stackworker = new BackgroundWorker();

            // ReportProgress throws InvalidOperationException unless this is true, so it must be
            // set before the worker reports any progress.
            Stackworker.WorkerReportsProgress = true;

            // StartStackCmd is bound to StartStopStackExecuted and CanStartStopStackMenuExecute,
            // one pair of handlers for this command.
            StartStackCmdBinding = new CommandBinding(StartStackCmd, StartStopStackExecuted, CanStartStopStackMenuExecute);

            StartStackWithSubSystemCmd = new RoutedUICommand("StartStackWithSubSystem", "StartStackWithSubSystemCmd", typeof(RoutedCommands));
            // StartStackWithSubSystemCmd runs SetStackAutoStart and takes its enabled state from
            // CanStackCmdExecute, the same gate as the stack settings.
            StartStackWithSubSystemCmdBinding = new CommandBinding(StartStackWithSubSystemCmd, SetStackAutoStart, CanStackCmdExecute);

            // A static array of three .rtss file names. Arrays are mutable, so replacing an
            // element changes it for every reader of HiddenProcess.
            HiddenProcess = new string[] { "rttcpip.rtss", "rtx64nal.rtss", "rtx64tmagent.rtss" };

            // _rtNalIsRunning begins false, the same value a static bool has by default, and is
            // shared process-wide.
            _rtNalIsRunning = false;

            StartSubsystemCmd = new RoutedUICommand("StartSubsystem", "StartSubsystemCmd", typeof(RoutedCommands));
            // The command field is StartSubsystemCmd but its binding field is
            // StartSubSystemCommandBinding, with a capital S and the full word Command.
            StartSubSystemCommandBinding = new CommandBinding(StartSubsystemCmd, StartStopSubsystemCmdExecuted, StartStopSubsystemCmdCanExecute);

            StopatFirstExceptionBehaviorCmd = new RoutedUICommand("StopatFirstExceptionBehavior", "StopatFirstExceptionBehaviorCmd", typeof(RoutedCommands));
            // StopatFirstExceptionBehaviorCmd runs SetStopOn1stExceptionCmdExecuted, gated by
            // SetStopOn1stExceptionCmdCanExecute.
            StopatFirstExceptionBehaviorCmdBinding = new CommandBinding(StopatFirstExceptionBehaviorCmd, SetStopOn1stExceptionCmdExecuted, SetStopOn1stExceptionCmdCanExecute);

            SubsystemStartupTypeCmd = new RoutedUICommand("SubsystemStartupType", "SubsystemStartupTypeCmd", typeof(RoutedCommands));
            SubsystemStartupTypeCmdBinding = new CommandBinding(SubsystemStartupTypeCmd, SetSubsystemStartupTypeCmdExecuted, SetSubsystemStartupTypeCanExecute);

            TerminateFaultingProcessOnExceptionCmd = new RoutedUICommand("TerminateFaultingProcessOnException", "TerminateFaultingProcessOnExceptionCmd", typeof(RoutedCommands));
            // TerminateFaultingProcessOnExceptionCmd is routed to
            // SetFreezeFaultingProcessCmdExecuted and SetFreezeFaultingProcessCmdCanExecute.
            TerminateFaultingProcessOnExceptionCmdBinding = new CommandBinding(TerminateFaultingProcessOnExceptionCmd, SetFreezeFaultingProcessCmdExecuted, SetFreezeFaultingProcessCmdCanExecute);

            ToggleMonitoringComponentCmd = new RoutedUICommand("ToggleMonitoringComponent", "ToggleMonitoringComponentCmd", typeof(RoutedCommands));
            // ToggleMonitoringComponentCmd runs MonitorComponentCmdExecuted, and its enabled state
            // comes from CanExecuteMonitorComponentCmd.
            ToggleMonitoringComponentCmdBinding = new CommandBinding(ToggleMonitoringComponentCmd, MonitorComponentCmdExecuted, CanExecuteMonitorComponentCmd);

            UseStructuredExceptionHandlingCmd = new RoutedUICommand("UseStructuredExceptionHandling", "UseStructuredExceptionHandlingCmd", typeof(RoutedCommands));
            UseStructuredExceptionHandlingCmdBinding = new CommandBinding(UseStructuredExceptionHandlingCmd, SetUseStructuredExceptionHandlingExecuted, SetUseStructuredExceptionHandlingCanExecute);

            WatchdogTimeOutCmd = new RoutedUICommand("WatchdogTimeOut", "WatchdogTimeOutCmd", typeof(RoutedCommands));
            // WatchdogTimeOutCmd differs from EnableWatchdogTimeOutCmd near the top. Each has its
            // own binding and handler pair.
            WatchdogTimeOutCmdBinding = new CommandBinding(WatchdogTimeOutCmd, SetWatchdogTimeoutExecuted, SetWatchdogTimeoutCanExecute);

            WindowsEnergyPerformanceBiasCmd = new RoutedUICommand("WindowsEnergyPerformanceBiasCmd", "WindowsEnergyPerformanceBiasCmd", typeof(RoutedCommands));
            // This is the last command built. Once the constructor returns, every command and
            // binding field assigned above is non-null.
            WindowsEnergyPerformanceBiasCmdBinding = new CommandBinding(WindowsEnergyPerformanceBiasCmd, SetWindowsEnergyPerformanceBiasExecuted, SetWindowsEnergyPerformanceBiasCanExecute);
        }
    }
}
