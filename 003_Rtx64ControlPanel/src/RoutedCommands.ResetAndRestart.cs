/*
 * Builds the WPF command bindings for three command-bar actions: resetting the current page's
 * settings to defaults, restarting the RT-TCP/IP stack, and restarting the computer. Each Executed
 * handler marks its command as running, asks for confirmation in a modal dialog, and clears the
 * mark before returning if the user declines or no current page has a name. The reset and
 * restart-computer handlers do their work on the UI thread and end with a page invalidation. The
 * stack restart hands its work to background workers that poll subsystem and stack state,
 * coordinating through the static flags ERRORStartingSubSystem, _errorStoppingStack and
 * _errorStartingStack. All three share the static BoundWindow and CurrentPage.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xaml;
using IntervalZero.RTX64;
using IntervalZero.RTX64.Config;
using IntervalZero.RTX64.Control;
using IntervalZero.RTX64.Monitor;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// This class implements all commands in the commnad bar.
    /// </summary>
    public static partial class RoutedCommands
    {

        /// <summary>
        /// This command implements the Reset settings.
        /// </summary>
        #region ResetStateCmd


        
        static CommandBinding ResetCommandBinding()
        {
            // Binds ResetPageDefaultsCmd; the caller must register the returned binding for the
            // handlers below to run.
            var b = new CommandBinding( ResetPageDefaultsCmd);
            b.CanExecute += ( sender,  e) =>
            {
                // The reset is refused while it is already running, when Security forbids
                // commands, or while the start-stack or restart-stack command is marked as
                // running.
                if (e.Command.IsRunning() || !Security.CanCommandExecute || StartStackCmd.IsRunning() || RestartStackCmd.IsRunning())
                {
                    e.CanExecute = false;
                    return;
                }

                // For any sender other than MainWindow, CanExecute is left at its default of
                // false, so the command is only enabled through the main window.
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            };
            b.Executed += ( sender,  e) =>
            {
                /* Mark command as running */
                e.Command.SetIsRunning( true,  e.Parameter);
                e.Handled = true; // so that it does not bubble up when super page is invalidated

                // ShowDialog returns a nullable bool, and both null and false count as a cancel;
                // every early return clears the running mark set above so the command becomes
                // available again.
                var dlg = new ResetDefaults { Owner = BoundWindow };
                var result = dlg.ShowDialog();

                if (!( result??false) )
                {
                    /* Unmark command */
                    e.Command.SetIsRunning( false,  e.Parameter);
                    return;
                }
                
                // The page's Name, not its type, selects which group of settings is reset; a
                // missing page or an empty name ends the command without touching any setting.
                var name = CurrentPage?.Name;
                if (string.IsNullOrEmpty(name))
                {
                    /* Unmark command */
                    e.Command.SetIsRunning( false,  e.Parameter);
                    return;
                }

                // The wait cursor set here is cleared only by the InvalidatePage callback further
                // down, which runs after every case, including the default.
                BoundWindow.Cursor = Cursors.Wait;
                // Names are compared in lower case, so a page named "SystemBehaviorPage" still
                // matches "systembehaviorpage"; each case resets the stored values first and then
                // copies the new defaults into the page's controls only when CurrentPage has the
                // expected type.
                switch (name.ToLower())
                {
                    case "systembehaviorpage":
                        {
                            try
                            {
                                ConfigSubsystem.ResetHALTimerPeriod();
                                ConfigSubsystem.ResetDefaultTimeQuantum();
                                ConfigSubsystem.ResetFreeStackOnTerminateThread();
                                ConfigSubsystem.ResetPriorityInversionEnabled();
                                ConfigSubsystem.ResetCATPriorityBasedFlag();
                                ConfigSubsystem.ResetRDTDisableFlag();
                                ConfigSubsystem.ResetMBAMode();

                                // The GUI refresh comes after the optional restart so the text
                                // block shows whatever DefaultTimeQuantum holds once the restart
                                // has run.
                                if (CurrentPage is Systembehavior page)
                                {
                                    /* If in auto start, restart to update GUI defaults */
                                    if (ConfigSubsystem.StartMode == SubsystemStartMode.Auto)
                                    {
                                        // The finally puts the running mark back even if the
                                        // startup-type command throws, so the single unmark at the
                                        // end of this handler stays the only place the mark is
                                        // released.
                                        try
                                        {
                                            /* Mark command as not running so it can execute */
                                            e.Command.SetIsRunning( false,  e.Parameter);

                                            /* restart subsystem */
                                            SubsystemStartupTypeCmd.Execute("reset", BoundWindow);
                                        }
                                        finally
                                        {
                                            /* Mark command as running again */
                                            e.Command.SetIsRunning( true,  e.Parameter);
                                        }
                                    }

                                    /* Update GUI */
                                    page.TimequantumTextBlock.Text =
                                        ConfigSubsystem.DefaultTimeQuantum.ToString();
                                    // Any exception from a reset call skips the remaining resets
                                    // in this case and is reported by the catch below; the handler
                                    // still goes on to invalidate the page.
                                    page.RefreshHalTimerGui();
                                }
                            }
                            catch (Exception ex)
                            {
                                Error.DisplayException("Error resetting system behavior!", ex);
                            }
                        }
                        break;

                    case "memorybehaviorpage":
                        {
                            try
                            {
                                ConfigSubsystem.ResetUseLocalMemory();
                                ConfigSubsystem.ResetLocalMemoryPoolInitialSize();
                                ConfigSubsystem.ResetLocalMemoryPoolExpansionSize();
                                ConfigSubsystem.ResetDisableLocalMemoryExpansion();
                                ConfigSubsystem.ResetDisableLocalMemoryShrink();

                                // Unlike the system behavior case, no subsystem restart is
                                // attempted here, whatever the start mode.
                                if (CurrentPage is MemoryBehavior page)
                                {
                                    /* Update GUI */
                                    page.UpDateLocalMemory();
                                    page.UpDateExpandMemory();
                                }
                            }
                            catch (Exception ex)
                            {
                                Error.DisplayException("Error resetting memory behavior!", ex);
                            }
                        }
                        break;

                    case "watchdogpage":
                        {
                            try
                            {
                                ConfigSubsystem.ResetWatchdogTimeout();
                                ConfigSubsystem.ResetWatchdogEnabled();

                                // Only the timeout text box is written back; the enabled flag is
                                // reset without any control being updated here.
                                if (CurrentPage is Watchdog page)
                                {
                                    /* Update GUI */
                                    page.WatchdogTimeoutTextBox.Text =
                                        ConfigSubsystem.WatchdogTimeout.ToString();
                                }
                            }
                            catch (Exception ex)
                            {
                                Error.DisplayException("Error resetting watchdog settings!", ex);
                            }
                        }
                        break;

                    // No page controls are updated in this case; the later InvalidatePage call is
                    // the only refresh.
                    case "configexceptionpage":
                        {
                            try
                            {
                                ConfigSubsystem.ResetUseStructuredExceptionHandling();
                                ConfigSubsystem.ResetFreezeFaultingProcessOnException();
                                ConfigSubsystem.ResetExceptionBehavior();
                            }
                            catch (Exception ex)
                            {
                                Error.DisplayException("Error resetting exception status!", ex);
                            }
                        }
                        break;

                    // Eight network settings are reset in sequence; if one throws, the ones after
                    // it keep their previous values.
                    case "configstackbehaviorpage":
                        {
                            try
                            {
                                ConfigRtxNetwork.ResetAutoStart();
                                ConfigRtxNetwork.ResetMemory();
                                ConfigRtxNetwork.ResetTickInterval();
                                ConfigRtxNetwork.ResetMaxSockets();
                                ConfigRtxNetwork.ResetStackMTU();
                                ConfigRtxNetwork.ResetVerbose();
                                ConfigRtxNetwork.ResetIpFragmentTimeout();
                                ConfigRtxNetwork.ResetMaxArpEntries();
                                // Only four of the eight reset values have text boxes that are
                                // updated directly.
                                if (CurrentPage is ConfigStackBehavior page)
                                {
                                    /* Update GUI */
                                    page.StackAllocationTextBox.Text = ConfigRtxNetwork.Memory.ToString();
                                    page.StackTimerTextBox.Text = ConfigRtxNetwork.TickInterval.ToString();
                                    page.MaxNumberofSocketsTextBox.Text = ConfigRtxNetwork.MaxSockets.ToString();
                                    page.MaxMTUTextBox.Text = ConfigRtxNetwork.StackMTU.ToString();
                                }
                            }
                            catch (Exception ex)
                            {
                                Error.DisplayException("Error resetting stack settings!", ex);
                            }
                        }
                        break;

                    case "configstackperformancepage":
                        {
                            try
                            {
                                ConfigRtxNetwork.ResetIdealProcessor();
                                ConfigRtxNetwork.ResetTimerIdealProcessor();
                                ConfigRtxNetwork.ResetTimerPriority();
                                // Only the timer priority is shown in a text box; the two
                                // ideal-processor resets rely on the page invalidation.
                                if (CurrentPage is ConfigStackPerformance page)
                                {
                                    /* Update GUI */
                                    page.TimerPriorityTextBox.Text =
                                        ConfigRtxNetwork.TimerPriority.ToString();
                                }
                            }
                            catch (Exception ex)
                            {
                                Error.DisplayException("Error resetting stack performance!", ex);
                            }
                        }
                        break;

                    // Both values are reset without any page-specific refresh.
                    case "powermanagementpage":
                        {
                            try
                            {
                                ConfigSubsystem.ResetDisableSpeedStep();
                                ConfigSubsystem.ResetWindowsEnergyPerformanceBias();
                            }
                            catch (Exception ex)
                            {
                                Error.DisplayException("Error resetting power management!", ex);
                            }
                        }
                        break;

                    case "monitorsettingspage":
                        {
                            try
                            {
                                // A single call resets every monitor property instead of one call
                                // per setting.
                                MonitorSubsystem.ResetAllMonitorProperties();

                                if (CurrentPage is MonitorSettings page)
                                {
                                    /* Update GUI */
                                    page.MonitorLogSizeLabel.Text = MonitorSubsystem.LogSizeMax.ToString();
                                    page.MonitorMemorySizeLabel.Text = MonitorSubsystem.MTBSize.ToString();
                                }
                            }
                            catch (Exception ex)
                            {
                                // The cursor lines after this catch run whether or not the reset
                                // succeeded.
                                Error.DisplayException("Error resetting monitor settings!", ex);
                            }

                            /* Clear wait state. In some cases, the cursor is not
                             * cleared when the property resets. */
                            CurrentPage.Cursor = Cursors.Arrow;
                            CurrentPage.ForceCursor = false;
                        }
                        break;

                    case "searchpathpage":
                        {
                            try
                            {
                                ConfigSubsystem.ResetSearchPath();
                                if (CurrentPage is SearchPath page)
                                {
                                    /* Update page directly */
                                    page.UpdateSearchPathGui();
                                }
                            }
                            catch (Exception ex)
                            {
                                Error.DisplayException("Error resetting searchpath settings!", ex);
                            }
                        }
                        // A reset search path is redrawn by the page's own method rather than by
                        // assigning control text here.
                        break;

                    default:
                        // An unrecognized page name only shows an error; execution still falls
                        // through to the invalidation and the unmark below.
                        Error.DisplayError(string.Format("Error resetting {0} page!", name));
                        break;
                }

                /* Refresh the window */
                InvalidatePage(CurrentPage, 
                               () => {
                                    // This callback is handed to InvalidatePage; it refreshes the
                                    // frame and then clears the wait cursor set before the switch.
                                    BoundWindow.PageFrame.Refresh();

                                    /* Clear the wait state otherwise we have to move the mouse pointer before
                                     * it returns to the "arrow" pointer. */
                                    BoundWindow.ForceCursor = false;
                                    BoundWindow.Cursor = Cursors.Arrow;
                                });

                /* Unmark command */
                e.Command.SetIsRunning( false,  e.Parameter);
            };

            // The binding is returned unregistered; the command does nothing until the caller adds
            // it.
            return b;
        }
        #endregion ResetStateCmd


        /// <summary>
        /// Implement the Restart stack command
        /// </summary>
        #region RestartStackCmd
        
        static CommandBinding CreateRestartStackCmdBinding()
        {
            // Binds RestartStackCmd; its handlers use background workers, so the running mark is
            // cleared from worker code as well as from the UI thread.
            var b = new CommandBinding( RestartStackCmd);
            b.CanExecute += (sender,  e) =>
            {
                /* Currently, the stack is controlled when the RtSubsystem is running.
                 * In this case, it is ok to issue a restart Stack command.
                 */
                if (!Security.IsSubSystemConfigured || e.Command.IsRunning() || !Security.CanStackCommandExecute || !Security.IsUserRtx64Administrator || !Security.InRtxBootConfig)
                {
                    // Any one of five conditions disables the restart: the subsystem is not
                    // configured, the command is already running, stack commands are not allowed,
                    // the user is not an RTX64 administrator, or the system is not in the RTX boot
                    // configuration.
                    e.CanExecute = false;
                    return;
                }

                // As with the reset, only MainWindow as sender turns the command on.
                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }
            };
            b.Executed += ( sender,  e) =>
            {
                /* Mark command as running */
                e.Command.SetIsRunning( true,  e.Parameter);
                e.Handled = true; // so that it does not bubble up when super page is invalidated

                // The confirmation is modal, so the rest of the handler runs only after the user
                // closes the dialog.
                var dlg = new RestartStack {Owner = BoundWindow};
                var result = dlg.ShowDialog();
                if (!(result??false))
                {
                    /* Unmark command */
                    e.Command.SetIsRunning( false,  e.Parameter);
                    return;
                }

                // The page name is not used later in this handler, but a missing or empty name
                // still cancels the restart.
                var name = CurrentPage?.Name;
                if (string.IsNullOrEmpty(name))
                {
                    /* Unmark command */
                    e.Command.SetIsRunning( false,  e.Parameter);
                    return;
                }

                /* The control panel must relay back the progress to the GUI. */
                var subsystemProgressWorker =
                    new BackgroundWorker {WorkerReportsProgress = true, WorkerSupportsCancellation = true};
                // Progress reports of 0, and reports arriving after cancellation was requested,
                // are ignored; the first accepted report makes the bar visible and determinate.
                subsystemProgressWorker.ProgressChanged += ((o,  args) =>
                {
                    if (!(o is BackgroundWorker worker) || worker.CancellationPending || args.ProgressPercentage == 0)
                        return;

                    var progbar = BoundWindow.RestartProgressBar;
                    if (progbar.Visibility != Visibility.Visible)
                    {
                        progbar.Visibility = Visibility.Visible;
                        progbar.IsIndeterminent = false;
                    }

                    progbar.PercentDone = args.ProgressPercentage;

                });
                // This worker only measures how far the subsystem start has got; the start itself
                // is requested through StartSubsystemCmd further down.
                subsystemProgressWorker.DoWork += (( o,  args) =>
                {
                    if (!(o is BackgroundWorker worker))
                        return;

                    /* Minimum startup time */
                    int total = 1;
                    // Reporting 1 instead of 0 gets past the zero filter in ProgressChanged, so
                    // the bar appears right away.
                    worker.ReportProgress(total);

                    // The services are awaited in array order, and progress advances only after
                    // each one in turn reports Running.
                    var serviceNames = new string[] {"Rtx_Halext", "Rtx_Rtss", "RtxServer"};
                    var startCount = 0;
                    // Each service is polled every 100 ms with no timeout; the only way out before
                    // it runs is a cancellation request, which the stack worker sends once the
                    // subsystem is up or has failed.
                    foreach (var service in serviceNames.Select(servicename => new ServiceController(servicename)))
                    {
                        startCount++;
                        do
                        {
                            if (worker.CancellationPending)
                                return;
                            Thread.Sleep(100);
                            service.Refresh();
                        } while (service.Status != ServiceControllerStatus.Running);

                        // Integer division gives 100 / 3 = 33, so progress goes 1, 33, 66, 99 and
                        // never reaches 100.
                        total = (100 / serviceNames.Length) * startCount;
                        worker.ReportProgress(total);
                    }
                });
                // The handler is empty, so the progress bar is hidden only by the stack worker's
                // completion handler.
                subsystemProgressWorker.RunWorkerCompleted += ((o,  args) =>
                {
                    /* Nothing needs to be reset when RestartStackCmd completes */
                });

                /* The stack can only be started once the subsystem is up, therefore,
                 * if not running wait until it is.  Note that wait state is set using
                 * RestartStackCmd */
                var waitforsubsystem = false;
                // When the subsystem is not started, this handler starts it and runs the progress
                // worker; the stack worker then waits for the start to finish.
                if (ControlSubsystem.StateEx != SubsystemState.Started)
                {
                    waitforsubsystem = true;
                    // A failure left from an earlier start must not end the wait below.
                    ERRORStartingSubSystem = false;
                    // ERRORStartingSubSystem is cleared before this call so that only a failure
                    // from this start can end the wait loop in the stack worker.
                    StartSubsystemCmd.Execute(e.Parameter, sender as UIElement);

                    /* Launch the progress bar monitor*/
                    subsystemProgressWorker.RunWorkerAsync(e.Parameter);
                }

                /* We can start/stop the RT-TCP/IP stack in a background thread */
                var restartStackWorker = new BackgroundWorker {WorkerSupportsCancellation = true};
                // All stopping, starting and waiting happens on this worker's thread; the actual
                // stop and start calls each run on a further dedicated thread while this one
                // polls.
                restartStackWorker.DoWork += ( o,  args) =>
                {
                    // A failed stop of an earlier restart must not skip this one's start.
                    _errorStoppingStack = false;
                    // The wait has no timeout: it checks every 200 ms and ends only when the
                    // subsystem reports Started or ERRORStartingSubSystem is set.
                    if (waitforsubsystem)
                    {
                        /* Wait for subsystem to be available */
                        do
                        {
                            // Waits with no timeout, checking every 200 ms, until the subsystem
                            // becomes Available or its start fails.
                            Thread.Sleep(200);
                        } while (ControlSubsystem.StateEx != SubsystemState.Started && !ERRORStartingSubSystem);

                        /* No need to monitor progress anymore */
                        if (subsystemProgressWorker.IsBusy)
                            subsystemProgressWorker.CancelAsync();
                        // The failed start has been reported, and the stack cannot start without
                        // the subsystem.
                        if (ERRORStartingSubSystem)
                            return;
                    }

                    // When this restart had to start the subsystem and AutoStart is set, the stack
                    // is neither stopped here nor started explicitly below; the worker only waits
                    // for Started to become true.
                    if (!(waitforsubsystem && ConfigRtxNetwork.AutoStart))
                    {
                        /* The following is done in a background thread to prevent blocking
                         * the main GUI from updating.
                         */
                        if (ConfigRtxNetwork.Started)
                        {
                            // The stop thread first calls the wait for attached processes with
                            // 5000, then stops the stack; any exception is reported and recorded
                            // in _errorStoppingStack, which the polling loop below reads.
                            var stopTcpipThread = new Thread(() =>
                            {
                                try
                                {
                                    WaitforRTTCP_IPAttachedProcessToExit(5000);
                                    ControlSubsystem.StopTcpipStack();
                                }
                                catch (Exception ex)
                                {
                                    Error.DisplayException("Error stopping the RT-TCP/IP stack!", ex);
                                    _errorStoppingStack = true;
                                }
                            });

                            try
                            {
                                // Cleared again just before the thread starts, so only this stop
                                // attempt can set the flag.
                                _errorStoppingStack = false;
                                stopTcpipThread.Start();

                                /* Wait until stopped */
                                bool stopped;
                                // Polls every 100 ms with no timeout; a read of Started that
                                // throws counts as not stopped, and the loop also ends as soon as
                                // either error flag is set.
                                do
                                {
                                    Thread.Sleep(100);
                                    try
                                    {
                                        stopped = !ConfigRtxNetwork.Started;
                                    }
                                    catch (Exception)
                                    {
                                        stopped = false;
                                    }
                                } while (!(stopped || ERRORStartingSubSystem || _errorStoppingStack));
                            }
                            catch (Exception ex)
                            {
                                Error.DisplayException("Error stopping the RT-TCP/IP stack!", ex);
                                e.Command.SetIsRunning( false,  e.Parameter);
                                return;
                            }

                            // Join(-1) waits for the stop thread to finish, so its catch block has
                            // run before the start is attempted; when the stop already failed, the
                            // Join is skipped.
                            if (!_errorStoppingStack && !stopTcpipThread.Join(-1))
                            {
                                /* Thread stole, report the error */
                                Error.DisplayError("Error stopping the RT-TCP/IP stack!");
                                e.Command.SetIsRunning( false,  e.Parameter);
                                return;
                            }
                        }
                    }

                    // The start thread reports its own exception and sets _errorStartingStack; the
                    // polling below uses that flag to stop waiting early.
                    var startTcpipThread = new Thread(() =>
                    {
                        try
                        {
                            ControlSubsystem.StartTcpipStack();
                        }
                        catch (Exception ex)
                        {
                            Error.DisplayException("Error starting the RT-TCP/IP stack!", ex);
                            _errorStartingStack = true;
                        }
                    });

                    try
                    {
                        // The finally still runs after this return, so the running mark is cleared
                        // even when the stop failed.
                        if (_errorStoppingStack)
                            return;

                        /* Start stack thread */
                        _errorStartingStack = false;
                        // The start thread is created in every case but only started outside the
                        // auto-start case described above.
                        if (!(waitforsubsystem && ConfigRtxNetwork.AutoStart))
                        {
                            startTcpipThread.Start();
                        }

                        /* Wait until started */
                        DateTime startStackTimer = DateTime.Now;
                        // The four-argument TimeSpan constructor takes days, hours, minutes and
                        // seconds, so StackTimeout is measured in seconds here.
                        TimeSpan span = new TimeSpan(0, 0, 0, StackTimeout);
                        bool stackStatus;
                        // Spins with Thread.Sleep(0) instead of a fixed delay and ends on the
                        // first of these: the timeout passes, the stack reports started, or any of
                        // the three error flags is set; a throwing read of Started counts as not
                        // started.
                        do
                        {
                            /* Do not remove the following thread affinity line */
                            Thread.Sleep(0);
                            var timerExceeded = (DateTime.Now - startStackTimer) > span;
                            bool started;
                            try
                            {
                                started = ConfigRtxNetwork.Started;
                            }
                            catch (Exception)
                            {
                                started = false;
                            }
                            var tcpip = started;
                            stackStatus = timerExceeded || tcpip || ERRORStartingSubSystem || _errorStoppingStack || _errorStartingStack;
                        } while (!stackStatus);

                        // Only a start failure leaves at this point; a timeout or a subsystem
                        // failure still goes on to the extra wait below.
                        if (_errorStartingStack)
                        {
                            e.Command.SetIsRunning( false,  e.Parameter);
                            return;
                        }

                        /* Sometimes, the interface takes some time to start up on busy
                         * systems, therefore it will cause problem communicating with it
                         * right away.  Give a delay based on number of interfaces.
                         */
                        DateTime startTime = DateTime.Now;
                        // The extra wait is 20 seconds plus 10 per network interface; for example,
                        // 2 interfaces give 20 + 2 × 10 = 40 seconds.
                        TimeSpan extraTime = new TimeSpan(0, 0, 0, 20 + ConfigRtxNetwork.GetAllNetworkInterfaces().Length * 10);
                        bool status;
                        // The loop checks Started after each 200 ms sleep, so when the stack is
                        // already running it exits after one sleep and the full extra time is only
                        // spent while Started stays false.
                        do
                        {
                            status = (DateTime.Now - startTime) > extraTime;
                            Thread.Sleep(200);
                        } while (!ConfigRtxNetwork.Started && !status);

                    }
                    catch (Exception ex)
                    {
                        // This catch covers exceptions from the loops above, including one from
                        // GetAllNetworkInterfaces, which would skip the extra wait.
                        Error.DisplayException("Error starting the RT-TCP/IP stack!", ex);
                    }
                    finally
                    {
                        /* Unmark command */
                        e.Command.SetIsRunning( false,  e.Parameter);
                    }
                };

                /* When a worker thread is complete, it will call
                 * the correct page invalidation routine: A shared method is
                 * used no matter what page the worker thread is launched
                 * from.
                 */
                restartStackWorker.RunWorkerCompleted += ((o,  args) =>
                {
                    /* Restore progress bar to hidden */
                    var progbar = BoundWindow.RestartProgressBar;
                    // RunWorkerCompleted runs on the thread that started the worker, so it can
                    // safely hide the bar and refresh the current page.
                    if (progbar.Visibility == Visibility.Visible)
                    {
                        progbar.Visibility = Visibility.Hidden;
                        progbar.IsIndeterminent = false;
                    }

                    /* Now, refresh enabled states */
                    CurrentPage?.InvalidateVisual();
                    // Only the Home page gets an explicit stack-state update; other pages rely on
                    // InvalidateVisual.
                    if (CurrentPage is Home home)
                    {
                        home.UpDateStackState();
                    }

                    /* Unmark command */
                    e.Command.SetIsRunning( false,  e.Parameter);

                });

                /* Kickoff progress bar. If the subsystem is started the work displaying
                 * the progress is done in a background thread */
                if (ControlSubsystem.StateEx == SubsystemState.Started)
                {
                    // When the subsystem is already running, no progress worker runs, so the bar
                    // is shown directly at 50%.
                    var progbar = BoundWindow.RestartProgressBar;
                    if (progbar.Visibility != Visibility.Visible)
                    {
                        progbar.Visibility = Visibility.Visible;
                        progbar.IsIndeterminent = false;
                        progbar.PercentDone = 50.0;
                    }
                }

                /* Kick off the worker */
                restartStackWorker.RunWorkerAsync(e);
            };

            // As with the other bindings, the caller must register the returned binding.
            return b;
        }
        #endregion RestartStackCmd


        /// <summary>
        /// Implement the Restart computer command
        /// </summary>
        #region RestartComputerCmd

        

        static CommandBinding CreateRestartComputerCmdBinding()
        {
            // Binds RestartComputerCmd; unlike the stack restart, it does not check the
            // administrator or boot-configuration flags.
            var b = new CommandBinding( RestartComputerCmd);
            b.CanExecute += ( sender,  e) =>
            {
                // Only the command's own running mark and Security.CanCommandExecute are checked
                // before MainWindow enables it.
                if (e.Command.IsRunning() || !Security.CanCommandExecute)
                {
                    e.CanExecute = false;
                    return;
                }

                if (sender is MainWindow)
                {
                    e.CanExecute = true;
                }

            };
            b.Executed += ( sender,  e) =>
            {
                /* Mark command as running */
                e.Command.SetIsRunning( true,  e.Parameter);
                e.Handled = true; // so that it does not bubble up when super page is invalidated

                // Declining the modal dialog clears the running mark and leaves without
                // restarting.
                var dlg = new RestartComputer { Owner = BoundWindow};
                var result = dlg.ShowDialog();

                if (!(result??false))
                {
                    /* Unmark command */
                    e.Command.SetIsRunning( false,  e.Parameter);
                    return;
                }

                // The restart does not use the page, but a missing or empty page name still
                // cancels it.
                var name = CurrentPage?.Name;
                if (string.IsNullOrEmpty(name))
                {
                    /* Unmark command */
                    e.Command.SetIsRunning( false,  e.Parameter);
                    return;
                }

                // Runs on the UI thread; if DoExitWin returns or throws, the handler continues to
                // the page invalidation and the unmark below.
                try
                {
                    /* Since this is a modal dialog, the currently bound window should already
                     * display the hourglass icon.
                     */
                    Restart.DoExitWin();
                }
                catch (Exception ex)
                {
                    // A failure is shown to the user and the command is then released normally.
                    Error.DisplayException("Error Restarting Computer!", ex);
                }
                
                /* Refresh the window with new settings. No function to handle
                 * the refresh at completion. */
                InvalidatePage(CurrentPage, null);

                /* Unmark command */
                e.Command.SetIsRunning( false,  e.Parameter);
            };

            // The caller must register the returned binding along with the other two.
            return b;
        }
        #endregion RestartComputerCmd


    }
}
