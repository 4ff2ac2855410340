/*
 * Declares the routed commands and private command bindings for the control panel, and implements
 * the handlers for launching the activation utility and for a group of subsystem settings. Each
 * set handler first marks its command as running, so its CanExecute handler reports false. It then
 * parses the command parameter as text and writes to ConfigSubsystem only when the parsed value
 * differs from the stored one. Parse and write failures are reported through Error rather than
 * thrown, except in the IPv4 add, which rethrows. Finally it hands InvalidatePage a callback that
 * reads the stored value back into the current page, and clears the running flag last. The
 * activation launch runs on a BackgroundWorker and clears its flag when the worker completes.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using IntervalZero.RTX64.Config;
using System.Diagnostics;
using System.ComponentModel;

namespace Rtx64ControlPanel
{
    public static partial class RoutedCommands
    {
        #region Routed Commands
        /// <summary>
        /// Public static readonly commands paired by name with the private bindings below; as
        /// static readonly fields they can only be assigned in their declarations or in a static
        /// constructor of this partial class.
        /// </summary>
        public static readonly RoutedUICommand AddIpv4ConfigurationCmd,
                                               CatPriorityCmd,
                                               DefaultTimeQuantumCmd,
                                               EnableSpeedStepCmd,
                                               EnableWatchdogTimeOutCmd,
                                               FreeStackOnTerminateThreadCmd,
                                               HalTimerPeriodCmd,
                                               LaunchActivationUtilityCmd;
        /// <summary>
        /// Starts signaled, so the first WaitOne passes without blocking; an AutoResetEvent then
        /// resets itself after releasing one waiter, so each later wait needs a fresh Set.
        /// </summary>
        public static AutoResetEvent AllowClose = new AutoResetEvent(true);
        /// <summary>
        /// Bindings are private and readonly, so the pairing of each command with its Executed and
        /// CanExecute handlers is fixed once and cannot be replaced from outside this class.
        /// </summary>
        private static readonly CommandBinding AddIpv4ConfigurationCmdBinding,
                                      CatPriorityCmdBinding,
                                      DefaultTimeQuantumCmdBinding,
                                      EnableSpeedStepCmdBinding,
                                      EnableWatchdogTimeOutBinding,
                                      FreeStackOnTerminateThreadCmdBinding,
                                      HalTimerPeriodCmdBinding,
                                      LaunchActivationUtilityCmdBinding;

        /// <summary>
        /// The control panel resource dictionary.
        /// </summary>
        public static ResourceDictionary ControlPanelResourceDict;
        private static object StackLock = new object();
    
        /// <summary>
        /// Holds three start-related flags together in one object, so they can be handed around as
        /// a single value.
        /// </summary>
        internal class StackWorkerData
        {
            public bool Starting { get; set; }
            public bool StartingFromSubsystem { get; set; }
            public bool Waitforsubsystem { get; set; }

            public StackWorkerData(bool starting, bool startingFromSubsystem, bool waitforsubsystem)
            {
                Starting = starting;
                StartingFromSubsystem = startingFromSubsystem;
                Waitforsubsystem = waitforsubsystem;
            }

        }
    
        public static readonly RoutedUICommand LaunchControlPanelCmd,
            LaunchRelativeShellCmd;
        private static readonly CommandBinding LaunchControlPanelCmdBinding,
                                      LaunchRelativeCmdBinding;
    
        /// <summary>
        /// Declared as RoutedCommand rather than RoutedUICommand, so unlike most commands here it
        /// carries no Text property for display.
        /// </summary>
        public static readonly RoutedCommand   LaunchRtx64AnalyzerCmd;
        private static readonly CommandBinding LaunchRtx64AnalyzerCmdBinding;
    
    
        public static readonly RoutedUICommand LaunchShellCmd,
                                               SetNetworkInterfaceLinkStatusIdealProcessorCmd;
        private static readonly CommandBinding LaunchShellCmdBinding,
                                      SetNetworkInterfaceLinkStatusIdealProcessorCmdBinding;

        public static readonly RoutedUICommand LocalMemoryPoolExpandSizeCmd,
                                               LocalMemoryPoolInitialSizeCmd,
                                               MbaPriorityCmd,
                                               MemoryAutoExpandCmd,
                                               MemoryAutoShrinkCmd,
                                               ModifyIpv4ConfigurationCmd,
                                               MonitorAutoRotateLogFilesCmd,
                                               MonitorAutoStartCmd,
                                               MonitorEnableAllEventsCmd,
                                               MonitorEnableCmd,
                                               MonitorEnableEventCmd,
                                               MonitorLogFolderCmd,
                                               MonitorLogSizeMaxCmd,
                                               MonitorMtbSizeCmd;
    
        /// <summary>
        /// A RoutedCommand like the analyzer command, with no display text of its own.
        /// </summary>
        public static readonly RoutedCommand   NavigateToPageCmd;
        private static readonly CommandBinding LocalMemoryPoolExpandSizeCmdBinding,
                                      LocalMemoryPoolInitialSizeCmdBinding,
                                      MbaPriorityCmdBinding,
                                      MemoryAutoExpandCmdBinding,
                                      MemoryAutoShrinkCmdBinding,
                                      ModifyIpv4ConfigurationCmdBinding,
                                      MonitorAutoRotateLogFilesCmdBinding,
                                      MonitorAutoStartCmdBinding,
                                      MonitorEnableAllEventsCmdBinding,
                                      MonitorEnableCmdBinding,
                                      MonitorEnableEventCmdBinding,
                                      MonitorLogFolderCmdBinding,
                                      MonitorLogSizeMaxCmdBinding,
                                      MonitorMtbSizeCmdBinding,
                                      NavigateToPageCmdBinding;

        public static readonly RoutedUICommand OpenHelpCmd;
        private static readonly CommandBinding OpenHelpCmdBinding;

        public static readonly RoutedUICommand PriorityInversionEnabledCmd,
                                               SetNetworkInterfaceReceiveIdealProcessorCmd,
                                               SetNetworkInterfaceReceivePriorityCmd,
                                               RemoveIpv4ConfigurationCmd,
                                               RdtEnableCommand;
        private static readonly CommandBinding PriorityInversionenabledCmdBinding,
                                      SetNetworkInterfaceReceiveIdealProcessorCmdBinding,
                                      SetNetworkInterfaceReceivePriorityCmdBinding,
                                      RemoveIpv4ConfigurationCmdBinding,
                                      RdtEnableCommandCmdBinding;

        /// <summary>
        /// Search Path Button.
        /// </summary>
        public static readonly RoutedUICommand SearchPathCmd;
        private static readonly CommandBinding SearchPathCmdBinding;

        public static readonly RoutedUICommand SetNetworkInterfaceFriendlyNameCmd,
                                               RequestLocalMemoryCmd;

        public static readonly RoutedCommand   ResetPageDefaultsCmd;
        private static readonly CommandBinding SetNetworkInterfaceFriendlyNameCmdBinding,
                                      RequestLocalMemoryCmdBinding,
                                      ResetPageDefaultsCmdBinding;


        public static readonly RoutedUICommand RestartComputerCmd;
        private static readonly CommandBinding RestartComputerCmdBinding;

        public static readonly RoutedCommand   RestartStackCmd;
        private static readonly CommandBinding RestartStackCmdBinding;
        private static readonly object ProgLock = new object();

        public static readonly RoutedCommand   RestartStartSubsystemCmd;
        private static readonly CommandBinding RestartSubsystemCmdBinding;

        public static readonly RoutedUICommand SetNetworkInterfaceGatewayCmd,
                                               SetNetworkInterfaceInterrupTypeCmd,
                                               SetNetworkInterfaceInterruptPriorityCmd,
                                               SetNetworkInterfaceInteruptIdealProcessorCmd,
                                               SetNetworkInterfaceIpV4AddressCmd,
                                               SetNetworkInterfaceIpV6AddressCmd,
                                               SetNetworkInterfaceIpv6PrefixCmd,
                                               SetNetworkInterfaceLinkStatusCmd,
                                               SetNetworkInterfaceLinkStatusPriorityCmd,
                                               SetNetworkInterfaceMtuCmd,
                                               SetNetworkInterfaceNetMaskCmd,
                                               SetNetworkInterfaceDriverCmd,     
                                               SetNetworkInterfaceNumReceiveBuffersCmd,
                                               SetNetworkInterfaceNumTransmitBuffersCmd,
                                               SetNetworkInterfacePciBusLocationCmd;
        private static readonly CommandBinding SetNetworkInterfaceGatewayCmdBinding,
                                      SetNetworkInterfaceInterrupTypeCmdBinding,
                                      SetNetworkInterfaceInterruptPriorityCmdBinding,
                                      SetNetworkInterfaceInteruptIdealProcessorCmdBinding,
                                      SetNetworkInterfaceIpV4AddressCmdBinding,
                                      SetNetworkInterfaceIpV6AddressCmdBinding,
                                      SetNetworkInterfaceIpv6PrefixCmdBinding,
                                      SetNetworkInterfaceLinkStatusCmdBinding,
                                      SetNetworkInterfaceLinkStatusPriorityCmdBinding,
                                      SetNetworkInterfaceMtuCmdBinding,
                                      SetNetworkInterfaceNetMaskCmdBinding,
                                      SetNetworkInterfaceDriverCmdBinding,     
                                      SetNetworkInterfaceNumReceiveBuffersCmdBinding,
                                      SetNetworkInterfaceNumTransmitBuffersCmdBinding,
                                      SetNetworkInterfacePciBusLocationCmdBinding;

        public static readonly RoutedUICommand StackIdealProcessorCmd,
                                               StackIpFragmentTimeoutCmd,
                                               StackMaxArpEntriesCmd,
                                               StackMaxSocketsCmd,
                                               StackMemoryAllocationCmd,
                                               StackMTUCmd,
                                               StackPriorityCmd,
                                               StackTickIntervalCmd,
                                               StackTimerIdealProcessorCmd,
                                               StackVerboseModeCmd;
        private static readonly CommandBinding StackIdealProcessorCmdBinding,
                                      StackIpFragmentTimeoutCmdBinding,
                                      StackMaxArpEntriesCmdBinding,
                                      StackMaxSocketsCmdBinding,
                                      StackMemoryAllocationCmdBinding,
                                      StackMTUCmdBinding,
                                      StackPriorityCmdBinding,
                                      StackTickIntervalCmdBinding,
                                      StackTimerIdealProcessorCmdBinding,
                                      StackVerboseModeCmdBinding;
    
        private static bool error = false;
        public static readonly RoutedCommand   StartStackCmd;
        public static BackgroundWorker Stackworker;
        private static readonly CommandBinding StartStackCmdBinding;
        public static readonly RoutedUICommand StartStackWithSubSystemCmd;
        private static readonly CommandBinding StartStackWithSubSystemCmdBinding;
    
        /// <summary>
        /// List of the names of the processes to hide in the CPU Utilization graph.
        /// </summary>
        private static string[] HiddenProcess;

        internal static bool _rtNalIsRunning = false;
        public static readonly RoutedCommand   StartSubsystemCmd;
        private static readonly CommandBinding StartSubSystemCommandBinding;
    
        public static readonly RoutedUICommand StopatFirstExceptionBehaviorCmd;
        private static readonly CommandBinding StopatFirstExceptionBehaviorCmdBinding;

        public static readonly RoutedUICommand SubsystemStartupTypeCmd;
        private static readonly CommandBinding SubsystemStartupTypeCmdBinding;

        public static readonly RoutedUICommand TerminateFaultingProcessOnExceptionCmd;
        private static readonly CommandBinding TerminateFaultingProcessOnExceptionCmdBinding;


        /// <summary>
        /// Toggle monitoring component.
        /// </summary>
        public static readonly RoutedUICommand ToggleMonitoringComponentCmd;
        private static readonly CommandBinding ToggleMonitoringComponentCmdBinding;

        public static readonly RoutedUICommand UseStructuredExceptionHandlingCmd;
        private static readonly CommandBinding UseStructuredExceptionHandlingCmdBinding;

        public static readonly RoutedUICommand WatchdogTimeOutCmd;
        private static readonly CommandBinding WatchdogTimeOutCmdBinding;

        public static readonly RoutedUICommand WindowsEnergyPerformanceBiasCmd;
        private static readonly CommandBinding WindowsEnergyPerformanceBiasCmdBinding;
        #endregion

        //launches the activation Utility
        private static void LaunchActivationUtility(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting the running flag before any work makes
            // LaunchActivationUtilityCheckForCanExecute report false, so the button cannot start a
            // second launch while this one is in flight.
            e.Command.SetIsRunning(true, e.Parameter);
            //mark event as handled so that it won't propagate further
            e.Handled = true;

            // A fresh worker is built on every invocation; the only thing tying it back to the
            // command is the captured event args used in the completion handler.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, args) =>
            {
                Process proc = new Process();
                proc.EnableRaisingEvents = true;

                proc.StartInfo.FileName = RoutedCommands.ActivationUtilityPath;
                // The command parameter is passed unchanged as the tool's command line.
                proc.StartInfo.Arguments = e.Parameter.ToString();
                // The "runAs" shell verb asks Windows for elevation, so launching shows a consent
                // prompt; the catch below handles the case where the user declines it.
                proc.StartInfo.Verb = "runAs";

                // Disposing the Process object only releases this process's handle to it; the
                // launched utility keeps running, and the worker does not wait for it to exit, so
                // completion follows as soon as Start returns or fails.
                using (proc)
                {
                    try
                    {
                        // Any failure here, including a declined elevation, is reported and
                        // swallowed, so the worker still completes normally and the running flag
                        // is still cleared.
                        proc.Start();
                    }
                    catch (Exception ex)
                    {
                        // failure will occur if user declines elevation.
                        Error.DisplayException(string.Format("Error launching ActivationUtility {0}", ActivationCommandLineUtilityName), ex);
                    }
                }
            };

            // BackgroundWorker raises RunWorkerCompleted on the synchronization context of the
            // thread that called RunWorkerAsync, so the page refresh and flag reset run there
            // rather than on the worker thread.
            worker.RunWorkerCompleted += (o, args) =>
            {
                // Refreshes whatever page is current, so activation state shown on that page can
                // be re-read after the utility is started.
                InvalidatePage(CurrentPage);
                e.Command.SetIsRunning(false, e.Parameter);
            };

            // The event args are passed as the worker argument, but DoWork reads e through its
            // closure rather than through args.Argument.
            worker.RunWorkerAsync(e);
        }

        private static void LaunchActivationUtilityCheckForCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Unlike the settings commands, this check does not consult
            // Security.CanCommandExecute; only the running flag and the sender type gate it.
            if (e.Command.IsRunning())
            {
                e.CanExecute = false;
                return;
            }

            // The command is only enabled when the binding's sender is the MainWindow; with any
            // other sender the cast yields null and CanExecute is false.
            var window = sender as MainWindow;
            e.CanExecute = (window != null)
                        && !e.Command.IsRunning();
        }
        
        #region CommandBindings

        #region Set Button Commands

        //Add IPv4 configuration to existing interface.
        private static void AddIpv4Configuration(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            // The parameter must be non-null text of three tokens separated by commas, spaces or
            // tabs; empty entries are dropped, so "if0, a  b" becomes ["if0", "a", "b"].
            string[] args = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
            // Any other token count, for example two or four, shows an error; the method then
            // still refreshes the page and clears the running flag below.
            if (args.Length != 3)
            {
                Error.DisplayError("Invalid parameter passed to AddIpv4ConfigurationCmd.");
            }
            else
            {
                string interfaceName = args[0];
                try
                {
                    // An unknown interface name is turned into an exception, so it follows the
                    // same path as a failure inside AddIPConfiguration.
                    IConfigNetworkInterface networkInterface = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                    if (networkInterface == null)
                    {
                        throw new Exception(string.Format("Can not find interface {0}", interfaceName));
                    }

                    // The second and third tokens are passed in order, unchanged and unvalidated
                    // here; any rejection comes from AddIPConfiguration itself.
                    networkInterface.AddIPConfiguration(args[1], args[2]);
                }
                catch (Exception)
                {
                    // The running flag is cleared before rethrowing; otherwise the command would
                    // stay disabled. The page refresh below is skipped on this path.
                    e.Command.SetIsRunning(false, e.Parameter);
                    throw;
                }
            }
            // The cast yields null unless the interfaces page is current, and that null is what
            // gets passed to InvalidatePage.
            InvalidatePage(CurrentPage as ManageInterfacesandFilters);
            e.Command.SetIsRunning(false, e.Parameter);
        }

        private static void AddIpv4ConfigurationCheckForCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            var window = sender as MainWindow;
            e.CanExecute = (window != null)
                        && !e.Command.IsRunning();
        }


        // Set CAT flat/CLOS toggle
        private static void RdtEnableCommandSetCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            bool isEnabled;

            // bool.TryParse accepts "True" or "false" in any letter case with surrounding
            // whitespace; anything else, such as "1" or "yes", takes the parse-error branch.
            if (!bool.TryParse(e.Parameter.ToString(), out isEnabled))
            {
                Error.DisplayParseError("cache allocation technology", e.Parameter);
            }
            else
            {
                // A true parameter selects CLOS mode and false selects flat mode; this command
                // never sets RDTFeatureMode.Disabled.
                RDTFeatureMode enableCat = (isEnabled) ? RDTFeatureMode.CLOSMode : RDTFeatureMode.FlatMode;
                // Writing only on change avoids a set call, and its possible exception, when the
                // requested mode is already active.
                if (ConfigSubsystem.CATMode != enableCat)
                {
                    try
                    {
                        ConfigSubsystem.CATMode = enableCat;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("cache allocation technology", ex);
                    }
                }
            }
            Systembehavior page = CurrentPage as Systembehavior;
            // The callback re-reads CATMode rather than using the requested value, so the radio
            // buttons show what was actually stored even after a failed set.
            InvalidatePage(page, () =>
            {
                if (page == null)
                {
                    return;
                }

                // On hardware that is not RDT capable the controls are left untouched.
                if (!Security.IsRdtCapable)
                {
                    return;
                }

                RDTFeatureMode currentMode = ConfigSubsystem.CATMode;
                // Grey out flat/CLOS when CAT disabled
                page.RdtCatFlatPerformance.IsEnabled = currentMode != RDTFeatureMode.Disabled;
                if (!page.RdtCatFlatPerformance.IsEnabled)
                {
                    return;
                }

                // Exactly one of the two buttons ends up checked, because the mode cannot be both
                // flat and CLOS.
                page.RdtCatFlatPerformance.IsChecked = (currentMode == RDTFeatureMode.FlatMode);
                page.RdtCatClosPerformance.IsChecked = (currentMode == RDTFeatureMode.CLOSMode);
            });
            e.Command.SetIsRunning(false, e.Parameter);
        }

        private static void RdtEnableCommandCheckForCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // CATMode is read on every CanExecute query, so while CAT is Disabled this command
            // cannot run at all and cannot switch away from Disabled itself.
            var currentCatMode = ConfigSubsystem.CATMode;
            if (e.Command.IsRunning() || 
                !Security.CanCommandExecute || 
                currentCatMode == RDTFeatureMode.Disabled)
            {
                e.CanExecute = false;
                return;
            }
            var window = sender as MainWindow;
            e.CanExecute = (window != null)
                        && !e.Command.IsRunning();
        }

        // Command to allow set of Default Thread Quantum.
        private static void DefaultTimeQuantumSetCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            ulong defaultQuantum;

            // The quantum must parse as an unsigned 64-bit value: "-1", "abc", and anything above
            // ulong.MaxValue fail and only show the error, leaving the stored setting unchanged.
            if (!ulong.TryParse(e.Parameter.ToString(), out defaultQuantum))
            {
                Error.DisplayError(String.Format("Error setting {0} to {1}.\nValue must a number from 0 to {2}",
                    "default thread time quantum",
                    e.Parameter,
                    ulong.MaxValue));
            }
            else
            {
                // An unchanged value skips the write, so retyping the current quantum never calls
                // the setter.
                if (ConfigSubsystem.DefaultTimeQuantum != defaultQuantum)
                {
                    try
                    {
                        ConfigSubsystem.DefaultTimeQuantum = defaultQuantum;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("default thread time quantum", ex);
                    }
                }
            }
            Systembehavior page = CurrentPage as Systembehavior;
            InvalidatePage(page, () =>
            {
                if (page == null)
                {
                    return;
                }

                // The stored value is formatted back to text so it can be compared with what the
                // text block currently shows.
                string inputString = ConfigSubsystem.DefaultTimeQuantum.ToString();
                // no need to update field if they are the same
                if (String.Compare(page.TimequantumTextBlock.Text, inputString, StringComparison.CurrentCulture) == 0)
                {
                    return;
                }
                // update field to the actual value in case invalid input or value outside of the valid range
                page.TimequantumTextBlock.Text = ConfigSubsystem.DefaultTimeQuantum.ToString();
            });
            e.Command.SetIsRunning(false, e.Parameter);
        }

        private static void DefaultTimeQuantumCheckForCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            var window = sender as MainWindow;
            e.CanExecute = (window != null)
                        && !e.Command.IsRunning();
        }

        // Command to allow enable/disable of default Speed Step.
        private static void SpeedStepSetCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            bool isEnabled;

            if (!bool.TryParse(e.Parameter.ToString(), out isEnabled))
            {
                Error.DisplayParseError("speed step", e.Parameter);
            }
            else
            {
                // DisableSpeedStep is the inverse of the requested state, so equal values mean a
                // change is needed: a request of true while DisableSpeedStep is true writes false,
                // and a request of true while it is false writes nothing.
                if (ConfigSubsystem.DisableSpeedStep == isEnabled) 
                {
                    try
                    {
                        // The negation stores the disable flag, not the requested enable flag.
                        ConfigSubsystem.DisableSpeedStep = !isEnabled;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("speed step", ex);
                    }
                }
            }
            PowerManagement page = CurrentPage as PowerManagement;
            InvalidatePage(page, () =>
            {
                if (page == null)
                {
                    return;
                }

                bool currentmode = ConfigSubsystem.DisableSpeedStep;
                // The checkbox shows the negated disable flag as read back from the subsystem, not
                // the parameter that was passed in.
                page.EnbleSpeedStep.IsChecked = !currentmode;
                page.InvalidateVisual();
            });
            e.Command.SetIsRunning(false, e.Parameter);
        }

        private static void SpeedStepCheckForCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            var window = sender as MainWindow;
            e.CanExecute = (window != null)
                        && !e.Command.IsRunning();
        }


        /// <summary>
        /// Enables or disables the watchdog feature
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void WatchdogTimeOutEnableSetCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            bool isEnabled;
            if (!bool.TryParse(e.Parameter.ToString(), out isEnabled))
            {
                Error.DisplayParseError("Watchdog timeout enable", e.Parameter);
            }
            else
            {
                // The setting is written only when the requested state differs from the stored
                // one.
                if (ConfigSubsystem.WatchdogEnabled != isEnabled)
                {
                    try
                    {
                        ConfigSubsystem.WatchdogEnabled = isEnabled;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("Watchdog timeout enable", ex);
                    }
                }
            }

            Watchdog page = CurrentPage as Watchdog;
            InvalidatePage(page, () =>
            {
                if (page == null)
                {
                    return;
                }

                // The checkbox and the enabled state of the timeout box both follow the stored
                // watchdog flag, so the timeout can only be edited while the watchdog is on.
                page.MonitorforRunawayThreadsCheckBox.IsChecked = ConfigSubsystem.WatchdogEnabled;
                page.WatchdogTimeoutTextBox.IsEnabled = ConfigSubsystem.WatchdogEnabled;
                page.WatchdogTimeoutTextBox.InvalidateVisual();
            });
            e.Command.SetIsRunning(false, e.Parameter);
        }

        private static void WatchdogTimeOutCheckForCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            var window = sender as MainWindow;
            e.CanExecute = (window != null)
                        && !e.Command.IsRunning();
        }

        /// <summary>
        /// Same shape as the other boolean settings: parse the text, write only on change, report
        /// failures, then reflect the stored flag on the system behavior page.
        /// </summary>
        private static void FreeStackOnTerminateThreadSetCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            bool isEnabled;
            if (!bool.TryParse(e.Parameter.ToString(), out isEnabled))
            {
                Error.DisplayParseError("free stack on terminate thread", e.Parameter);
            }
            else
            {
                // An unchanged flag skips the setter entirely.
                if (ConfigSubsystem.FreeStackOnTerminateThread != isEnabled)
                {
                    try
                    {
                        ConfigSubsystem.FreeStackOnTerminateThread = isEnabled;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("free stack on terminate thread", ex);
                    }
                }
            }
            Systembehavior page = CurrentPage as Systembehavior;
            InvalidatePage(page, () =>
            {
                if (page == null)
                {
                    return;
                }

                // Reads the flag back from ConfigSubsystem, so a failed set leaves the checkbox
                // showing the previous stored value.
                page.FreeStackOnTerminateThreadCheckBox.IsChecked = ConfigSubsystem.FreeStackOnTerminateThread;
            });
            e.Command.SetIsRunning(false, e.Parameter);
        }

        private static void FreeStackOnTerminateThreadCheckForCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            var window = sender as MainWindow;
            e.CanExecute = (window != null)
                        && !e.Command.IsRunning();
        }


        /// <summary>
        /// Sets the HAL timer period from an unsigned integer parameter and then asks the system
        /// behavior page to redraw its timer controls.
        /// </summary>
        private static void HalTimerPeriodSetCommand(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            uint halTimerPeriod;
            // Only the parse is checked here: text that is not an unsigned 32-bit integer shows
            // the 1 to 1000 range message, while a parsed value such as 0 or 5000 is passed on,
            // and any rejection by the setter surfaces through the catch.
            if (!uint.TryParse(e.Parameter.ToString(), out halTimerPeriod))
            {
                Error.DisplayRangeError("HAL Timer Period", 1, 1000, "");
            }
            else
            {
                if (ConfigSubsystem.HALTimerPeriod != halTimerPeriod)
                {
                    try
                    {
                        ConfigSubsystem.HALTimerPeriod = halTimerPeriod;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("HAL Timer Period", ex);
                    }
                }
            }

            Systembehavior page = CurrentPage as Systembehavior;
            InvalidatePage(page, () =>
            {
                if (page == null)
                {
                    return;
                }
                // The redraw is left to RefreshHalTimerGui on the page rather than assigning
                // individual controls here.
                page.RefreshHalTimerGui();
            });
            e.Command.SetIsRunning(false, e.Parameter);
        }

        private static void CheckHalTimerForCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Like the other settings commands, this one is disabled while it is running and
            // whenever Security.CanCommandExecute is false.
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            var window = sender as MainWindow;
            e.CanExecute = (window != null)
                        && !e.Command.IsRunning();
        }

 
        #endregion Set Button Commands

        #endregion
    }
}
