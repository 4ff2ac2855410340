using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using IntervalZero.RTX64;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using IntervalZero.RTX64.Monitor;
using IntervalZero.RTX64.Config;

namespace Rtx64ControlPanel
{
    public static partial class RoutedCommands
    {
        #region Event Handlers

        /// <summary>
        /// Event handler to handle the starting of Control Panels.
        /// </summary>
        /// <param name="sender">The Window sender object.</param>
        /// <param name="e">The evet arguements.</param>
        private static void ControlPanelCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;
  
            // The work runs on a BackgroundWorker so the UI thread is free while the process
            // starts. The busy flag set above is cleared only in RunWorkerCompleted, so CanExecute
            // keeps the command disabled until then.
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, args) =>
            {
                // With UseShellExecute false, "Control" is found by the normal executable search,
                // not through a shell association. The command parameter is passed as its
                // command-line argument, and CreateNoWindow hides any console window.
                Process proc = new Process { EnableRaisingEvents = true, StartInfo = { FileName = "Control", Arguments = e.Parameter.ToString(), UseShellExecute = false, CreateNoWindow = true } };
                try
                {
                        proc.Start();
                }
                catch (Exception ex)
                {
                    // A start failure is caught inside DoWork, so it is reported here and
                    // RunWorkerCompleted still runs to clear the busy state.
                    Error.DisplayException($"Error opening Control Panel {e.Parameter.ToString()}!", ex);
                }
            };

            // RunWorkerCompleted runs on the thread that called RunWorkerAsync when that thread
            // has a synchronization context, so the page refresh and busy reset happen on the UI
            // thread.
            worker.RunWorkerCompleted += (o, args) =>
            {
                RoutedCommands.InvalidatePage(RoutedCommands.CurrentPage);
                // Finalize the busy state
                e.Command.SetIsRunning(false, e.Parameter);
            };

