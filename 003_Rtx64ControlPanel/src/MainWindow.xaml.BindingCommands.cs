/*
 * Handles the main window's routed commands: one restarts the real-time subsystem, and the others
 * each change one property of a named network interface. Each Executed handler marks its command
 * as running on entry, and each CanExecute handler refuses while that flag is set, so a command
 * cannot be started again while it works. The restart handler passes a series of checks and
 * dialogs, then runs two BackgroundWorkers: one stops and starts the subsystem on its own thread,
 * the other polls the Windows services to move the progress bars. The interface setters split a
 * two-token parameter, look the interface up in the network configuration, write only a changed
 * value, and then refresh the interface page whether or not the write succeeded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using IntervalZero.RTX64.Config;
using IntervalZero.RTX64.Control;
using IntervalZero.RTX64.RTAPI.Diagnostics;
using System.ServiceProcess;

namespace Rtx64ControlPanel
{
    /* Define here the commands to be bound by the main window,  */
    /* All Commands must be defined   */
    /*  Parameters for the commands must be passed as a comma seperated list of strings
        and the parameters must be in order as each commands expects */

    public static partial class RoutedCommands
        {



            /// <summary>
            /// Restarts the subsystem after a series of checks, and each failed check clears the
            /// running flag and returns. A started subsystem must not have the debugger attached,
            /// the user must confirm the restart dialog, and a named current page must exist. If
            /// real-time or Windows processes are running, the user must also confirm the
            /// force-stop dialog. The running flag stays set after this method returns and is
            /// cleared in BusyWorker's completion handler.
            /// </summary>
            public static void  RestartSubsystem_Executed(object sender, ExecutedRoutedEventArgs e)
            {
                // Setting the flag first makes RestartSubsystem_CanExecute report false while the
                // dialogs are open and while the workers run; marking the event handled stops
                // further routing.
                e.Command.SetIsRunning(true, e.Parameter);
                e.Handled = true;

                // The debugger check applies only to a started subsystem; a stopped one goes on to
                // the confirmation dialog regardless.
                if (RoutedCommands.ControlSubsystem.StateEx == SubsystemState.Started && IsDebuggerRunning())
                {
                    Error.DisplayError("The RTX64 Subsystem cannot be restarted while the RTX64 Debugger is running.  Please end the debugging session before restarting the subsystem.");
                    e.Command.SetIsRunning(false, e.Parameter);
                    return;
                }

                bool starting = false;
                // ShowDialog returns null or false when the dialog is closed or cancelled; only
                // true continues.
                bool? result = new RestartSubsystem() { Owner = BoundWindow }.ShowDialog();
                if (!result.HasValue || (result == false))
                {
                    e.Command.SetIsRunning(false, e.Parameter);
                    return;
                }

                // CurrentPage is disabled, refreshed and redrawn later in the restart, so a
                // missing or unnamed page ends the command here.
                if (string.IsNullOrEmpty(CurrentPage?.Name))
                {
                    e.Command.SetIsRunning(false, e.Parameter);
                    return;
                }

                /* if the subsystem is running, figure outthe run state on this/and other systems so we can inform the user */
                if (RoutedCommands.ControlSubsystem.StateEx == SubsystemState.Started)
                {
                    List<RTProcess> processesToStop;
                    List<Process> windowsProcesses;

                    // BuildRunningProcessList fills both lists; a false return ends the command
                    // without asking anything further.
                    if (!BuildRunningProcessList(out processesToStop, out windowsProcesses))
                    {
                        e.Command.SetIsRunning(false, e.Parameter);
                        return;
                    }

                    // The force-stop dialog appears only when at least one process of either kind
                    // is running; with both lists empty the restart goes ahead directly.
                    if ((processesToStop.Count > 0) || (windowsProcesses.Count > 0))
                    {
                        result = (new ForceStopSubSystem()
                        {
                            Owner = BoundWindow,
                            WinProcesses = windowsProcesses,
                            RtProcesses = processesToStop
                        }.ShowDialog());

                        // A null dialog result counts as cancel, the same as false.
                        if (!(result ?? false))
                        {
                            e.Command.SetIsRunning(false, e.Parameter);
                            return;
                        }
                    }
                }

                /* doing a restart is going to be a long open ended time,  so we will start a background thread to update the gui regularly */
                /* doing this allwos us to do notfications in an approximate manner in idle time */
                /*    so we are doing a second worker to mimic the status */

                System.ComponentModel.BackgroundWorker subsystemProgressWorker = new System.ComponentModel.BackgroundWorker();
                // Both settings are needed: the DoWork loop reports percentages, and it stops
                // polling once CancelAsync has been called.
                subsystemProgressWorker.WorkerReportsProgress = true;
                subsystemProgressWorker.WorkerSupportsCancellation = true;

                // Runs on the UI thread for each ReportProgress call and copies the percentage
                // into the main restart bar and, when the Home page is shown, into that page's
                // start bar as well.
                subsystemProgressWorker.ProgressChanged += (object o, ProgressChangedEventArgs args) =>
                {
                    // ProgLock serializes updates to the two bars.
                    lock(ProgLock)
                    {
                        var w = o as System.ComponentModel.BackgroundWorker;
                        // Reports that arrive after CancelAsync are dropped, so they cannot make
                        // the hidden bar visible again once the restart has ended.
                        if ((w == null) || w.CancellationPending)
                            return;

                        // A zero percentage is ignored; it is reported when the stop phase is
                        // skipped, and the earlier report of 1 has already made the bars visible.
                        if (args.ProgressPercentage == 0)
                            return;

                        var mainPB = BoundWindow.RestartProgressBar;
                        // The bar is switched from indeterminate to a percentage display only when
                        // it first becomes visible; later reports just update PercentDone.
                        if (mainPB.Visibility != Visibility.Visible) { mainPB.Visibility = Visibility.Visible; mainPB.IsIndeterminent = false; }
                        mainPB.PercentDone = args.ProgressPercentage;
                        if (CurrentPage is Home hp)
                        {
                            var h = hp.StartSubsystemProgressBar;
                            if (h.Visibility != Visibility.Visible) { h.Visibility = Visibility.Visible; h.IsIndeterminent = false; }
                            h.PercentDone = args.ProgressPercentage;
                        }
                    }
                };
                // Runs on a pool thread and never controls the subsystem; it only watches the
                // three services and turns their states into an approximate percentage.
                subsystemProgressWorker.DoWork += (object o, DoWorkEventArgs args) =>
                {
                    var w = o as System.ComponentModel.BackgroundWorker;
                    if (w == null) return;
                    double value = 0.0;
                    // An initial 1 percent makes the bars appear before any service has changed
                    // state.
                    w.ReportProgress(1);

                    // Services are awaited to start in this order and awaited to stop in the
                    // reversed order on the next line.
                    string[] unsortedBusiestOurFirst = new string[] { "Rtx_Halext", "Rtx_Rtss", "RtxServer" };
                    string[] unsortedBusiestOurLast = new string[] { "RtxServer", "Rtx_Rtss", "Rtx_Halext" };

                    /* end the server service borderbridge and other servcies first */
                    bool first = false;
                    // starting is shared with the control thread, which sets it to true once its
                    // stop step is done; while it is still false here, the stop phase is tracked
                    // before the start phase.
                    if (!starting)
                    {
                        // first records that the stop phase was tracked, which halves each
                        // start-phase step so the total still ends at 100.
                        first = true;
                        // Select is lazy, so each ServiceController is created only as the foreach
                        // reaches it.
                        var stoppableServices = unsortedBusiestOurLast.Select((servicename) => new ServiceController(servicename));

                        int serviceCount = 0;
                        foreach (var service in stoppableServices)
                        {
                            ++serviceCount;
                            // Thread.Sleep(0) yields only to threads that are ready to run, so
                            // this loop polls continuously until the service reports Stopped or
                            // cancellation is requested.
                            while (true)
                            {
                                if (w.CancellationPending) return; // abort if needed
                                Thread.Sleep(0); //let other threads run if needed
                                // Refresh is required because ServiceController keeps the last
                                // fetched Status until it is refreshed.
                                service.Refresh();
                                var st = service.Status; // call to wait to give time to establish/stop service
                                if (service.Status == ServiceControllerStatus.Stopped)
                                    break;

                            }
                            // Each of the three stopped services adds one sixth: 16.67, 33.33 and
                            // 49.99, which Convert.ToInt32 rounds to 17, 33 and 50.
                            value += 16.666666666666664;
                            w.ReportProgress(Convert.ToInt32(value));
                        }
                    }

                    // Resetting the value to exactly 50 after a stop phase, or to 0 when there was
                    // none, gives the start phase a fixed base.
                    value = first ? 50.0 : 0.0;
                    w.ReportProgress(Convert.ToInt32(value));

                    Thread.Sleep(0); //let other threads run if needed

                    /* Now simulate poll the states and update the progress bar visually */
                    while(true)
                    {
                        int ss = 0;
                        var states = unsortedBusiestOurFirst.Select((servicename) => new ServiceController(servicename));

                        foreach (var service in states)
                        {
                            ++ss;
                            while (true)
                            {
                                if (w.CancellationPending) return; // abort if needed
                                Thread.Sleep(0); //let other threads run if needed
                                service.Refresh();
                                var st = service.Status; // call to wait to give time to establish/stop service

                                // Waits for each service in turn to reach Running; a service that
                                // never starts keeps this loop polling until CancelAsync is called
                                // when the control thread finishes.
                                if (service.Status == ServiceControllerStatus.Running)
                                    break;
                            }

                            // With a stop phase the three starts move the bar from 50 to 67, 83
                            // and 100; without one each adds a third, giving 33, 67 and 100.
                            value += (first ? 16.666666666666664 : 33.33333333333333);
                            w.ReportProgress(Convert.ToInt32(value));
                        }
                        // The outer loop always ends after a single pass over the three services.
                        break;
                    }
                };
                // Nothing happens on completion; the bar is hidden by BusyWorker's completion
                // handler.
                subsystemProgressWorker.RunWorkerCompleted += (object oo, RunWorkerCompletedEventArgs argss) => {
                    return;
                };

                // Performs the actual stop and start, then restores the UI through its
                // RunWorkerCompleted handler.
                var BusyWorker = new BackgroundWorker();

                BusyWorker.DoWork += (o, args) =>
                {
                    // AllowClose stays reset for the whole restart and is set again in finally, so
                    // anything waiting on it blocks until the stop and start are over, even when
                    // they fail.
                    AllowClose.Reset();
                    try
                    {
                        var waitFinish = new AutoResetEvent(false);

                        // Pass 0 stops the subsystem and pass 1 starts it; each pass does nothing
                        // when the subsystem is already in that pass's target state.
                        var ttest = new Thread(() =>
                        {
                        /* first do the stop on the subsystem ..and no simulation of states for that */
                        for (int dir = 0; dir < 2; dir++)
                            {
                                // The value written here is what the progress worker reads to
                                // decide whether it still has a stop phase to track.
                                starting = (dir == 1);
                                try
                                {

                                    if (starting && (RoutedCommands.ControlSubsystem.StateEx != SubsystemState.Started))
                                    {
                                        RoutedCommands.ControlSubsystem.Start();
                                    }
                                    else if (!starting && (RoutedCommands.ControlSubsystem.StateEx != SubsystemState.Stopped))
                                    {
                                        RoutedCommands.ControlSubsystem.Stop();
                                    }
                                }
                                catch (Exception xcp)
                                {
                                    // A failure reports which step failed and breaks out of the
                                    // loop, so a failed stop is never followed by a start.
                                    Error.DisplayException($"Can not {(starting ? "Start" : "Stop")} the Subsystem!", xcp);
                                    break;
                                }
                            }
                            // Signalled after the loop on success and on failure alike, which
                            // releases the BusyWorker thread waiting below.
                            waitFinish.Set();
                        });

                        ttest.Start();
                        // WaitAny over a single handle blocks this worker thread until the control
                        // thread signals; the returned index can only be 0.
                        var signaledId = WaitHandle.WaitAny(new WaitHandle[] { waitFinish });
                    }
                    catch (Exception ex)
                    {
                        // This catches failures in creating or starting the control thread;
                        // exceptions from Start and Stop are reported inside that thread.
                        Error.DisplayException("Can not restart the Subsystem!", ex);
                    }
                    finally
                    {
                        // Cancelling ends the progress worker's polling loops, even when a service
                        // has not reached the state it was waiting for.
                        subsystemProgressWorker.CancelAsync();
                        AllowClose.Set();
                    }
                };

                // Runs once DoWork has returned and undoes the restart's UI changes: it hides the
                // bar, re-enables the page and the search box, and refreshes and redraws the page.
                BusyWorker.RunWorkerCompleted += (_sender, _e) =>
                {
                    subsystemProgressWorker.CancelAsync();
                    // Hiding the main bar here ends the visual progress at whatever percentage the
                    // polling had reached.
                    BoundWindow.RestartProgressBar.Visibility = Visibility.Hidden;
                    CurrentPage.IsEnabled = true;
                    BoundWindow.SearchTextBox.IsEnabled = true;
                    BoundWindow.PageFrame.Refresh();
                    CurrentPage.InvalidateVisual();
                    // On the Home page UpDateStackState is also called, so its stack display
                    // reflects the restarted subsystem.
                    if (CurrentPage is Home h)
                        h.UpDateStackState();
                    // The flag is cleared last, so CanExecute lets the command run again only
                    // after the UI has been restored.
                    e.Command.SetIsRunning(false, e.Parameter);
                };
                // This check runs after both workers are built but before either starts: a stack
                // that is installed and set to auto-start but not licensed has to be resolved
                // before the subsystem restarts.
                if (Security.IsRttcpIpInstalled && ConfigRtxNetwork.AutoStart && !Product.IsTcpStackLicensed(ProductModel.StackType.RttcpIp))
                {
                    // Answering No abandons the restart; the pages are refreshed so they still
                    // show the current subsystem state.
                    if (Error.DisplayDialog("The RT-TCP/IP Stack is configured to be started as part of the Subsystem, however the Stack is not licensed and cannot be started. If you continue the stack will be reconfigured so it is not started as part of the subsystem. Do you wish to continue?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                    {
                        /* stop the worker animation */
                        subsystemProgressWorker.CancelAsync();
                        {
                            /* Refresh the pages to preserver the subsystem state */
                            (sender as MainWindow)?.PageFrame.Refresh();
                            CurrentPage?.InvalidateVisual();
                            RoutedCommands.UpdateStartSubSystemGUI();
                            // The running flag is cleared here because neither worker was started
                            // on this path.
                            e.Command.SetIsRunning(false, e.Parameter);
                            return;
                        }
                    }
                    /* else go through to restart */
                    ConfigRtxNetwork.AutoStart = false;
                    // On this path the stack is taken out of auto-start, the page and search box
                    // are disabled, and the bar starts from 0 before both workers run.
                    CurrentPage.IsEnabled = false;
                    BoundWindow.SearchTextBox.IsEnabled = false;
                    BoundWindow.RestartProgressBar.PercentDone = 0;
                    BoundWindow.RestartProgressBar.Visibility = Visibility.Visible;

                    // Both workers receive the event args, but neither DoWork handler reads the
                    // argument.
                    subsystemProgressWorker.RunWorkerAsync(e);
                    BusyWorker.RunWorkerAsync(e);
                    return;
                }
                /* Now call the start or stop and allow the "wait" on it to block for termination */
                subsystemProgressWorker.RunWorkerAsync(e);
                // Starting both workers together lets the progress worker poll while BusyWorker
                // drives the subsystem; this method returns at once and the command completes in
                // BusyWorker's completion handler.
                BusyWorker.RunWorkerAsync(e);
            }
            /// <summary>
            /// Allows a restart only when all of these hold: the subsystem is configured, the
            /// command is idle, the subsystem is in the boot configuration, commands may execute,
            /// and the user is an RTX64 administrator.
            /// </summary>
            public static void  RestartSubsystem_CanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                if ((!Security.IsSubSystemConfigured) || e.Command.IsRunning() || (!Security.InRtxBootConfig) || (!Security.CanCommandExecute) || (!Security.IsUserRtx64Administrator))
                {
                    e.CanExecute = false;
                    return;
                }
                // When the sender is not a MainWindow, CanExecute stays at WPF's default of false.
                MainWindow w = sender as MainWindow;
                if (w != null)
                    e.CanExecute = true;
            }
            /// <summary>
            /// Sets the gateway of one interface from a parameter of the form name,value, and
            /// refreshes the interface page afterwards whether or not the value was stored.
            /// </summary>
            public static void SetNetworkInterfaceGatewayCmd_Executed(object sender, ExecutedRoutedEventArgs e)
            {
                e.Command.SetIsRunning(true, e.Parameter);
                e.Handled = true;
                // tp is null when a different page is shown; the refresh callback below uses tp?.
                // so it does nothing in that case.
                var tp = CurrentPage as ManageInterfacesandFilters;
                // get the parameters
                string[] parameters = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                // Comma, space and tab all separate tokens, and empty tokens are dropped, so
                // "eth1, x" yields two tokens, while an interface name containing a space yields
                // three and is rejected.
                if (parameters.Length != 2)
                {
                    Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceGatewayCmd.");
                }
                else
                {
                    string interfaceName = parameters[0];
                    try
                    {
                        var ci = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                        // An unknown interface is turned into an exception so that the shared
                        // catch below reports it.
                        if (ci == null) throw new Exception($"Can not find interface {interfaceName}");
                        var newItem = parameters[1];
                        // The comparison ignores case under the current culture, so text that
                        // differs only in letter case counts as unchanged and is neither validated
                        // nor written.
                        if (string.Compare(newItem, ci.Gateway, StringComparison.CurrentCultureIgnoreCase) != 0)
                        {
                            // If ValidateGateway throws, the assignment is skipped and the catch
                            // reports the error.
                            Validate.ValidateGateway(newItem);
                            ci.Gateway = newItem;
                        }
                    }
                    catch (Exception xcp) { Error.DisplaySetException("NetworkInterface Gateway", xcp); }
                }
                // This runs on success and on failure alike, so the page is always refreshed after
                // the attempt.
                InvalidatePage(tp, () => tp?.UpDateGateway());
                e.Command.SetIsRunning(false, e.Parameter);
            }
            /// <summary>
            /// Enabled only when the command is idle and stack commands may execute; a sender that
            /// is not a MainWindow leaves it at the default of false.
            /// </summary>
            public static void  SetNetworkInterfaceGatewayCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                if (e.Command.IsRunning() || !Security.CanStackCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                MainWindow w = sender as MainWindow;
                if (w != null)
                    e.CanExecute = true;
            }
            /// <summary>
            /// Sets the MTU of one interface from name,value; the value must parse as an unsigned
            /// integer, so "eth1,1500" is stored while "-1" or "1.5" only shows a parse error.
            /// </summary>
            public static void  SetNetworkInterfaceMtuCmd_Executed(object sender, ExecutedRoutedEventArgs e)
            {
                e.Command.SetIsRunning(true, e.Parameter);
                e.Handled = true;
                var tp = CurrentPage as ManageInterfacesandFilters;

                // get the parameters
                string[] parameters = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (parameters.Length != 2)
                {
                    Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceMtuCmd.");
                }
                else
                {
                    string interfaceName = parameters[0];
                    try
                    {
                        var ci = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                        if (ci == null) throw new Exception($"Can not find interface {interfaceName}");
                        uint newMtu;
                        if (!uint.TryParse(parameters[1], out newMtu))
                            Error.DisplayParseError("NetworkInterface InteruptProcessor", parameters[1]);
                        else
                        {
                            // The property is written only when the parsed value differs from the
                            // current MTU.
                            if (ci.Mtu != newMtu)
                            {
                                ci.Mtu = newMtu;
                            }
                        }
                    }
                    catch (Exception xcp) { Error.DisplaySetException("NetworkInterface InteruptProcessor", xcp); }
                }
                InvalidatePage(tp, () => tp?.UpDateMtu());
                e.Command.SetIsRunning(false, e.Parameter);
            }
            public static void  SetNetworkInterfaceMtuCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                if (e.Command.IsRunning() || !Security.CanStackCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                MainWindow w = sender as MainWindow;
                if (w != null)
                    e.CanExecute = true;
            }

            /// <summary>
            /// Follows the same compare, validate and assign steps as the gateway command, using
            /// ValidateNetMask.
            /// </summary>
            public static void  SetNetworkInterfaceNetMaskCmd_Executed(object sender, ExecutedRoutedEventArgs e)
            {
                e.Command.SetIsRunning(true, e.Parameter);
                e.Handled = true;
                var tp = CurrentPage as ManageInterfacesandFilters;
                // get the parameters
                string[] parameters = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (parameters.Length != 2)
                {
                    Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceNetMaskCmd.");
                }
                else
                {
                    string interfaceName = parameters[0];
                    try
                    {
                        var ci = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                        if (ci == null) throw new Exception($"Can not find interface {interfaceName}");
                        var newItem = parameters[1];
                        if (string.Compare(newItem, ci.Netmask, StringComparison.CurrentCultureIgnoreCase) != 0)
                        {
                            Validate.ValidateNetMask(newItem);
                            ci.Netmask = newItem;
                        }
                    }
                    catch (Exception xcp) { Error.DisplaySetException("NetworkInterface Netmask", xcp); }
                }
                // No callback is passed here, so InvalidatePage receives null for this field.
                InvalidatePage(tp, null);
                e.Command.SetIsRunning(false, e.Parameter);
            }
            public static void  SetNetworkInterfaceNetMaskCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                if (e.Command.IsRunning() || !Security.CanStackCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                MainWindow w = sender as MainWindow;
                if (w != null)
                    e.CanExecute = true;
            }

            /// <summary>
            /// Sets the ideal interrupt processor; text that does not parse as unsigned shows a
            /// range message for 0 to 63, while a value that parses is passed to the property with
            /// no range check in this method.
            /// </summary>
            public static void  SetNetworkInterfaceInterruptIdealProcessorCmd_Executed(object sender, ExecutedRoutedEventArgs e)
            {
                e.Command.SetIsRunning(true, e.Parameter);
                e.Handled = true;
                var tp = CurrentPage as ManageInterfacesandFilters;
                // get the parameters
                string[] parameters = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (parameters.Length != 2)
                {
                    Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceInteruptIdealProcessorCmd.");
                }
                else
                {
                    string interfaceName = parameters[0];
                    try
                    {
                        var ci = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                        if (ci == null) throw new Exception($"Can not find interface {interfaceName}");
                        uint newInteruptProcessor;
                        if (!uint.TryParse(parameters[1], out newInteruptProcessor))
                            Error.DisplayRangeError("NetworkInterface InteruptProcessor", 0, 63, "");
                        else
                        {
                            if (ci.InterruptIdealProcessor != newInteruptProcessor)
                            {
                                ci.InterruptIdealProcessor = newInteruptProcessor;
                            }
                        }
                    }
                    catch (Exception xcp) { Error.DisplaySetException("NetworkInterface InteruptProcessor", xcp); }
                }
                InvalidatePage(tp, () => tp?.UpdateInteruptProcessor());
                e.Command.SetIsRunning(false, e.Parameter);
            }
            /// <summary>
            /// Unlike the other interface setters in this class, this one also requires the
            /// subsystem to be configured.
            /// </summary>
            public static void  SetNetworkInterfaceInteruptIdealProcessorCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                if (!Security.IsSubSystemConfigured || e.Command.IsRunning() || !Security.CanStackCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                MainWindow w = sender as MainWindow;
                if (w != null)
                    e.CanExecute = true;
            }
            /// <summary>
            /// Parses the interrupt priority as an unsigned integer and writes it only when it
            /// differs from the current value; a parse failure shows the raw text in the error.
            /// </summary>
            public static void  SetNetworkInterfaceInterruptPriorityCmd_Executed(object sender, ExecutedRoutedEventArgs e)
            {
                e.Command.SetIsRunning(true, e.Parameter);
                e.Handled = true;
                var tp = CurrentPage as ManageInterfacesandFilters;
                // get the parameters
                string[] parameters = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (parameters.Length != 2)
                {
                    Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceInterruptPriorityCmd.");
                }
                else
                {
                    string interfaceName = parameters[0];
                    try
                    {
                        var ci = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                        if (ci == null) throw new Exception($"Can not find interface {interfaceName}");
                        var newIntInterruptPriority = parameters[1];
                        uint newInterruptPriority;
                        if (!uint.TryParse(newIntInterruptPriority, out newInterruptPriority))
                            Error.DisplayParseError("NetworkInterface InterruptPriority", newIntInterruptPriority);
                        else
                        {
                            if (ci.InterruptPriority != newInterruptPriority)
                            {
                                ci.InterruptPriority = newInterruptPriority;
                            }
                        }
                    }
                    catch (Exception xcp) { Error.DisplaySetException("NetworkInterface InterruptPriority", xcp); }
                }
                InvalidatePage(tp, () => tp?.UpDateInterruptPriority());
                e.Command.SetIsRunning(false, e.Parameter);
            }
            /// <summary>
            /// Uses the same gate as the other stack setters: the command must be idle, stack
            /// commands must be allowed, and the sender must be a MainWindow.
            /// </summary>
            public static void  SetNetworkInterfaceInteruptPriorityCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                if (e.Command.IsRunning() || !Security.CanStackCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                MainWindow w = sender as MainWindow;
                if (w != null)
                    e.CanExecute = true;
            }
            /// <summary>
            /// Sets the interrupt type by mapping the text value to an InterruptType enum value,
            /// then writes it only on change.
            /// </summary>
            public static void  SetNetworkInterfaceInterrupTypeCmd_Executed(object sender, ExecutedRoutedEventArgs e)
            {
                e.Command.SetIsRunning(true, e.Parameter);
                e.Handled = true;
                var tp = CurrentPage as ManageInterfacesandFilters;
                // get the parameters
                string[] parameters = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (parameters.Length != 2)
                {
                    Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceInterrupTypeCmd.");
                }
                else
                {
                    string interfaceName = parameters[0];
                    try
                    {
                        var ci = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                        if (ci == null) throw new Exception($"Can not find interface {interfaceName}");
                        string newInteruptType = parameters[1];
                        // The text is looked up in
                        // ManageInterfacesandFilters.InterruptTypeIDictReverse; text with no entry
                        // there shows a parse error and leaves the interface unchanged, and key
                        // matching follows that dictionary's own comparer.
                        if (!ManageInterfacesandFilters.InterruptTypeIDictReverse.TryGetValue(newInteruptType, out NetworkInterface.InterruptType newInterruptType))
                            Error.DisplayParseError("NetworkInterface interrupt Type", newInteruptType);
                        else
                        {
                            if (ci.Interrupt != newInterruptType)
                            {
                                ci.Interrupt = newInterruptType;
                            }
                        }
                    }
                    catch (Exception xcp) { Error.DisplaySetException("NetworkInterface interrupt Type", xcp); }
                }
                InvalidatePage(tp, () => tp?.UpdateInterruptType());
                e.Command.SetIsRunning(false, e.Parameter);
            }
            public static void  SetNetworkInterfaceInterrupTypeCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                if (e.Command.IsRunning() || !Security.CanStackCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                MainWindow w = sender as MainWindow;
                if (w != null)
                    e.CanExecute = true;
            }
            /// <summary>
            /// Sets the IPv4 address with the same compare, validate and assign steps as the
            /// gateway command, using ValidateIpV4Address.
            /// </summary>
            public static void  SetNetworkInterfaceIpV4AddressCmd_Executed(object sender, ExecutedRoutedEventArgs e)
            {
                e.Command.SetIsRunning(true, e.Parameter);
                e.Handled = true;
                var tp = CurrentPage as ManageInterfacesandFilters;
                // get the parameters
                string[] parameters = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (parameters.Length != 2)
                {
                    Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceIpV4AddressCmd.");
                }
                else
                {
                    string interfaceName = parameters[0];
                    try
                    {
                        var ci = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                        if (ci == null) throw new Exception($"Can not find interface {interfaceName}");
                        string newItem = parameters[1];
                        // When the text already matches the stored address, ignoring case,
                        // validation is skipped entirely and nothing is written.
                        if (string.Compare(newItem, ci.Ipv4Address, StringComparison.CurrentCultureIgnoreCase) != 0)
                        {
                            Validate.ValidateIpV4Address(newItem);
                            ci.Ipv4Address = newItem;
                        }
                    }
                    catch (Exception xcp) { Error.DisplaySetException("NetworkInterface IpV4Address", xcp); }
                }
                InvalidatePage(tp, () => tp?.UpDateIpV4Adress());
                e.Command.SetIsRunning(false, e.Parameter);
            }
            public static void  SetNetworkInterfaceIpV4AddressCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                if (e.Command.IsRunning() || !Security.CanStackCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                MainWindow w = sender as MainWindow;
                if (w != null)
                    e.CanExecute = true;
            }
            /// <summary>
            /// Sets the IPv6 address the same way, using ValidateIpV6Address; the case-insensitive
            /// comparison treats hexadecimal digits written in upper or lower case as unchanged.
            /// </summary>
            public static void  SetNetworkInterfaceIpV6AddressCmd_Executed(object sender, ExecutedRoutedEventArgs e)
            {
                e.Command.SetIsRunning(true, e.Parameter);
                e.Handled = true;
                var tp = CurrentPage as ManageInterfacesandFilters;
                // get the parameters
                string[] parameters = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (parameters.Length != 2)
                {
                    Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceIpV6AddressCmd.");
                }
                else
                {
                    string interfaceName = parameters[0];
                    try
                    {
                        var ci = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                        if (ci == null) throw new Exception($"Can not find interface {interfaceName}");
                        string newItem = parameters[1];
                        if (string.Compare(newItem, ci.Ipv6Address, StringComparison.CurrentCultureIgnoreCase) != 0)
                        {
                            Validate.ValidateIpV6Address(newItem);
                            ci.Ipv6Address = newItem;
                        }
                    }
                    catch (Exception xcp) { Error.DisplaySetException("NetworkInterface IpV6Address", xcp); }
                }
                InvalidatePage(tp, () => tp?.UpDateIpV6Addrress());
                e.Command.SetIsRunning(false, e.Parameter);
            }
            public static void  SetNetworkInterfaceIpV6AddressCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                if (e.Command.IsRunning() || !Security.CanStackCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                MainWindow w = sender as MainWindow;
                if (w != null)
                    e.CanExecute = true;
            }
            /// <summary>
            /// Sets the IPv6 prefix from name,value; the value is parsed as an unsigned integer and
            /// stored only when it differs, with no range check in this method.
            /// </summary>
            public static void  SetNetworkInterfaceIpv6PrefixCmd_Executed(object sender, ExecutedRoutedEventArgs e)
            {
                e.Command.SetIsRunning(true, e.Parameter);
                e.Handled = true;
                var tp = CurrentPage as ManageInterfacesandFilters;

                string[] parameters = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (parameters.Length != 2)
                {
                    Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceIpv6PrefixCmd.");
                }
                else
                {
                    string interfaceName = parameters[0];
                    try
                    {
                        var ci = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                        if (ci == null) throw new Exception($"Can not find interface {interfaceName}");
                        var newIpv6Prefix = parameters[1];
                        uint newInterruptPriority;
                        if (!uint.TryParse(newIpv6Prefix, out newInterruptPriority))
                            Error.DisplayParseError("NetworkInterface ipv6Prefix", newIpv6Prefix);
                        else
                        {
                            if (ci.Ipv6Prefix != newInterruptPriority)
                            {
                                ci.Ipv6Prefix = newInterruptPriority;
                            }
                        }
                    }
                    catch (Exception xcp) { Error.DisplaySetException("NetworkInterface ipv6Prefix", xcp); }
                }
                InvalidatePage(tp, () => tp?.UpDateIpV6Prefix());
                e.Command.SetIsRunning(false, e.Parameter);
            }
            public static void  SetNetworkInterfaceIpv6PrefixCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                if (e.Command.IsRunning() || !Security.CanStackCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                MainWindow w = sender as MainWindow;
                if (w != null)
                    e.CanExecute = true;
            }
            /// <summary>
            /// Sets the link status by mapping the text value to a bool through
            /// ManageInterfacesandFilters.EnabledDictReverse; text with no entry there shows a
            /// parse error.
            /// </summary>
            public static void  SetNetworkInterfaceLinkStatusCmd_Executed(object sender, ExecutedRoutedEventArgs e)
            {
                e.Command.SetIsRunning(true, e.Parameter);
                e.Handled = true;
                var tp = CurrentPage as ManageInterfacesandFilters;

                // get the parameters
                string[] parameters = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (parameters.Length != 2)
                {
                    Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceLinkStatusCmd.");
                }
                else
                {
                    string interfaceName = parameters[0];
                    try
                    {
                        var ci = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                        if (ci == null) throw new Exception($"Can not find interface {interfaceName}");
                        string newStatus = parameters[1];
                        if (!ManageInterfacesandFilters.EnabledDictReverse.TryGetValue(newStatus, out bool enabled))
                            Error.DisplayParseError("NetworkInterface link status", newStatus);
                        else
                        {
                            // LinkStatus is written only when the mapped value differs from the
                            // current one.
                            if (ci.LinkStatus != enabled)
                            {
                                ci.LinkStatus = enabled;
                            }
                        }
                    }
                    catch (Exception xcp) { Error.DisplaySetException("NetworkInterface link status", xcp); }
                }
                InvalidatePage(tp, () => tp?.UpDateLinkStatus());
                e.Command.SetIsRunning(false, e.Parameter);
            }
            public static void  SetNetworkInterfaceLinkStatusCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                if (e.Command.IsRunning() || !Security.CanStackCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                MainWindow w = sender as MainWindow;
                if (w != null)
                    e.CanExecute = true;
            }
            /// <summary>
            /// Parses the link-status priority as an unsigned integer and writes it only when it
            /// differs from the current value; the page is refreshed and the running flag cleared
            /// whether or not the value was stored.
            /// </summary>
            public static void  SetNetworkInterfaceLinkStatusPriorityCmd_Executed(object sender, ExecutedRoutedEventArgs e)
            {
                e.Command.SetIsRunning(true, e.Parameter);
                e.Handled = true;
                var tp = CurrentPage as ManageInterfacesandFilters;
                // get the parameters
                string[] parameters = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
                if (parameters.Length != 2)
                {
                    Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceLinkStatusPriorityCmd.");
                }
                else
                {
                    string interfaceName = parameters[0];
                    try
                    {
                        var ci = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
                        if (ci == null) throw new Exception($"Can not find interface {interfaceName}");
                        var newStatusPriority = parameters[1];
                        uint linkStatusPriority;
                        if (!uint.TryParse(newStatusPriority, out linkStatusPriority))
                            Error.DisplayParseError("NetworkInterface link status priority", newStatusPriority);
                        else
                        {
                            if (ci.LinkStatusPriority != linkStatusPriority)
                            {
                                ci.LinkStatusPriority = linkStatusPriority;
                            }
                        }
                    }
                    catch (Exception xcp) { Error.DisplaySetException("NetworkInterface link status priority", xcp); }
                }
                InvalidatePage(tp, () => tp?.UpDateLinkStatusPriority());
                e.Command.SetIsRunning(false, e.Parameter);
            }
            /// <summary>
            /// Uses the same gate as the other stack setters: the command must be idle, stack
            /// commands must be allowed, and the sender must be a MainWindow.
            /// </summary>
            public static void  SetNetworkInterfaceLinkStatusPriorityCmd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
            {
                if (e.Command.IsRunning() || !Security.CanStackCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }
                MainWindow w = sender as MainWindow;
                if (w != null)
                    e.CanExecute = true;
            }
        }
}
