/*
 * Handles the routed commands for the real-time TCP/IP stack: start and stop, settings for its
 * behaviour and performance, and the driver, buffer counts and PCI location of each interface.
 * Each Set handler follows the same order. It marks its command running, parses e.Parameter,
 * writes the value to ConfigRtxNetwork or to an interface, reports bad input or a failed write
 * through Error, refreshes the current page with InvalidatePage, and then clears the running mark.
 * The CanExecute handlers refuse while e.Command.IsRunning(), so a command cannot start again
 * while it runs. Start and stop run asynchronously on the shared Stackworker, with the static
 * flags error and ERRORStartingSubSystem shared with the subsystem start code.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.ComponentModel;


using IntervalZero.RTX64.Control;
using IntervalZero.RTX64.Config;
using IntervalZero.RTX64.Utility;


namespace Rtx64ControlPanel
{
    public static partial class RoutedCommands
    {
        #region StackCommands
        /// <summary>
        /// This is: Execution handler for StackCmd
        ///          Start or stop the real-time TCP/IP stack, starting the RTX subsystem first if needed
        /// Paramater:  "" to start stack, any other value to stop stack
        /// </summary>
        private static void StartStopStackExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The running mark is cleared in the RunWorkerCompleted handler, not when this method
            // returns, so the command stays disabled until the worker finishes.
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            bool stackstart;
            bool startsubsystem;
            bool stackstartingflagnotset = false;
            MainWindow win = sender as MainWindow; 

            e.Handled = true;
            // A null or empty parameter means start, and any other value means stop: "" starts the
            // stack and "stop" stops it.
            startsubsystem = string.IsNullOrEmpty(e.Parameter?.ToString());
            stackstart = false;
            // Cleared for this run; the worker thread sets it on failure, and the polling loop
            // ends when it is set.
            error = false;

            if (startsubsystem)
            {
                // Only a start request with the subsystem not yet started starts the subsystem
                // first and tells the worker to wait for it.
                if (ControlSubsystem.StateEx != SubsystemState.Started)
                {
                    stackstartingflagnotset = true;
                    // Set before the subsystem command runs, so the subsystem start knows that the
                    // stack requested it.
                    _startingFromStack = true;
                    // Ask to start subsystem first
                    StartSubsystemCmd.Execute("", sender as UIElement);

                    // See if Stack will start with subsystem; if not then stack will be started immediately
                    if (ConfigRtxNetwork.AutoStart)
                    {
                        // Passed to the worker, which then relies on the subsystem start to bring
                        // the stack up instead of starting it itself.
                        stackstart = true;
                    }
                }
            }

            // Any exception while reading Started counts as not started; this is used by the
            // polling loop and for the final label.
            bool StackStarted()
            {
                try
                {
                    return ConfigRtxNetwork.Started;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            // The handlers are attached only once to the shared Stackworker; attaching them on
            // each call would make every event run once for each earlier call.
            if (_initialized == false)
            {
                Stackworker.ProgressChanged += (object o, ProgressChangedEventArgs args) =>
                { 
                    StackWorkerData progress_data = args.UserState as StackWorkerData;
                    // Reports with percentage 0 are dropped here, so the bar first appears at the
                    // 1 % report from the worker thread.
                    if (o is BackgroundWorker worker &&
                        worker.CancellationPending == false &&
                        args.ProgressPercentage != 0)
                    {
                        // Progress is shown only while the Home page is current; on other pages
                        // the reports are ignored.
                        if (CurrentPage is Home homegui)
                        {
                            if (homegui.StartStackProgressBar.Visibility != Visibility.Visible)
                            {
                                homegui.StartStackProgressBar.Visibility = Visibility.Visible;
                            }
                            homegui.StartStackProgressBar.PercentDone = args.ProgressPercentage;
                            // Without worker data the label shows "starting.".
                            if (progress_data == null)
                            {
                                homegui.StackState = "starting.";
                            }
                            else
                            {
                                homegui.StackState = progress_data.Starting ? "starting." : "stopping.";
                            }
                        }
                    }
                };
                Stackworker.DoWork += (object o, DoWorkEventArgs args) =>
                { 
                    // The argument is the StackWorkerData passed to RunWorkerAsync. The exception
                    // thrown when it is missing reaches RunWorkerCompleted as args.Error.
                    StackWorkerData workerData = args.Argument as StackWorkerData;

                    if (workerData == null)
                    {
                        throw new Exception("Internal error");
                    }

                    // Notify we are waiting for C-GUI
                    Stackworker.ReportProgress(0, workerData);

                    // Now perform update in seperate thread to wait for 
                    // starting subsystem if needed and show busy indicator
                    // "thread" finish with AutoResetEvent wait
                    AutoResetEvent wait = new AutoResetEvent(false);
                    // The blocking subsystem and stack calls run on a separate thread. DoWork
                    // waits for the event that this thread sets in its finally block, so the wait
                    // ends whether the thread returns early, succeeds or throws.
                    Thread start_mb = new Thread(() =>
                    {
                        Stackworker.ReportProgress(1, workerData);
                        try
                        {
                            // Wait until subsystem started
                            if (workerData.Waitforsubsystem == true)
                            {
                                // Polls every 200 ms until the subsystem reports Started or the
                                // subsystem start sets ERRORStartingSubSystem; this loop has no
                                // timeout of its own.
                                while (ERRORStartingSubSystem == false)
                                {
                                    Thread.Sleep(200);
                                    if (ControlSubsystem.StateEx == SubsystemState.Started)
                                    {
                                        break;
                                    }
                                }
                                // If thread had error or GUI did error
                                if (error == true || ERRORStartingSubSystem == true)
                                {
                                    // Returning here still runs the finally block, so DoWork is
                                    // released and the polling loop below ends on the error flags.
                                    return;
                                }
                            }

                            // Start or stop stack if needed - block until finished
                            if (workerData.Starting == true)
                            {
                                // When the stack comes up with the subsystem, no explicit start
                                // call is made; the polling loop only watches for it.
                                if (workerData.StartingFromSubsystem == false)
                                {
                                    ControlSubsystem.StartTcpipStack();
                                }
                            }
                            else
                            {
                                // Before stopping, waits with a limit of 5000 for the processes
                                // attached to the stack to exit.
                                WaitforRTTCP_IPAttachedProcessToExit(5000);

                                // A false result is turned into an exception, so the catch below
                                // shows it and sets error.
                                if (ControlSubsystem.StopTcpipStack() == false)
                                {
                                    throw new Exception("The real-time TCP/IP stack is not running or has not completed initializing!");
                                }
                            }
                        }
                        catch (Exception exception)
                        {
                            // Setting the shared flag ends the polling loop and suppresses the
                            // second "Failed to" message.
                            error = true;
                            Error.DisplayException($"Error {(workerData.Starting ? "starting" : "stopping")} the real-time TCP/IP stack!", exception);
                            Thread.Sleep(0);
                        }
                        finally
                        {
                            wait.Set();
                        }
                    });
                    start_mb.Start();

                    // Wait on thread - Note: WaitAny() will Wait for thread creation to finish first
                    WaitHandle.WaitAny(new WaitHandle[] { wait });  // blocks until thread set

                    // Wait up to StackTimeout seconds to start or stop stack
                    TimeSpan thestacktimeout = new TimeSpan(0, 0, 0, StackTimeout);
                    // StackTimeout is a number of seconds; a value of 30, for example, becomes a
                    // 30-second limit for the loop below.
                    DateTime start = DateTime.Now;
                    try
                    {
                        // The bar stays at 50 % for the whole wait; no further reports are made
                        // before completion.
                        Stackworker.ReportProgress(50, workerData);

                        bool ready;
                        do
                        {
                            Thread.Sleep(100);
                            bool TimeOut = (DateTime.Now - start > thestacktimeout);
                            bool stackstarted = StackStarted();
                            // True when the stack has reached the requested state: when stopping
                            // (Starting false), this holds as soon as Started reads false.
                            bool stacknotready = (stackstarted == workerData.Starting);
                            // The loop ends on a timeout, on reaching the requested state, or when
                            // either error flag is set.
                            ready = TimeOut || stacknotready || error || ERRORStartingSubSystem;
                            if (ready == true)
                            {
                                Thread.Sleep(0);                            // New state is here and additional time for done
                            }
                        } while (ready == false);

                        // Check if stack is in new state
                        if (ConfigRtxNetwork.Started != workerData.Starting && error == false && ERRORStartingSubSystem == false)
                        {
                            // This is reached only when the state was not reached and no error was
                            // shown before, so each failure is reported once.
                            Error.DisplayError($"Failed to {(workerData.Starting ? "start" : "stop")} the real-time TCP/IP stack!");
                        }
                    }
                    catch (Exception exception)
                    {
                        // Catches failures while polling or while reading ConfigRtxNetwork.Started
                        // after the loop.
                        Error.DisplayException($"Error {(workerData.Starting ? "starting" : "stoping")}", exception);
                    }
                };
                Stackworker.RunWorkerCompleted += (object o, RunWorkerCompletedEventArgs args) =>
                {
                    if (CurrentPage is Home homegui)
                    {
                        // The bar is hidden and the label reads the actual stack state, whatever
                        // the outcome.
                        homegui.StartStackProgressBar.Visibility = Visibility.Hidden;
                        homegui.StackState = StackStarted() ? "started." : "stopped.";
                    }
                    CurrentPage?.InvalidateVisual();
                    win?.PageFrame.Refresh();
                    // Clears the mark set at the start, which enables the start and stop commands
                    // again.
                    e.Command.SetIsRunning(false, e.Parameter);     // Let CGUI know this command has finished
                };
                _initialized = true;
            }

            // Start a busy progress bar and state label
            if (CurrentPage is Home homegui2)
            {
                // The first time it is shown, the bar is switched to determinate mode.
                if (homegui2.StartStackProgressBar.Visibility != Visibility.Visible)
                {
                    homegui2.StartStackProgressBar.Visibility = Visibility.Visible;
                    homegui2.StartStackProgressBar.IsIndeterminent = false;
                }
                homegui2.StartStackProgressBar.PercentDone = 0.0;
                // The label changes at once, before the worker's first progress report arrives.
                homegui2.StackState = startsubsystem ? "starting." : "stopping.";
            }

            // RunWorkerAsync throws if the worker is still busy; the running mark prevents this by
            // disabling the command until completion.
            Stackworker.RunWorkerAsync(new StackWorkerData(startsubsystem, stackstart, stackstartingflagnotset));
        }
        /// <summary>
        /// This is: Execution validation handler for StackCmd
        ///          Return true if can use call Start or Stop stack
        ///          This is Context Menu version - Context Menu while in see in MainWindow AND NETWORK TCP/IP pages!
        ///                                          
        /// </summary>
        private static void CanStartStopStackMenuExecute(object sender, CanExecuteRoutedEventArgs e)
        { 
            // Only Can Execute if Rtx installed and configured
            if (!(sender is MainWindow) ||
                !Security.IsSubSystemConfigured ||
                !Security.IsRttcpIpInstalled ||
                !Security.InRtxBootConfig)  
            {
                // The menu command needs a MainWindow sender, a configured subsystem, an installed
                // stack and the subsystem in the boot configuration.
                e.CanExecute = false;
                return;
            }

            // Make sure command isn't running and we can run some command for stack
            if (e.Command.IsRunning() || Security.CanStackCommandExecute == false || Security.IsUserRtx64Administrator == false)
            {
                e.CanExecute = false;
                return;
            }

            bool startsubsystem = string.IsNullOrEmpty(e.Parameter?.ToString());
            // Start (empty parameter) is allowed only while the stack is not running. Stop is
            // allowed only while the stack is running and the subsystem is started. Both also need
            // IsStackInstalledAndConfigured.
            bool subsysisrunning = (ControlSubsystem.StateEx == SubsystemState.Started);

            // Can execute on Start if subsystem is not running
            // Can execute on Stop if subsystem is running
            e.CanExecute = IsStackInstalledAndConfigured  && (IsStackRunning != startsubsystem) && (startsubsystem ? true : subsysisrunning);
        }
        /// <summary>
        /// This is: Execution validation handler for StackCmd
        ///          Return true if CGUI can use some command with stack
        /// </summary>
        private static void CanStackCmdExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Make sure command isn't running and we can run some command for stack
            if (e.Command.IsRunning() || Security.CanStackCommandExecute == false)
            {
                e.CanExecute = false;
                return;
            }
            // For a sender other than MainWindow, CanExecute is left at its default of false.
            if (sender is MainWindow)
            {
                e.CanExecute = true;                
            }
        }
        /// <summary>
        /// This is: Execution validation handler for the stack ideal processor commands
        ///          Return true if the subsystem is configured and CGUI can use some command with stack
        /// </summary>
        private static void CanStackProcessorCmdExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Make sure subsystem is configured, command isn't running and we can run some command for stack
            if (!Security.IsSubSystemConfigured || e.Command.IsRunning() || Security.CanStackCommandExecute == false)
            {
                e.CanExecute = false;
                return;
            }
            // Differs from CanStackCmdExecute only in also requiring a configured subsystem.
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }
        #endregion
        #region Stack Command Handling
        internal static void SetStackAutoStart(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            e.Handled = true;
            ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;

            // bool.TryParse accepts "true" or "false" in any letter case, with surrounding spaces
            // allowed.
            if (bool.TryParse(e.Parameter.ToString(), out bool paramvalue) == false)
            {
                Error.DisplayParseError("start the RT-TCP/IP stack with the subsystem", e.Parameter);
            }
            else
            {
                try
                {
                    ConfigRtxNetwork.AutoStart = paramvalue;
                }
                catch (Exception exception)
                {
                    Error.DisplaySetException("start the RT-TCP/IP stack with the subsystem", exception);
                }
            }

            // The page is refreshed whether the value was saved, rejected or failed to write.
            InvalidatePage(page, null);
            e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
        }
        internal static void SetStackMTU(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            e.Handled = true;
            ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;

            // The range 1500 to 9000 is only shown when parsing fails. Any number that parses is
            // passed to the StackMTU setter, and a rejection from the setter is reported by the
            // catch below.
            if (UInt32.TryParse(e.Parameter.ToString(), out uint paramvalue) == false)
            {
                Error.DisplayRangeError("maximum transmission unit (MTU)", 1500u, 9000u, "");
            }
            else
            {
                try
                {
                    ConfigRtxNetwork.StackMTU = paramvalue;
                }
                catch (Exception exception)
                {
                    Error.DisplaySetException("maximum transmission unit (MTU)", exception);
                }
            }

            // Rewrites the text box with the stored MTU, which replaces rejected input.
            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.MaxMTUTextBox.Text = ConfigRtxNetwork.StackMTU.ToString();
                }
            });
            e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
        }
        internal static void SetStackMemory(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            e.Handled = true;
            ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;

            // On a parse failure the handler clears its running mark, resets the text box to the
            // stored size, and returns early.
            if (UInt32.TryParse(e.Parameter.ToString(), out uint paramvalue) == false)
            {
                Error.DisplayRangeError($"stack allocation size", 1024u, 4194303u, " kilobytes");
                e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
                InvalidatePage(page, () =>
                {
                    if (page != null)
                    {
                        page.StackAllocationTextBox.Text = ConfigRtxNetwork.Memory.ToString();
                    }
                });
                return;
            }
            try
            {
                ConfigRtxNetwork.Memory = paramvalue;
            }
            catch (Exception exception)
            {
                Error.DisplaySetException("stack allocation size", exception);
            }

            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.StackAllocationTextBox.Text = ConfigRtxNetwork.Memory.ToString();
                }
            });
            e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
        }
        internal static void SetStackMaxSockets(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            e.Handled = true;
            ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;

            if (UInt32.TryParse(e.Parameter.ToString(), out uint paramvalue) == false)
            {
                Error.DisplayRangeError($"maximum number of sockets", 1u, 255u, "");
                e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
                // On a parse failure the text box is reset directly, not through InvalidatePage,
                // before the early return.
                if (page != null)
                {
                    page.MaxNumberofSocketsTextBox.Text = ConfigRtxNetwork.MaxSockets.ToString();
                };
                return;
            }
            try
            {
                ConfigRtxNetwork.MaxSockets = paramvalue;
            }
            catch (Exception exception)
            {
                Error.DisplaySetException("maximum number of sockets", exception);
            }

            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.MaxNumberofSocketsTextBox.Text = ConfigRtxNetwork.MaxSockets.ToString();
                }
            });
            e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
        }
        internal static void SetStackMaxArpEntries(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            e.Handled = true;
            ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;

            if (UInt32.TryParse(e.Parameter.ToString(), out uint paramvalue) == false)
            {
                Error.DisplayRangeError($"Max Arp Entries", 1u, uint.MaxValue, "");
            }
            else if (ConfigRtxNetwork.MaxArpEntries != paramvalue)
            {
                try
                {
                    ConfigRtxNetwork.MaxArpEntries = paramvalue;
                }
                catch (Exception exception)
                {
                    Error.DisplaySetException("Max Arp Entries", exception);
                }
            }

            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    // The page redraws its own entry for this value.
                    page.RefreshMaxArpGui();
                }
            });
            e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
        }
        internal static void SetStackIpFragmentTimeout(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            e.Handled = true;
            ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;

            if (UInt32.TryParse(e.Parameter.ToString(), out uint paramvalue) == false)
            {
                Error.DisplayRangeError($"IP Fragment Timeout", 1u, uint.MaxValue, "");
            }
            else if (ConfigRtxNetwork.IpFragmentTimeout != paramvalue)
            {
                try
                {
                    ConfigRtxNetwork.IpFragmentTimeout = paramvalue;
                }
                catch (Exception exception)
                {
                    Error.DisplaySetException("IP Fragment Timeout", exception);
                }
            }

            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.RefreshIpFragmentTimeoutGui();
                }
            });
            e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
        }
        internal static void SetStackTickInterval(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            e.Handled = true;
            ConfigStackBehavior page = CurrentPage as ConfigStackBehavior;

            if (UInt32.TryParse(e.Parameter.ToString(), out uint paramvalue) == false)
            {
                Error.DisplayRangeError($"stack interval time", 1u, 1000u, " milliseconds");
            }
            else
            {
                try
                {
                    ConfigRtxNetwork.TickInterval = paramvalue;
                }
                catch (Exception e2)
                {
                    Error.DisplaySetException("stack interval time", e2);
                    // On a failed write the box is reset here and again by InvalidatePage below.
                    if (page != null)
                    { 
                        page.StackTimerTextBox.Text = ConfigRtxNetwork.TickInterval.ToString();
                    }
                }
            }

            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.StackTimerTextBox.Text = ConfigRtxNetwork.TickInterval.ToString();
                }
            });
            e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
        }
        internal static void SetStackIdealProcessor(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            e.Handled = true;
            ConfigStackPerformance page = CurrentPage as ConfigStackPerformance;

            if (UInt32.TryParse(e.Parameter.ToString(), out uint paramvalue) == false)
            { 
                // On a parse failure the running mark is cleared before the error is shown and the
                // page refreshed.
                e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
                Error.DisplayParseError("stack ideal processor", e.Parameter);
                InvalidatePage(page, null);
                return;
            }

            try
            {
                ConfigRtxNetwork.IdealProcessor = paramvalue;
            }
            catch (Exception exception)
            {
                Error.DisplaySetException("stack ideal processor", exception);
            }
            e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
            InvalidatePage(page, null);
        }
        internal static void SetStackTimerPriority(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            e.Handled = true;
            ConfigStackPerformance page = CurrentPage as ConfigStackPerformance;

            if (UInt32.TryParse(e.Parameter.ToString(), out uint paramvalue) == false)
            {
                // The range 1 to 127 is only shown when parsing fails; numbers outside it are left
                // to the TimerPriority setter.
                Error.DisplayRangeError($"stack priority", 1u, 127u, "");
            }
            else
            {
                try
                {
                    ConfigRtxNetwork.TimerPriority = paramvalue;
                }
                catch (Exception exception)
                {
                    Error.DisplaySetException("stack priority", exception);
                }
            }
            InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    page.TimerPriorityTextBox.Text = ConfigRtxNetwork.TimerPriority.ToString();
                }
            });
            e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
        }
        internal static void SetStackTimerIdealProcessor(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            e.Handled = true;
            ConfigStackPerformance page = CurrentPage as ConfigStackPerformance;
            if (UInt32.TryParse(e.Parameter.ToString(), out uint paramvalue) == false)
            {
                Error.DisplayParseError("stack timer ideal processor", e.Parameter);
            }
            else
            {
                try
                {
                    ConfigRtxNetwork.TimerIdealProcessor = paramvalue;
                }
                catch (Exception exception)
                {
                    Error.DisplaySetException("stack timer ideal processor", exception);
                }
            }
            InvalidatePage(page, null);
            e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
        }
        internal static void SetStackVerbosemode(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            e.Handled = true;
            ConfigStackPerformance page = CurrentPage as ConfigStackPerformance;

            // Accepts "true" or "false" in any letter case, as SetStackAutoStart does.
            if (bool.TryParse(e.Parameter.ToString(), out bool paramvalue) == false)
            {
                Error.DisplayParseError("stack verbose mode", e.Parameter);
            }
            else
            {
                try
                {
                    ConfigRtxNetwork.Verbose = paramvalue;
                }
                catch (Exception exception)
                {
                    Error.DisplaySetException("stack verbose mode", exception);
                }
            }
            InvalidatePage(page, null);
            e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
        }
        #endregion
        #region Network Interface Section
        internal static void CanSetNetworkInterfaceDriverExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Make sure command isn't running and we can run some command for stack
            if (e.Command.IsRunning() || Security.CanStackCommandExecute == false)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                // Allowed only for a MainWindow sender that is not running this command and when
                // stack commands may execute, as in CanStackCmdExecute.
                e.CanExecute = true;
            }
        }
        internal static void SetNetworkInterfaceDriver(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            e.Handled = true;
            ManageInterfacesandFilters page = CurrentPage as ManageInterfacesandFilters;

            // The parameter is "interface,driver", split on commas only, with empty parts dropped.
            // "NIC1,drv" gives the name NIC1 and the driver drv, while "NIC1," leaves one part and
            // is rejected. An interface name may contain spaces.
            string[] splitstring = e.Parameter.ToString().Split(new string[] { "," },StringSplitOptions.RemoveEmptyEntries);
            if (splitstring.Length != 2)
            {
                Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceDriverCmd.");
            }
            else
            {
                string nicname = splitstring[0];
                try
                {
                    IConfigNetworkInterface theNIC = ConfigRtxNetwork.GetNetworkInterfaceByName(nicname);
                    if (theNIC == null)
                    {
                        // Thrown so that the catch reports a missing interface the same way as a
                        // failed write.
                        throw new Exception($"Can not find interface {nicname}");
                    }
                    string fname = splitstring[1];
                    if (string.IsNullOrEmpty(fname))
                    {
                        Error.DisplayError("Invalid driver name for interface.");
                    }
                    else if (string.Compare(theNIC.Driver, fname, StringComparison.CurrentCultureIgnoreCase) != 0)
                    {
                        // The driver is written only when it differs from the stored one, ignoring
                        // letter case.
                        theNIC.Driver = fname;
                    }
                }
                catch (Exception exception)
                {
                    Error.DisplaySetException("NetworkInterface driver", exception);
                }
            }
            InvalidatePage(page, () =>
            {
                if (page != null)
                { 
                    page.UpDateDriverName(); 
                }
            });
            e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
        }
        internal static void CanSetNetworkInterfaceNumReceiveBufferExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Make sure command isn't running and we can run some command for stack
            if (e.Command.IsRunning() || Security.CanStackCommandExecute == false)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }
        internal static void SetNetworkInterfaceNumReceiveBuffers(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            e.Handled = true;
            ManageInterfacesandFilters page = CurrentPage as ManageInterfacesandFilters;

            // Splits on commas, spaces and tabs, so "NIC1,256" and "NIC1 256" are both accepted.
            // An interface name that contains a space gives more than two parts and is rejected.
            string[] splitstring = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
            if (splitstring.Length != 2)
            {
                Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceNumReceiveBuffersCmd.");
            }
            else
            {
                string nicname = splitstring[0];
                try
                {
                    IConfigNetworkInterface theNIC = ConfigRtxNetwork.GetNetworkInterfaceByName(nicname);
                    if (theNIC == null)
                    {
                        throw new Exception($"Can not find interface {nicname}");
                    }
                    if (UInt32.TryParse(splitstring[1], out uint value) == false)
                    {
                        Error.DisplayParseError("NetworkInterface NumReceiveBuffers", splitstring[1]);
                    }
                    else if (theNIC.NumReceiveBuffers != value)
                    {
                        // Written only when the count changes.
                        theNIC.NumReceiveBuffers = value;
                    }
                }
                catch (Exception exception)
                {
                    Error.DisplaySetException("NetworkInterface NumReceiveBuffers", exception);
                }
            }
            InvalidatePage(page, () =>
            {
                page?.UpdateNumReceiveBuffers();
            });
            e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
        }
        internal static void CanSetNetworkInterfaceNumTransmitBuffersExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Make sure command isn't running and we can run some command for stack
            if (e.Command.IsRunning() || Security.CanStackCommandExecute == false)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }
        internal static void SetNetworkInterfaceNumTransmitBuffers(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            e.Handled = true;
            ManageInterfacesandFilters page = CurrentPage as ManageInterfacesandFilters;

            // Split the same way as the receive-buffer parameter, so an interface name cannot
            // contain a space or a tab.
            string[] splitstring = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
            if (splitstring.Length != 2)
            {
                Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceNumTransmitBuffersCmd.");
            }
            else
            {
                string nicname = splitstring[0];
                try
                {
                    IConfigNetworkInterface theNIC = ConfigRtxNetwork.GetNetworkInterfaceByName(nicname);
                    if (theNIC == null)
                    {
                        throw new Exception($"Can not find interface {nicname}");
                    }
                    if (UInt32.TryParse(splitstring[1], out uint value) == false)
                    {
                        Error.DisplayParseError("NetworkInterface NumTransmitBuffers", splitstring[1]);
                    }
                    else if (theNIC.NumTransmitBuffers != value)
                    {
                        // Written only when the count changes.
                        theNIC.NumTransmitBuffers = value;
                    }
                }
                catch (Exception exception)
                {
                    Error.DisplaySetException("NetworkInterface NumTransmitBuffers", exception);
                }
            }
            InvalidatePage(page, () =>
            {
                page?.UpdateNumTransmitBuffers();
            });
            e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
        }
        internal static void CanSetNetworkInterfacePciBusLocationExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Make sure command isn't running and we can run some command for stack
            if (e.Command.IsRunning() || Security.CanStackCommandExecute == false)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }
        internal static void SetNetworkInterfacePciBusLocation(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true, e.Parameter);   // Lets CGUI know this command is running
            e.Handled = true;
            ManageInterfacesandFilters page = CurrentPage as ManageInterfacesandFilters;

            string[] splitstring = e.Parameter.ToString().Split(new string[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
            if (splitstring.Length != 2)
            {
                Error.DisplayError("Invalid parameter passed to SetNetworkInterfacePciBusLocationCmd.");
            }
            else
            {
                string nicname = splitstring[0];
                try
                {
                    IConfigNetworkInterface theNIC = ConfigRtxNetwork.GetNetworkInterfaceByName(nicname);
                    if (theNIC == null)
                    {
                        throw new Exception($"Can not find interface {nicname}");
                    }
                    string pcilocation = splitstring[1];
                    // A location that equals the stored one, ignoring letter case, is neither
                    // validated nor written.
                    if (string.Compare(pcilocation, theNIC.PciBusLocation, StringComparison.CurrentCultureIgnoreCase) != 0)
                    {
                        // Validation throws on a malformed location, so the assignment is skipped
                        // and the catch reports it.
                        Validate.ValidatePciLocation(pcilocation);
                        theNIC.PciBusLocation = pcilocation;
                    }
                }
                catch (Exception exception)
                {
                    Error.DisplaySetException("NetworkInterface PciBusLocation", exception);
                }
            }
            InvalidatePage(page, () =>
            {
                // Shows the stored PCI location again, which replaces rejected input.
                page?.UpDatePCIBusLocation();
            });
            e.Command.SetIsRunning(false, e.Parameter);   // Lets CGUI know this command has finished
        }
        #endregion
    }
}