            worker.RunWorkerAsync(e);
        }


        /// <summary>
        /// Determines if the Control Panels can execute.
        /// </summary>
        /// <param name="sender">The sernder object.</param>
        /// <param name="e">The event arguments.</param>
        private static void ControlPanelCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            // The command is blocked while it is already running and while either subsystem start
            // command is in progress.
            if (e.Command.IsRunning() || StartSubsystemCmd.IsRunning() || RestartStartSubsystemCmd.IsRunning())
            {
                e.CanExecute = false;
                return;
            }
                
            MainWindow mainWin = sender as MainWindow;
            // When the sender is not the MainWindow, this leaves the command disabled.
            e.CanExecute = (mainWin != null) && !e.Command.IsRunning();
        }

        /// <summary>
        /// Event handler to handle the starting of Documentation.
        /// </summary>
        /// <param name="sender">The Window sender object.</param>
        /// <param name="e">The event arguements.</param>
        private static void LaunchDocumentationCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;

           
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, args) =>
            {
                // The parameter is a path relative to BasePath. Path.Combine returns the parameter
                // unchanged if it is already rooted.
                var path = Path.Combine(BasePath, e.Parameter.ToString());
                // UseShellExecute keeps its .NET Framework default of true, so the file opens with
                // its associated application, not only as an executable.
                Process proc = new Process { EnableRaisingEvents = true, StartInfo = { FileName = path } };
                try
                {

                    proc.Start();
                }
                catch (Exception ex)
                {
                    Error.DisplayException($"Error Launching {e.Parameter}", ex);
                }
            };

            worker.RunWorkerCompleted += (o, args) =>
            {
                RoutedCommands.InvalidatePage(RoutedCommands.CurrentPage);
                // Finalize the busy state
                e.Command.SetIsRunning(false, e.Parameter);
            };

            worker.RunWorkerAsync(e);
        }

        /// <summary>
        /// Determines if the Control Documentation can execute.
        /// </summary>
        /// <param name="sender">The sernder object.</param>
        /// <param name="e">The event arguments.</param>
        private static void LaunchDocumentationCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            if (e.Command.IsRunning() || StartSubsystemCmd.IsRunning() || RestartStartSubsystemCmd.IsRunning())
            {
                e.CanExecute = false;
                return;
            }

            MainWindow mainWin = sender as MainWindow;
            e.CanExecute = (mainWin != null) && !e.Command.IsRunning();
        }

        /// <summary>
        /// Event handler to handle the creating of an analyzer report.
        /// /// </summary>
        /// <param name="sender">The Window sender object.</param>
        /// <param name="e">The event arguements.</param>
        private static void CaptureSubsystemLogCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            e.Handled = true;

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, args) =>
            {
                // The argument string comes from RunWorkerAsync through args.Argument, so the
                // caller below picks the analyzer mode.
                Process proc = new Process
                {
                    EnableRaisingEvents = true,
                    StartInfo =
                    {
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        FileName = AnalyzerUtilityPath,
                        Arguments = (String) args.Argument
                    }
                };
                try
                {
                    proc.Start();
                    // This blocks only the worker thread. The busy state, and with it the disabled
                    // command, lasts for the whole capture.
                    proc.WaitForExit();
                    // A nonzero exit code counts as failure and is reported with the code. Zero is
                    // treated as success.
                    if (proc.ExitCode != 0)
                    {
                        Error.DisplayError($"Error executing RTX64 Analyzer\n\nError code:{proc.ExitCode}");
                    }
                }
                catch (Exception ex)
                {
                    Error.DisplayException("Error launching RTX64 Analyzer", ex);
                }
            };

            worker.RunWorkerCompleted += (o, args) =>
            {
                // Beyond the usual invalidation, this also refreshes the page frame so the page
                // shows the output of the capture.
                RoutedCommands.InvalidatePage(RoutedCommands.CurrentPage, () => 
                {
                    RoutedCommands.BoundWindow.PageFrame.Refresh();
                });
                // Finalize the busy state
                e.Command.SetIsRunning(false, e.Parameter);
            };

            // The check runs before RunWorkerAsync, so a missing analyzer is reported without
            // starting a worker.
            FileInfo fileInfo = new FileInfo(RoutedCommands.AnalyzerUtilityPath);
            if (!fileInfo.Exists)
            {
                Error.DisplayError($"Unable find to find {RoutedCommands.AnalyzerUtilityPath}");
                e.Command.SetIsRunning(false, e.Parameter);
                return;
            }
            // "/log" selects the log capture mode of the analyzer. It arrives in DoWork as
            // args.Argument.
            worker.RunWorkerAsync("/log");
        }

        /// <summary>
        /// Determines if the Create Analyzer Report menu option can execute.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void CaptureSubsystemLogCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            // Unlike the launch commands, a log capture stays allowed while the subsystem is
            // starting or restarting.
            if (e.Command.IsRunning())
            {
                e.CanExecute = false;
                return;
            }

            MainWindow mainWin = sender as MainWindow;
            e.CanExecute = (mainWin != null) && !e.Command.IsRunning();
        }

        /// <summary>
        /// Event handler to handle the launching of an RTX64 application.
        /// </summary>
        /// <param name="sender">The Window sender object.</param>
        /// <param name="e">The event arguements.</param>
        private static void LaunchRTX64ApplicationCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;
    
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (o, args) =>
            {
                // The parameter is used as-is for the file name. With shell execution it may be an
                // executable, a document or a URL.
                var app = e.Parameter.ToString();
                Process proc = new Process { EnableRaisingEvents = true, StartInfo = { FileName = app} };
                try
                {

                    proc.Start();
                }
                catch (Exception ex)
                {
                    Error.DisplayException($"Error launching {e.Parameter.ToString()}!", ex);
                }
            };

            worker.RunWorkerCompleted += (o, args) =>
            {
                RoutedCommands.InvalidatePage(RoutedCommands.CurrentPage);
                // Finalize the busy state
                e.Command.SetIsRunning(false, e.Parameter);
            };

            worker.RunWorkerAsync(e);
        }

        /// <summary>
        /// Determines if the LaunchRTX64ApplicationCmd menu option can execute.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void LaunchRTX64ApplicationCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            if (e.Command.IsRunning())
            {
                e.CanExecute = false;
                return;
            }

            // Lowercasing makes the scheme test case-insensitive, so "HTTPS:" is treated like
            // "https:".
            var app = e.Parameter.ToString().ToLower();
            if (app.StartsWith("http:") || app.StartsWith("https:"))
            {
                // Web links are disabled when the default browser resolves to the help viewer, so
                // a URL is never handed to it.
                if(RoutedCommands.GetStandardBrowserPath().EndsWith(Rtx64HelpViewer))
                {
                    e.CanExecute = false;
                    return;
                }
            }

            MainWindow mainWin = sender as MainWindow;
            e.CanExecute = (mainWin != null) && !e.Command.IsRunning();
        }

        /// <summary>
        /// Event handler to handle Setting NetworkInterface link IdealProcessor
        /// </summary>
        /// <param name="sender">The Window sender object.</param>
        /// <param name="e">The execution context.</param>
        private static void SetNetworkInterfaceLinkStatusIdealProcessorCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;
            // The parameter is "interface,processor". Commas, spaces and tabs all separate, and
            // empty entries are dropped. For example "eth0, 3" gives ["eth0","3"], so an interface
            // name cannot contain any of these characters.
            var args = e.Parameter.ToString().Split(new[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
            if(args.Length != 2)
            {
                Error.DisplayError($"Invalid parameter passed to SetNetworkInterfaceLinkStatusIdealProcessorCmd.");
                
            }
            else
            {   
                var iface = args[0];
                try
                {
                    
                    var item = RoutedCommands.ConfigRtxNetwork.GetNetworkInterfaceByName(iface);
                    if (item == null)
                    {
                        // A missing interface is raised as an exception so it is reported through
                        // the same set-error path as a failed assignment.
                        throw new Exception($"Can not find interface {iface}");
                    }
                    uint value;
                    // A negative or non-numeric processor value fails to parse and is reported
                    // without touching the interface.
                    if (!uint.TryParse(args[1], out value))
                    {
                        Error.DisplayParseError("NetworkInterface link ideal processor", args[1]);
                    }
                    else
                    {
                        // The property is written only when the value changes, so an unchanged
                        // value does not trigger a configuration write.
                        if (item.LinkStatusIdealProcessor != value)
                        {
                            item.LinkStatusIdealProcessor = value;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("NetworkInterface link ideal processor", ex);

                }

            }
            var page = RoutedCommands.CurrentPage as ManageInterfacesandFilters;
            // The page refresh runs on every path, valid or not, so the displayed processor is
            // reloaded from the configuration.
            RoutedCommands.InvalidatePage(page, () => page?.UpdateLinkProcessor());
            // Finalize the busy state
            e.Command.SetIsRunning(false, e.Parameter);
        }

        /// <summary>
        /// Determines if the menu option can execute.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void SetNetworkInterfaceLinkStatusIdealProcessorCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            // Network settings also require the stack command permission and a configured
            // subsystem.
            if (e.Command.IsRunning() || !Security.CanStackCommandExecute || !Security.IsSubSystemConfigured)
            {
                e.CanExecute = false;
                return;
            }

            MainWindow mainWin = sender as MainWindow;
            e.CanExecute = (mainWin != null) && !e.Command.IsRunning(); 
        }

        /// <summary>
        /// Changes the configuration memory initial size.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event parameter.</param>
        private static void SetConfigurationLocalMemoryInitialSizeCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // The page is captured before any work so the same instance is refreshed at the end,
            // even if navigation occurs.
            var page = RoutedCommands.CurrentPage as MemoryBehavior;
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;
            uint localMemoryValue;
            // The parameter is in kilobytes. Any value that does not parse as a uint is reported
            // as a range error from 64 KB up to usable RAM.
            if(!uint.TryParse(e.Parameter.ToString(), out localMemoryValue))
            {
                uint memRam = (uint)MemoryBehavior.UsableRam;
                Error.DisplayRangeError("local memory initial size", 64, memRam," kilobytes");
            }
            else
            {
                // The configuration stores bytes, so the kilobyte input is scaled by 1024 for the
                // comparison.
                if (RoutedCommands.ConfigSubsystem.LocalMemoryPoolInitialSize != localMemoryValue * 1024)
                {
                    uint memoryValue;
                    try
                    {
                       // The value is converted through double so that a product above
                       // uint.MaxValue throws instead of wrapping. For example, 64 KB becomes
                       // 65536 bytes, while 4194304 KB (4294967296 bytes) overflows and is caught
                       // below.
                       memoryValue = Convert.ToUInt32(Convert.ToDouble(localMemoryValue) * 1024); //bytes per kb
                    }
                    catch(Exception)
                    {
                        uint memRam = (uint)MemoryBehavior.UsableRam;
                        Error.DisplayRangeError("local memory initial size", 64, memRam, " kilobytes");
                        // This early-return path must repeat the page refresh and busy reset that
                        // the normal path does at the end.
                        RoutedCommands.InvalidatePage(page, () => page?.UpDateLocalMemory());

                        e.Command.SetIsRunning(false, e.Parameter);
                        return;

                    }
                    try
                    {
                        // Range rules are enforced by the setter. A rejected size shows up as an
                        // exception here, not as a range check in this method.
                        RoutedCommands.ConfigSubsystem.LocalMemoryPoolInitialSize = Convert.ToUInt32(memoryValue);
                     }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("local memory initial size", ex);
                    }
                }
            }
            // The refresh reloads the size from the configuration, so a rejected value reverts on
            // screen.
            RoutedCommands.InvalidatePage(page, () => page?.UpDateLocalMemory());
            // Finalize the busy state
            e.Command.SetIsRunning(false, e.Parameter);

        }

        /// <summary>
        /// Determins if the menu option can execute.
        /// </summary>
        /// <param name="sender">The sernder object.</param>
        /// <param name="e">The event arguments.</param>
        private static void SetConfigurationLocalMemoryInitialSizeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            // When the sender is not the MainWindow, CanExecute keeps its default false.
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Changes the configuration memory expand size.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event parameter.</param>
        private static void SetConfigurationLocalMemoryExpandSizeCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            var page = RoutedCommands.CurrentPage as MemoryBehavior;
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;
            uint localMemoryValue;
            if (!uint.TryParse(e.Parameter.ToString(), out localMemoryValue))
            {
                uint memRam = (uint)MemoryBehavior.UsableRam;
                Error.DisplayRangeError("local memory expand size",
                                        64, 
                                        memRam,
                        " kilobytes");
            }
            else
            {
                // The expand size follows the same kilobyte-to-byte rule as the initial size. For
                // example, 128 KB is stored as 131072 bytes.
                if (RoutedCommands.ConfigSubsystem.LocalMemoryPoolExpansionSize != localMemoryValue * 1024)
                {
                    uint memoryValue;
                    try
                    {
                        // A product above uint.MaxValue throws here and is reported as a range
                        // error, not stored wrapped.
                        memoryValue = Convert.ToUInt32(Convert.ToDouble(localMemoryValue) * 1024); //bytes per kb
                    }
                    catch (Exception)
                    {
                        uint memRam = (uint)MemoryBehavior.UsableRam;
                        Error.DisplayRangeError("local memory expand size",
                                                64,
                                                memRam,
                                                     " kilobytes");
                        // Before returning early, this refreshes the page and clears the busy
                        // state, the same as the normal exit path.
                        RoutedCommands.InvalidatePage(page, () => page?.UpDateExpandMemory());

                        // Finalize the busy state
                        e.Command.SetIsRunning(false, e.Parameter);
                        return;
                    }
                    try
                    {
         
                        RoutedCommands.ConfigSubsystem.LocalMemoryPoolExpansionSize = Convert.ToUInt32(memoryValue);
                       
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("local memory expand size", ex);
                    }
                }
            }
            // The expand size is reloaded from the configuration whether or not the write
            // succeeded.
            RoutedCommands.InvalidatePage(page, () => page?.UpDateExpandMemory());
            
            // Finalize the busy state
            e.Command.SetIsRunning(false, e.Parameter);

        }

        /// <summary>
        /// Determins if the menu option can execute.
        /// </summary>
        /// <param name="sender">The sernder object.</param>
        /// <param name="e">The event arguments.</param>
        private static void SetConfigurationLocalMemoryExpandSizeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Implements the SetConfigurationMemoryBandwidthAllocationCmd command
        /// </summary>
        /// <param name="sender">sender object (always the MainWindow instance)</param>
        /// <param name="e">execution context</param>
        private static void SetConfigurationMemoryBandwidthAllocationCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Put into the busy state while the command executes
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;
            // Update the context frame.
            var page = RoutedCommands.CurrentPage as Systembehavior;

        
            bool enableMBA;
            if (!bool.TryParse(e.Parameter.ToString(), out enableMBA))
            {
                Error.DisplayParseError("Memory Bandwidth Allocation", e.Parameter);
            }
            else
            {
                // The parameter states whether the class-of-service policy is wanted: true selects
                // the CLOS policy and false the flat policy. This command never selects Disabled.
                RDTFeatureMode mode = enableMBA ? RDTFeatureMode.EnabledClosPolicy : RDTFeatureMode.EnabledFlatPolicy;
                // The mode is written only when it differs from the current one.
                if (RoutedCommands.ConfigSubsystem.MBAMode != mode )
                {
                    try
                    {
                        RoutedCommands.ConfigSubsystem.MBAMode = mode;

                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("Memory Bandwidth Allocation", ex);
                    }
                }
            }
            // The radio buttons are rebuilt from the stored mode, not from the parameter, so a
            // failed write shows the real state.
            RoutedCommands.InvalidatePage(page, ()=>{
                if(page == null)
                {
                    return;
                }
                // Only update if the hardware capabilities exist...
                if (!Security.IsRdtCapable)
                {
                    return;
                }

                var rdtMode = RoutedCommands.ConfigSubsystem.MBAMode;

                // Both policy choices depend on the mode not being Disabled. When it is disabled
                // the check states are left untouched.
                page.RdtMbaFlatPerformance.IsEnabled = (rdtMode != RDTFeatureMode.Disabled);
                if (!page.RdtMbaFlatPerformance.IsEnabled)
                {
                    return;
                }

                page.RdtMbaFlatPerformance.IsChecked = ( rdtMode == RDTFeatureMode.EnabledFlatPolicy);
                page.RdtMbaClosPerformance.IsChecked = (rdtMode == RDTFeatureMode.EnabledClosPolicy);
                

            }); 
        
            // Finalize the busy state
            e.Command.SetIsRunning(false, e.Parameter);
        }

        /// <summary>
        /// Determines if the menu option can execute.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void SetConfigurationMemoryBandwidthAllocationCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // With MBA disabled there is no policy to switch, so the command stays off.
            if (RoutedCommands.ConfigSubsystem.MBAMode == RDTFeatureMode.Disabled || e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            MainWindow mainWin = sender as MainWindow;
            e.CanExecute = (mainWin != null) && !e.Command.IsRunning();
        }

        /// <summary>
        /// Changes the configuration automatic memory expansion.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event parameter.</param>
        private static void SetConfigurationAutoLocalMemoryExpandSizeCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;
            var page = RoutedCommands.CurrentPage as MemoryBehavior;
            bool mem;
            if (!bool.TryParse(e.Parameter.ToString(), out mem))
            {
                Error.DisplayParseError("auto expand memory", e.Parameter);
            }
            else
            {
                // The stored flag is inverted ("Disable"), so equality here means the current
                // state differs from the request. For example, a request of true with
                // DisableLocalMemoryExpansion true means expansion is off and must be turned on.
                if (RoutedCommands.ConfigSubsystem.DisableLocalMemoryExpansion == mem)
                {
                    try
                    {
                        // The request is negated because true means "expand automatically", while
                        // the property means "expansion disabled".
                        RoutedCommands.ConfigSubsystem.DisableLocalMemoryExpansion = !mem;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("auto expand memory", ex);
                    }
                }
            }
           
            RoutedCommands.InvalidatePage(page, () => 
                { 
                    if (page != null) 
                    { 
                        // The check box shows the inverse of the stored disable flag.
                        page.AutoExpandCheckBox.IsChecked = !RoutedCommands.ConfigSubsystem.DisableLocalMemoryExpansion; 
                    } 

                }
            );
            // Finalize the busy state
            e.Command.SetIsRunning(false, e.Parameter);
        }

        /// <summary>
        /// Determins if the menu option can execute.
        /// </summary>
        /// <param name="sender">The sernder object.</param>
        /// <param name="e">The event arguments.</param>
        private static void SetConfigurationAutoLocalMemoryExpandSizeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Changes the configuration automatic memory shrink.
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The event parameter.</param>
        private static void SetConfigurationAutoLocalMemoryShrinkSizeCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;
            var page = RoutedCommands.CurrentPage as MemoryBehavior;
            bool mem;
            if (!bool.TryParse(e.Parameter.ToString(), out mem))
            {
                Error.DisplayParseError("auto shrink memory", e.Parameter);
            }
            else
            {
                // Like auto expand, the flag is inverted, so equality with the request means a
                // write is needed.
                if (RoutedCommands.ConfigSubsystem.DisableLocalMemoryShrink == mem)
                {
                    try
                    {
                        RoutedCommands.ConfigSubsystem.DisableLocalMemoryShrink = !mem;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("auto shrink memory", ex);
                    }
                }
            }
            RoutedCommands.InvalidatePage(page, () =>
            {
                if (page != null)
                {
                    // The check box shows the inverse of DisableLocalMemoryShrink, as read back
                    // after the write.
                    page.AutoShrinkCheckBox.IsChecked = !RoutedCommands.ConfigSubsystem.DisableLocalMemoryShrink;
                }

            }
            );
            // Finalize the busy state
            e.Command.SetIsRunning(false, e.Parameter);
        }

        /// <summary>
        /// Determins if the menu option can execute.
        /// </summary>
        /// <param name="sender">The sernder object.</param>
        /// <param name="e">The event arguments.</param>
        private static void SetConfigurationAutoLocalMemoryShrinkSizeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Event handler to set an interface link IPv4 configuration to DHCP or static.
        /// </summary>
        /// <param name="sender">The Window sender object.</param>
        /// <param name="e">The event arguements.</param>
        private static void ModifyIpv4ConfigurationCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;
            // The parameter has four tokens, split on commas, spaces or tabs with empty entries
            // dropped. The first is the interface name and the other three go to
            // ModifyIPConfiguration in order.
            var args = e.Parameter.ToString().Split(new[] { ",", " ", "\t" }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length != 4)
            {
                Error.DisplayError($"Invalid parameter passed to ModifyIpv4ConfigurationCmd.");

            }
            else
            {

                var iface = args[0];
                try
                {
                    var item = RoutedCommands.ConfigRtxNetwork.GetNetworkInterfaceByName(iface);
                    if (item == null)
                    {
                        throw new Exception($"Can not find interface {iface}");
                    }
                    // The meaning of the three values, such as the DHCP or static choice, is
                    // decided by ModifyIPConfiguration.
                    item.ModifyIPConfiguration(args[1],args[2],args[3]);
                    
                }
                catch (Exception)
                {
                    // Failures are rethrown to the command caller instead of being shown here,
                    // unlike the other setters in this class.
                    e.Command.SetIsRunning(false, e.Parameter);
                    throw;
                }

            }
            var page = RoutedCommands.CurrentPage as ManageInterfacesandFilters;
            RoutedCommands.InvalidatePage(page);
            // Finalize the busy state
            e.Command.SetIsRunning(false, e.Parameter);

        }

        /// <summary>
        /// Determines if the menu option can execute.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void ModifyIpv4ConfigurationCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            // IP changes need stack command permission but not a configured subsystem, unlike the
            // ideal processor command.
            if (e.Command.IsRunning() || !Security.CanStackCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Implements the ChangeConfigurationMonitorDataLoggingCmd command
        /// </summary>
        /// <param name="sender">sender object (always the MainWindow instance)</param>
        /// <param name="e">execution context</param>
        private static void ChangeConfigurationMonitorDataLoggingCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;
            var page = RoutedCommands.CurrentPage as MonitorSettings;

            // This delegate is shared by the synchronous and the background path so both refresh
            // the page the same way.
            Action pageUpdate = () =>
            {
                if (page == null)
                {
                    return;
                }
                page.ContinueTracing.IsChecked = RoutedCommands.MonitorSubsystem.AutoRotateLogFiles;
                // Stop is the exact opposite of Continue. A null (indeterminate) Continue state
                // counts as unchecked, so Stop becomes checked.
                page.StopTracing.IsChecked = page.ContinueTracing.IsChecked != true;
                return;
            };

            bool captureAutoRotateState;
            if (!bool.TryParse(e.Parameter.ToString(), out captureAutoRotateState))
            {
                Error.DisplayParseError("monitor auto rotate log files", e.Parameter);
            }
            else
            {
                // The write happens on a worker only when the value changes. Otherwise the method
                // just refreshes the page on the UI thread.
                if (RoutedCommands.MonitorSubsystem.AutoRotateLogFiles != captureAutoRotateState)
                {
                    BackgroundWorker worker = new BackgroundWorker();
                    worker.DoWork += (o, args) =>
                    {
                        e.Command.SetIsRunning(true, e.Parameter);
                        try
                        {
                            RoutedCommands.MonitorSubsystem.AutoRotateLogFiles = captureAutoRotateState;
                        }
                        catch (Exception ex)
                        {
                            Error.DisplaySetException("monitor auto rotate log files", ex);
                        }
                    };
                    worker.RunWorkerCompleted += (o, args) =>
                    {
                        RoutedCommands.InvalidatePage(page, pageUpdate);

                        // Finalize the busy state
                        e.Command.SetIsRunning(false, e.Parameter);
                    };
                    worker.RunWorkerAsync();
                    // This return leaves the refresh and busy reset to RunWorkerCompleted. Without
                    // it they would run before the write finishes.
                    return;
                }
            }
            RoutedCommands.InvalidatePage(page, pageUpdate);

            // Finalize the busy state
            e.Command.SetIsRunning(false, e.Parameter);
        }

        /// <summary>
        /// Determines if the menu option can execute.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void ChangeConfigurationMonitorDataLoggingCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() ||!Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Implements the ChangeConfigurationMonitorAutoStart command
        /// </summary>
        /// <param name="sender">sender object (always the MainWindow instance)</param>
        /// <param name="e">execution context</param>
        private static void ChangeConfigurationMonitorAutoStartCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;
            var page = RoutedCommands.CurrentPage as MonitorSettings;

            bool captureAutoStart;
            // On a parse failure the busy state is cleared and the check box reloads, so the UI
            // reverts to the stored AutoStart value.
            if (!bool.TryParse(e.Parameter.ToString(), out captureAutoStart))
            {
                Error.DisplayParseError("monitor auto start", e.Parameter);
                // Finalize the busy state
                e.Command.SetIsRunning(false, e.Parameter);
                RoutedCommands.InvalidatePage(page, () =>
                {
                    if (page != null)
                    {
                        page.AutostartSessionOnStartup.IsChecked = RoutedCommands.MonitorSubsystem.AutoStart;
                    }
                });

            }
            else
            {
                // AutoStart is written even when unchanged. The write runs off the UI thread and
                // the check box is read back afterwards.
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (o, args) =>
                {
                    try
                    {
                        RoutedCommands.MonitorSubsystem.AutoStart = captureAutoStart;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("monitor auto start", ex);
                    }
                };
                worker.RunWorkerCompleted += (o, args) =>
                {
                    RoutedCommands.InvalidatePage(page, () =>
                    {
                        if (page != null)
                        {
                            page.AutostartSessionOnStartup.IsChecked = RoutedCommands.MonitorSubsystem.AutoStart;
                        }
                    });

                    // Finalize the busy state
                    e.Command.SetIsRunning(false, e.Parameter);
                };
                worker.RunWorkerAsync();
            }

        }

        /// <summary>
        /// Determines if the menu option can execute.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void ChangeConfigurationMonitorAutoStartCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Auto start is available only when monitor auto enable is on.
            if (e.Command.IsRunning() || !Security.CanCommandExecute || !RoutedCommands.MonitorSubsystem.AutoEnable)
            {
                e.CanExecute = false;
                return;
            }

            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Implements the ChangeConfigurationMonitorAutoEnableEvents command
        /// </summary>
        /// <param name="sender">sender object (always the MainWindow instance)</param>
        /// <param name="e">execution context</param>
        private static void ChangeConfigurationMonitorAutoEnableEventsCmdAllExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;
            // The page is not used. This command does no page refresh and only clears the busy
            // state when it finishes.
            var page = RoutedCommands.CurrentPage;
            bool monitorEnable;
            if (!bool.TryParse(e.Parameter.ToString(), out monitorEnable))
            {
                Error.DisplayParseError("monitor enable all events", e.Parameter);
                e.Command.SetIsRunning(false, e.Parameter);
            }
            else
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (o, args) =>
                {
                    
                    try
                    {
                        
                        // The bool picks between enabling and disabling all events. The true
                        // argument is passed to both calls unchanged.
                        if (monitorEnable)
                        {
                            RoutedCommands.MonitorSubsystem.EnableMonitorEvents(true);
                         
                        }
                        else
                        {
                            RoutedCommands.MonitorSubsystem.DisableMonitorEvents(true);

                        }
                      
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException($"monitor enable all events", ex);
                    }
                };
                worker.RunWorkerCompleted += (o, args) =>
                {
                    // Finalize the busy state
                    e.Command.SetIsRunning(false, e.Parameter);
                };

                worker.RunWorkerAsync();

            }

        }

        /// <summary>
        /// Determines if the menu option can execute.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void ChangeConfigurationMonitorAutoEnableEventsCmdAllCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() ||!Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Implements the ChangeConfigurationMonitorAutoEnableEvents command
        /// </summary>
        /// <param name="sender">sender object (always the MainWindow instance)</param>
        /// <param name="e">execution context</param>
        private static void ChangeConfigurationMonitorAutoEnableonCheckCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;
            var page = RoutedCommands.CurrentPage as MonitorSettings;
            bool monitorEnable;
            if (!bool.TryParse(e.Parameter.ToString(), out monitorEnable))
            {
                Error.DisplayParseError("monitor auto enable", e.Parameter);
                e.Command.SetIsRunning(false, e.Parameter);
            }
            else
            {
                BackgroundWorker worker = new BackgroundWorker();
                worker.DoWork += (o, args) =>
                {

                    try
                    {
                        // The property is written only when it changes. The check box is still
                        // refreshed from the stored value in all cases.
                        if (RoutedCommands.MonitorSubsystem.AutoEnable != monitorEnable)
                        {
                            RoutedCommands.MonitorSubsystem.AutoEnable = monitorEnable;
                        }
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("monitor auto enable", ex);
                    }
                };
                worker.RunWorkerCompleted += (o, args) =>
                {
                    RoutedCommands.InvalidatePage(page, () =>
                    {
                        if (page != null)
                        {
                            page.EnableTracing.IsChecked = RoutedCommands.MonitorSubsystem.AutoEnable;
                        }
                    });

                    // Finalize the busy state
                    e.Command.SetIsRunning(false, e.Parameter);
                };

                worker.RunWorkerAsync();

            }
        }

        /// <summary>
        /// Determines if the menu option can execute.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void ChangeConfigurationMonitorAutoEnableonCheckCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Implements the ChangeConfigurationMonitorAutoEnableEvents command
        /// </summary>
        /// <param name="sender">sender object (always the MainWindow instance)</param>
        /// <param name="e">execution context</param>
        private static void ChangeConfigurationMonitorAutoEnableEventsCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;
            // The parameter is "kind:enable:autoCheck". Empty entries are dropped, so "Kind::true"
            // yields two tokens and fails the length check.
            var args = e.Parameter.ToString().Split(new[] { ":" }, StringSplitOptions.RemoveEmptyEntries);

            MF_EVENT_KIND monitorKind = default(MF_EVENT_KIND);
            bool monitorEnable = true;
            bool monitorAutoCheck = true;
            // Each later parse runs only if the previous one succeeded, so the first failure stops
            // the chain and the defaults are never used.
            bool status = args.Length == 3;
            if (status)
            {
                // Enum.TryParse accepts a member name and also a numeric string, even one that
                // does not match a defined member.
                status = Enum.TryParse(args[0], out monitorKind);
            }

            if (status)
            {
                status = bool.TryParse(args[1], out monitorEnable);
            }

            if (status)
            {
                status = bool.TryParse(args[2], out monitorAutoCheck);
            }

            if(!status)
            {
                Error.DisplayParseError("monitor enable event", e.Parameter);
                // The parse-failure exit clears the busy state without refreshing the page.
                e.Command.SetIsRunning(false, e.Parameter);
                return;
            }

            try
            {
                // The third token picks Enable or Disable, and the second token is passed to
                // whichever call runs. The error text below describes only the second token.
                if(monitorAutoCheck)
                { 
                RoutedCommands.MonitorSubsystem.EnableMonitorEvents(monitorKind, monitorEnable);
                }
                else
                {
                    RoutedCommands.MonitorSubsystem.DisableMonitorEvents(monitorKind, monitorEnable);
                }
            }
            catch (Exception ex)
            { 
                Error.DisplayException($"Error {(monitorEnable ? "enabling" : "disabling")} monitoring event {monitorKind}.!", ex);
            }

            var page = RoutedCommands.CurrentPage as MonitorSettings;
            RoutedCommands.InvalidatePage(page);
            // Finalize the busy state
            e.Command.SetIsRunning(false, e.Parameter);
        }

        /// <summary>
        /// Determines if the menu option can execute.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void ChangeConfigurationMonitorAutoEnableEventsCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Implements the ChangeConfigurationMonitorFolderCmd command
        /// </summary>
        /// <param name="sender">sender object (always the MainWindow instance)</param>
        /// <param name="e">execution context</param>
        private static void ChangeConfigurationMonitorFolderCmdExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Put into the busy state while the command runs
            e.Command.SetIsRunning(true, e.Parameter);
            // Mark the event as handled
            e.Handled = true;
            // The folder string is passed as given. Any check on it is left to the LogFolder
            // setter, whose exception is shown below.
            var folder = e.Parameter.ToString();
            var page = RoutedCommands.CurrentPage as MonitorSettings;

            try
            {
                RoutedCommands.MonitorSubsystem.LogFolder = folder;
            }
            catch (Exception ex)
            {
                Error.DisplayException("Error setting Monitoring folder.", ex);
            }

            // The folder display is reloaded from the monitor, so a rejected folder reverts on
            // screen.
            RoutedCommands.InvalidatePage(page, ()=>
                {
                    page?.UpDateMonitorFolderGUI();
                }
            );

            // Finalize the busy state
            e.Command.SetIsRunning(false, e.Parameter);
        }

        /// <summary>
        /// Determines if the ChangeConfigurationMonitorFolderCmd menu option can execute.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event arguments.</param>
        private static void ChangeConfigurationMonitorFolderCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Command.IsRunning() || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            // When the sender is not the MainWindow, CanExecute keeps its default false and the
            // command stays disabled.
            if (sender is MainWindow)
            {
                e.CanExecute = true;
            }
        }

        #endregion Event Handlers
    }
}
