/*
 * Handles the routed commands for the RTX64 subsystem settings: starting and stopping the
 * subsystem, exception behaviour, watchdog timeout, energy bias, startup type and monitor
 * components. Each command has a CanExecute/Executed pair that shares a per-command running flag
 * through Extensions.IsRunning and SetIsRunning, so a command stays disabled while it runs. Most
 * Executed handlers parse e.Parameter and write the value to ConfigSubsystem, then refresh the
 * current page from the stored value. Starting or stopping runs the real call on its own thread
 * inside one BackgroundWorker, while a second worker polls three Windows services to drive the
 * Home page progress bar.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.ServiceProcess;
using System.Threading;
using System.Runtime.InteropServices;
using IntervalZero.RTX64.Config;
using IntervalZero.RTX64.Control;
using static IntervalZero.RTX64.Monitor.Subsystem;
using IntervalZero.RTX64.Monitor;

namespace Rtx64ControlPanel
{
    public static partial class RoutedCommands
    {

        #region Sub-system Commands

        /// <summary>
        /// Disabled while this command or the restart command is marked running, and when the
        /// subsystem is unconfigured, in transition, not in the boot configuration, or the user is
        /// not an RTX64 administrator. Otherwise it is enabled only when the sender is MainWindow.
        /// For any other sender CanExecute keeps its default of false.
        /// </summary>
        private static void StartStopSubsystemCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || Extensions.IsRunning(RestartStartSubsystemCmd) || !Security.IsSubSystemConfigured || Security.IsSubSytemInTransition || !Security.IsUserRtx64Administrator || !Security.InRtxBootConfig)
            {
                e.CanExecute = false;
                return;
            }
            var window = sender as MainWindow;
            if (window != null)
            {
                e.CanExecute = true;
            }
        }


        /// <summary>
        /// Stops and/or starts the RTX64 SubSystem.
        /// </summary>
        private static void StartStopSubsystemCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Marking the command running here makes the CanExecute handler above disable it until
            // one of the later SetIsRunning(false) calls clears the flag.
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            // A null or empty parameter means start, and any non-empty parameter means stop. For
            // example, a parameter of "stop" gives starting = false.
            bool starting = e.Parameter == null || string.IsNullOrEmpty(e.Parameter.ToString());
            // This worker only reports progress by watching service states. It is cancelled when
            // the real start/stop call finishes, whether that call succeeds or fails.
            var subsystemProgressWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            subsystemProgressWorker.ProgressChanged += delegate (object o, ProgressChangedEventArgs args)
            {
                if (!(o is BackgroundWorker worker))
                    return;
                if (worker.CancellationPending)
                    return;
                // The first report of 0 percent is ignored, so the bar is not updated until the
                // first service reaches its target state.
                if ((double)args.ProgressPercentage == 0)
                    return;
                if (!(CurrentPage is Home home))
                    return;
                if (home.StartSubsystemProgressBar.Visibility != Visibility.Visible)
                {
                    home.StartSubsystemProgressBar.Visibility = Visibility.Visible;
                }
                home.StartSubsystemProgressBar.PercentDone = args.ProgressPercentage;
            };
            subsystemProgressWorker.DoWork += delegate (object o, DoWorkEventArgs args)
            {
                var worker = o as BackgroundWorker;
                if (worker == null)
                {
                    return;
                }
                double percentComplete = 0;
                worker.ReportProgress((int)Convert.ToInt32(percentComplete));
                // Stopping walks the same three services in the reverse of the starting order.
                string[] startingServiceNames = { "Rtx_Halext", "Rtx_Rtss", "RtxServer" };
                string[] endingServiceNames = { "RtxServer", "Rtx_Rtss", "Rtx_Halext" };
                string[] serviceNames = starting ? startingServiceNames : endingServiceNames;
                // Select is lazy, so each ServiceController is created only when the foreach loop
                // reaches it.
                var services = serviceNames.Select(servicename => new ServiceController(servicename));
                foreach (ServiceController myCounter in services)
                {
                    // Busy-polls until this service reaches Running (when starting) or Stopped
                    // (when stopping). The only other way out is cancellation, which the subsystem
                    // thread's finally block requests. Thread.Sleep(0) only gives up the rest of
                    // the time slice.
                    while (true)
                    {
                        if (worker.CancellationPending)
                            return;
                        Thread.Sleep(0);
                        myCounter.Refresh();
                        var starting1 = myCounter.Status == ServiceControllerStatus.Running;
                        var endedState = myCounter.Status == ServiceControllerStatus.Stopped;
                        var operationDone = starting ? starting1 : endedState;
                        if (operationDone)
                        {
                            break;
                        }
                    }
                    // Each service adds an equal share. With three services the reported values
                    // are 33, 67 and 100, because Convert.ToInt32 rounds 33.33 and 66.67 to the
                    // nearest whole number.
                    percentComplete += (100.0 / serviceNames.Length);
                    worker.ReportProgress((int)Convert.ToInt32(percentComplete));
                }
            };
            subsystemProgressWorker.RunWorkerCompleted += (o, args) => { };
            // This worker performs the actual subsystem start or stop. The worker above only shows
            // its progress.
            var worker1 = new BackgroundWorker();
            worker1.DoWork += delegate (object o, DoWorkEventArgs args)
            {
                // The error flag is cleared before each attempt, so a failure from an earlier run
                // does not carry over.
                ERRORStartingSubSystem = false;
                try
                {
                    // The subsystem call runs on a separate thread. This worker blocks on the
                    // event until the thread's finally block signals it.
                    var wait = new AutoResetEvent(false);
                    var subsystemThread = new Thread(delegate ()
                    {
                        try
                        {
                            // AllowClose stays reset while the call is in progress. The finally
                            // block below sets it again whatever the outcome.
                            AllowClose.Reset();
                            if (starting)
                            {
                                // No call is made if the subsystem is already in the requested
                                // state.
                                if (ControlSubsystem.StateEx != SubsystemState.Started)
                                {
                                    ControlSubsystem.Start();
                                }
                            }
                            else
                            {
                                if (ControlSubsystem.StateEx != SubsystemState.Stopped)
                                {
                                    ControlSubsystem.Stop();
                                }
                            }
                        }
                        catch (Exception ex2)
                        {
                            // The error text depends on _rtNalIsRunning. When that flag is set,
                            // the message tells the user to stop the NAL first.
                            if (!_rtNalIsRunning)
                            {
                                ERRORStartingSubSystem = true;
                                Error.DisplayException(string.Format("The Subsystem cannot be {0}.", starting ? "started" : "stopped"), ex2);
                            }
                            else
                            {
                                ERRORStartingSubSystem = true;
                                Error.DisplayException(
                                    string.Format("The Subsystem cannot be {0} because the\n", starting ? "started" : "stopped") +
                                    "RTX64 Network Abstraction Layer(NAL) is currently running.\n" +
                                    "Please stop the NAL with Real-time process RtNalStop and try again.", ex2);
                            }
                        }
                        finally
                        {
                            // These steps run on success and on failure: stop the progress
                            // polling, release the waiting worker, then set AllowClose again.
                            subsystemProgressWorker.CancelAsync();
                            wait.Set();
                            // ReSharper disable once AccessToDisposedClosure
                            AllowClose.Set();
                        }
                    });
                    subsystemThread.Start();
                    // Waiting on this single handle blocks the background worker thread, not the
                    // UI thread.
                    WaitHandle.WaitAny(new WaitHandle[] { wait });
                }
                catch (Exception ex)
                {
                    // Catches failures in creating or starting the subsystem thread itself.
                    // Failures inside the thread are handled by its own catch block.
                    Error.DisplayException(string.Format("The Subsystem cannot be {0}.", starting ? "started" : "stopped"), ex);
                    ERRORStartingSubSystem = true;
                }
            };
            // Runs once the subsystem thread has signalled. It cancels polling again, refreshes
            // the frame and page, clears the stack hand-off flag, updates the start GUI and
            // releases the running flag.
            worker1.RunWorkerCompleted += delegate
            {
                subsystemProgressWorker.CancelAsync();
                (sender as MainWindow)?.PageFrame.Refresh();
                CurrentPage?.InvalidateVisual();
                if (_startingFromStack)
                {
                    _startingFromStack = false;
                }
                UpdateStartSubSystemGUI();
                Extensions.SetIsRunning(e.Command, false, e.Parameter);
            };
            // When stopping, AllowSubSystemToStop can refuse. In that case the running flag is
            // cleared and no worker is started.
            if (!starting)
            {
                if (!AllowSubSystemToStop())
                {
                    Extensions.SetIsRunning(e.Command, false, e.Parameter);
                    return;
                }
            }
            if (starting || AllowSubSystemToStop())
            {
                // On the Home page the bar switches to determinate mode, so the percentages
                // reported by the polling worker show on it.
                if (CurrentPage is Home home)
                {
                    home.StartSubsystemProgressBar.Visibility = Visibility.Visible;
                    home.StartSubsystemProgressBar.IsIndeterminent = false;
                }
                if (CurrentPage.FindName("SubsystemCurrentStateLabel") is Label sslabel)
                {
                    sslabel.Content = starting ? "starting." : "stopping.";
                }
                //If we're starting and RT-TCP/IP is installed, start as appropriate
                // ReSharper disable once InconsistentNaming
                if (Security.IsRttcpIpInstalled & starting && ConfigRtxNetwork.AutoStart && !_startingFromStack)
                {
                    // If the stack is unlicensed, answering No restores the GUI and aborts.
                    // Answering Yes turns off stack AutoStart and continues with a plain subsystem
                    // start.
                    if (!Product.IsTcpStackLicensed(0))
                    {
                        if (Error.DisplayDialog("The RT-TCP/IP Stack is configured to be started as part of the Subsystem, however the Stack is not licensed and cannot be started. If you continue the stack will be reconfigured so it is not started as part of the subsystem. Do you wish to continue?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                        {
                            subsystemProgressWorker.CancelAsync();
                            (sender as MainWindow)?.PageFrame.Refresh();
                            CurrentPage?.InvalidateVisual();
                            UpdateStartSubSystemGUI();
                            Extensions.SetIsRunning(e.Command, false, e.Parameter);
                            return;
                        }

                        ConfigRtxNetwork.AutoStart = false;
                        subsystemProgressWorker.RunWorkerAsync(e);
                        worker1.RunWorkerAsync(e);
                        return;
                    }

                    // The flag is set and the running flag cleared before StartStackCmd runs, so
                    // this command is enabled again if the stack command routes back through it.
                    // The completion handler resets _startingFromStack.
                    _startingFromStack = true;
                    Extensions.SetIsRunning(e.Command, false, e.Parameter);
                    StartStackCmd.Execute(e.Parameter, sender as UIElement);

                    return;
                }
                // Both workers start together. The polling worker fills the bar while worker1
                // performs the call.
                subsystemProgressWorker.RunWorkerAsync(e);
                worker1.RunWorkerAsync(e);
            }
        }
        #endregion

        #region Exception Behavior

        /// <summary>
        /// Same gating as the other configuration commands: disabled while running or when
        /// Security.CanCommandExecute is false, and enabled only for a MainWindow sender.
        /// </summary>
        private static void SetStopOn1stExceptionCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            var window = sender as MainWindow;
            if (window != null)
            {
                e.CanExecute = true;
            }
        }

        private static void SetStopOn1stExceptionCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            bool selection;
            var page = CurrentPage as ConfigException;
            // The parameter must be non-null because ToString is called on it directly.
            // bool.TryParse accepts "True" or "False" in any letter case. Any other text leads to
            // a parse error, and nothing is written.
            if (bool.TryParse(e.Parameter.ToString(), out selection))
            {
                try
                {
                    ConfigSubsystem.ExceptionBehavior = selection;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("stop an first exception behavior", ex);
                }
            }
            else
            {
                Error.DisplayParseError("stop an first exception behavior", e.Parameter);
            }

            // The callback reads ExceptionBehavior back, so the checkbox matches the stored value
            // even when the write failed.
            InvalidatePage(page, () =>
            {
                if (page == null)
                    return;

                var rbValue = ConfigSubsystem.ExceptionBehavior;
                page.HaltSystemandDumpMemory.IsChecked = rbValue;
            });

            Extensions.SetIsRunning(e.Command, false, e.Parameter);
        }

        #endregion

        #region Freeze Faulting Process


        private static void SetFreezeFaultingProcessCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            var window = sender as MainWindow;
            if (window != null)
            {
                e.CanExecute = true;
            }
        }

        private static void SetFreezeFaultingProcessCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            bool selection;
            var page = CurrentPage as ConfigException;
            if (bool.TryParse(e.Parameter.ToString(), out selection))
            {
                try
                {
                    // The stored value is the inverse of the parameter. "True" corresponds to the
                    // terminate option, so it stores FreezeFaultingProcessOnException = false.
                    ConfigSubsystem.FreezeFaultingProcessOnException = !selection;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("freeze process", ex);
                }
            }
            else
            {
                Error.DisplayParseError("freeze process", e.Parameter);
            }

            InvalidatePage(page, () =>
            {
                if (page == null)
                    return;

                // The two radio buttons are set as complements from the single stored flag.
                var t = ConfigSubsystem.FreezeFaultingProcessOnException;
                page.TerminiateFaultingProcess.IsChecked = !t;
                page.FreezeFaultingProcess.IsChecked = t;
            });

            Extensions.SetIsRunning(e.Command, false, e.Parameter);
        }

        #endregion

        #region Use Structured Exception Handling


        private static void SetUseStructuredExceptionHandlingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            var window = sender as MainWindow;
            if (window != null)
            {
                e.CanExecute = true;
            }
        }

        private static void SetUseStructuredExceptionHandlingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            bool selection;
            var page = CurrentPage as ConfigException;
            if (bool.TryParse(e.Parameter.ToString(), out selection))
            {
                try
                {
                    ConfigSubsystem.UseStructuredExceptionHandling = selection;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("use structured exception handling", ex);
                }
            }
            else
            {
                Error.DisplayParseError("use structured exception handling", e.Parameter);
            }

            // No callback is passed here, so this page is not re-read control by control.
            InvalidatePage(page);
            Extensions.SetIsRunning(e.Command, false, e.Parameter);
        }

        #endregion

        #region Watchdog Timeout


        private static void SetWatchdogTimeoutCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            var window = sender as MainWindow;
            if (window != null)
            {
                e.CanExecute = true;
            }
        }

        private static void SetWatchdogTimeoutExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            uint value;
            var page = CurrentPage as Watchdog;
            // The value must parse as a uint and be at least 1. Input such as "0", "-5" or "abc"
            // falls to the range error for 1 to uint.MaxValue.
            if (uint.TryParse(e.Parameter.ToString(), out value) && value >= 1)
            {
                try
                {
                    ConfigSubsystem.WatchdogTimeout = value;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("watchdog timeout", ex);
                }
            }
            else
            {
                Error.DisplayRangeError("watchdog timeout", 1, uint.MaxValue, "");
            }
            InvalidatePage(page, () =>
            {
                if (page == null)
                    return;

                // The text box is rewritten from the stored timeout, so rejected input is replaced
                // by the value actually in effect.
                page.WatchdogTimeoutTextBox.Text = ConfigSubsystem.WatchdogTimeout.ToString();
            });

            Extensions.SetIsRunning(e.Command, false, e.Parameter);
        }

        #endregion

        #region Windows Energy Performance Bias


        private static void SetWindowsEnergyPerformanceBiasCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            var window = sender as MainWindow;
            if (window != null)
            {
                e.CanExecute = true;
            }
        }

        private static void SetWindowsEnergyPerformanceBiasExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            uint value;
            var page = CurrentPage as Systembehavior;
            if (uint.TryParse(e.Parameter.ToString(), out value))
            {
                // The setting is written only when the value differs, so an unchanged value causes
                // no set call and no error dialog.
                if (ConfigSubsystem.WindowsEnergyPerformanceBias != value)
                {
                    try
                    {
                        ConfigSubsystem.WindowsEnergyPerformanceBias = value;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("Windows energy performance bias", ex);
                    }
                }
            }
            else
            {
                Error.DisplayParseError("Windows energy performance bias", e.Parameter);
            }

            InvalidatePage(page);
            Extensions.SetIsRunning(e.Command, false, e.Parameter);
        }

        #endregion

        /// <summary>
        /// Controls the status the subsystem startup type.
        /// 0 = automatic
        /// 1 = manual
        /// Allows for changing the startup state of the subsystem.
        /// </summary>
        #region SubsystemStartupType


        private static void SetSubsystemStartupTypeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            var window = sender as MainWindow;
            if (window != null)
            {
                e.CanExecute = true;
            }        
        }
        private static void SetSubsystemStartupTypeCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            var page = CurrentPage as Systembehavior;
            if (!string.IsNullOrEmpty(e.Parameter.ToString()))
            {
                // The helper executable is expected next to the application, in BasePath.
                var fileName = string.Format(@"{0}{1}RTX64ControlPanelHelper.exe", BasePath, Path.DirectorySeparatorChar);
                // The runAs verb asks Windows to start the helper elevated, which can show a UAC
                // prompt.
                var process = new Process
                {
                    EnableRaisingEvents = true,
                    StartInfo = 
                    {
                        FileName = fileName,
                        Arguments = string.Format("subsystemstartuptype {0}", e.Parameter.ToString()),
                        Verb = "runAs", 
                        CreateNoWindow = true
                    }
                };
                try
                {
                    process.Start();
                    // Blocks the calling thread for up to 60000 ms. If the helper has not exited
                    // by then, execution continues anyway.
                    process.WaitForExit(60000);
                }
                catch (Exception ex)
                {
                    Error.DisplayException("Error changing the subsystem startup type!", ex);
                }
                // Close releases the Process object's resources. It does not end the helper.
                process.Close();
            }
            InvalidatePage(page, () =>
            {
                if (page == null)
                    return;

                // Any mode other than Manual is shown as index 0 (automatic), and Manual as index
                // 1, matching the mapping in the summary above.
                var st = ConfigSubsystem.StartMode;
                if (st != SubsystemStartMode.Manual)
                {
                    page.StartupTypeComboBox.SelectedIndex = 0;
                }
                else
                {
                    page.StartupTypeComboBox.SelectedIndex = 1;
                }
            });
            Extensions.SetIsRunning(e.Command, false, e.Parameter);
        }
        #endregion

        #region Monitor Component commands

        private static void CanExecuteMonitorComponentCmd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            var window = sender as MainWindow;
            if (window != null)
            {
                e.CanExecute = true;
            }
        }

        private static void MonitorComponentCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            _ = CurrentPage;
            int setcomponent;
            // The parameter is read as an int bitmask of MonitorComponent flags.
            if (!int.TryParse(e.Parameter.ToString(), out setcomponent))
            {
                Error.DisplayParseError("toggle monitoring component", e.Parameter);
                return;
            }
            var worker = new BackgroundWorker();
            // The monitor calls run on a worker, so the UI thread is not blocked while components
            // are enabled or disabled.
            worker.DoWork += delegate (object o, DoWorkEventArgs args)
            {
                try
                {
                    MonitorComponent components = MonitorSubsystem.GetEnabledComponents(true);
                    // Changes are made only when the requested set differs from the enabled set.
                    // The requested bits are enabled, then every other bit is disabled. For
                    // example, 5 (binary 101) enables bits 0 and 2 and disables ~5, so exactly
                    // those two components remain enabled.
                    if ((MonitorComponent)setcomponent != components)
                    {
                        MonitorSubsystem.EnableComponents((MonitorComponent)setcomponent, true, true);
                        MonitorSubsystem.EnableComponents((MonitorComponent)~setcomponent, false, true);
                    }
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("toggle monitoring component", ex);
                }
            };
            worker.RunWorkerCompleted += delegate
            {
                // The running flag is cleared with a null parameter once the worker finishes,
                // including after a failed set.
                Extensions.SetIsRunning(e.Command, false, null);
            };
            worker.RunWorkerAsync();
        }
        #endregion
    }
}
