/*
 * Handles the routed commands behind several settings pages: network interface receive priority,
 * ideal processor, friendly name and IPv4 removal, monitor log and transfer buffer sizes, page
 * navigation, help, priority inversion, RDT, search path and local memory. A Do_ handler marks its
 * command as running through Extensions.SetIsRunning, parses the text of e.Parameter, writes the
 * result to a static configuration object, reports failures through Error, then calls
 * InvalidatePage on the current page, often with a delegate that reloads controls from the stored
 * configuration, and finally clears the running flag. The matching CanExecute handlers read that
 * same flag, so a command is disabled while it runs, and they also check Security flags and
 * whether the sender is the MainWindow. Several handlers compare the new value with the stored one
 * and skip the write when they match.
 */
using IntervalZero.RTX64.Config;
using IntervalZero.RTX64.Utility;
using System;
using System.ComponentModel;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Rtx64ControlPanel
{
    public static partial class RoutedCommands
    {
		/// <summary>
		/// Expects "name priority" separated by a comma, space or tab; empty pieces are dropped, so
		/// "Eth0, 30" splits into ["Eth0","30"]. A name that itself contains a space yields more
		/// than two parts and is rejected by the count check.
		/// </summary>
		static void Do_SetReceivePriority(object sender, ExecutedRoutedEventArgs e)
		{
			// Setting the flag first makes CanExecuteSetReceivePriority report false until the
			// flag is cleared at the end.
			Extensions.SetIsRunning(e.Command, true, e.Parameter);
			e.Handled = true;
			// Captured before the work so the refresh targets the page shown when the command
			// started; it is null on any other page, and the ?. in the refresh delegate then skips
			// the update.
			ManageInterfacesandFilters page = CurrentPage as ManageInterfacesandFilters;
			string[] delims = new string[] { ",", " ", "\t" };
			string[] parameters = e.Parameter.ToString().Split(delims, StringSplitOptions.RemoveEmptyEntries);
			if (parameters.Length != 2)
			{
				Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceReceivePriorityCmd.");
			}
			else
			{
				string friendlyName = parameters[0];

				try
				{
					// A missing interface is raised as an exception so it is reported by the same
					// DisplaySetException call as a failing setter.
					IConfigNetworkInterface interface2Set = ConfigRtxNetwork.GetNetworkInterfaceByName(friendlyName);
					if (interface2Set == null)
					{
						throw new Exception(string.Format("Can not find interface {0}", friendlyName));
					}
					UInt32 priority;
					// UInt32.TryParse rejects negatives and anything above UInt32.MaxValue; for
					// example "-1" shows a parse error and leaves the setting unchanged.
					if (!UInt32.TryParse(parameters[1], out priority))
					{
						Error.DisplayParseError("NetworkInterface receivePriority", parameters[1]);
					}
					else if (interface2Set.ReceivePriority != priority)
					{
						// Written only when it differs from the stored value.
						interface2Set.ReceivePriority = priority;
					}

				}
				catch (Exception ex)
				{
					Error.DisplaySetException("NetworkInterface receivePriority", ex);
				}
			}
			// Runs whether the set succeeded or not, so after rejected input the page shows the
			// value that is actually stored.
			InvalidatePage(page, () => page?.UpdateReceivePriority());
			Extensions.SetIsRunning(e.Command, false, e.Parameter);
		}
		/// <summary>
		/// Uses the same "name value" format and flow as Do_SetReceivePriority, but targets the
		/// interface's receive ideal processor.
		/// </summary>
		static void Do_SetReceiveThreadIdeal(object sender, ExecutedRoutedEventArgs e)
		{
			Extensions.SetIsRunning(e.Command, true, e.Parameter);
			e.Handled = true;
			ManageInterfacesandFilters page = CurrentPage as ManageInterfacesandFilters;
			string[] delims = new string[] { ",", " ", "\t" };
			string[] parameters = e.Parameter.ToString().Split(delims, StringSplitOptions.RemoveEmptyEntries);
			if (parameters.Length != 2)
			{
				Error.DisplayError("Invalid parameter passed to SetNetworkInterfaceReceiveIdealProcessorCmd.");
			}
			else
			{
				string friendlyName = parameters[0];

				try
				{
					IConfigNetworkInterface interface2Set = ConfigRtxNetwork.GetNetworkInterfaceByName(friendlyName);
					if (interface2Set == null)
					{
						throw new Exception(string.Format("Can not find interface {0}", friendlyName));
					}
					UInt32 processor;
					if (!UInt32.TryParse(parameters[1], out processor))
					{
						// A parse failure is reported as a 0 to 63 range error rather than a parse
						// error. No upper bound is checked here, so a parsed value such as 100
						// goes to the setter as is.
						Error.DisplayRangeError("NetworkInterface ReceiveIdealprocessor", 0, 63);
					}
					else if (interface2Set.ReceiveIdealProcessor != processor)
					{
						interface2Set.ReceiveIdealProcessor = processor;
					}
				}
				catch (Exception ex)
				{
					Error.DisplaySetException("NetworkInterface ReceiveIdealprocessor", ex);
				}

			}
			InvalidatePage(page, () => page?.UpdateReceiveThreadIdealProcessor());
			Extensions.SetIsRunning(e.Command, false, e.Parameter);
		}
		/// <summary>
		/// Expects "oldName" or "oldName newName". With a single part, newName stays empty and the
		/// interface's friendly name is set to the empty string.
		/// </summary>
		static void Do_SetFriendlyName(object sender, ExecutedRoutedEventArgs e)
		{
			Extensions.SetIsRunning(e.Command, true, e.Parameter);
			e.Handled = true;
			ManageInterfacesandFilters page = CurrentPage as ManageInterfacesandFilters;
			string[] delims = new string[] { ",", " ", "\t" };
			string[] parameters = e.Parameter.ToString().Split(delims, StringSplitOptions.RemoveEmptyEntries);
			string newName = string.Empty;
			if (parameters.Length < 1 || parameters.Length > 2)
			{
				Error.DisplayError("Invalid parameter(s) passed to SetNetworkInterfaceFriendlyNameCmd.");
			}
			else
			{
				string originalName = parameters[0];
				if (parameters.Length == 2)
				{
					newName = parameters[1];
				}

				// The comparison ignores case under the current culture, so renaming "eth0" to
				// "ETH0" counts as no change and nothing is written.
				if (string.Compare(originalName, newName, StringComparison.CurrentCultureIgnoreCase) != 0)
				{
					try
					{
						IConfigNetworkInterface interface2Set = ConfigRtxNetwork.GetNetworkInterfaceByName(originalName);
						if (interface2Set == null)
						{
							throw new Exception(string.Format("Can not find interface {0}", originalName));
						}
						interface2Set.FriendlyName = newName;
					}
					catch (Exception ex)
					{
						Error.DisplaySetException("NetworkInterface FriendlyName", ex);
					}
				}
			}
			// The interface list is refreshed even when the rename was skipped or failed.
			InvalidatePage(page, () => page?.CleanInterfaceListBox());
			Extensions.SetIsRunning(e.Command, false, e.Parameter);
		}
		/// <summary>
		/// Unlike the other interface handlers, this one does not report a failed lookup or delete
		/// through Error. It rethrows the failure to the caller.
		/// </summary>
		static void Do_RemoveIpv4(object sender, ExecutedRoutedEventArgs e)
		{
			Extensions.SetIsRunning(e.Command, true, e.Parameter);
			e.Handled = true;
			string[] delims = new string[] { ",", " ", "\t" };
			string[] parameters = e.Parameter.ToString().Split(delims, StringSplitOptions.RemoveEmptyEntries);
			if (parameters.Length != 2)
			{
				Error.DisplayError("Invalid parameter passed to RemoveIpv4ConfigurationCmd.");
			}
			else
			{
				string interfaceName = parameters[0];
				IConfigNetworkInterface interfaceToRemove = ConfigRtxNetwork.GetNetworkInterfaceByName(interfaceName);
				if (interfaceToRemove == null)
				{
					// Cleared before throwing because the final SetIsRunning at the end of the
					// method is skipped by the throw.
					Extensions.SetIsRunning(e.Command, false, e.Parameter);
					throw new Exception(string.Format("Can not find interface {0}", interfaceName));
				}
				// The second parameter identifies which IP configuration to delete from the named
				// interface. A failure also clears the running flag before it reaches the caller.
				try
				{
					interfaceToRemove.DeleteIPConfiguration(parameters[1]);
				}
				catch (Exception)
				{
					Extensions.SetIsRunning(e.Command, false, e.Parameter);
					throw;
				}
			}
			// No refresh delegate is passed here, only the page.
			InvalidatePage(CurrentPage as ManageInterfacesandFilters);
			Extensions.SetIsRunning(e.Command, false, e.Parameter);
		}
        /// <summary>
        /// Reports true only when the command is idle, stack commands are permitted and the sender
        /// is the MainWindow. For any other sender CanExecute is left at its default, which is
        /// false in WPF.
        /// </summary>
        static void CanExecuteSetFriendlyName(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanStackCommandExecute)
            {
                e.CanExecute = false;
            }
            else if (sender as MainWindow != null)
            {
                e.CanExecute = true;
            }
        }
        static void CanExecuteSetReceivePriority(object sender, CanExecuteRoutedEventArgs e)
		{
			if (Extensions.IsRunning(e.Command) || !Security.CanStackCommandExecute)
				e.CanExecute = false;
			else
			{
				if (sender as MainWindow != null)
					e.CanExecute = true;
			}
		}

		/// <summary>
		/// Also requires the subsystem to be configured, which the friendly name and priority
		/// checks do not.
		/// </summary>
		static void CanExecuteSetReceiveThreadIdeal(object sender, CanExecuteRoutedEventArgs e)
		{
			if (!Security.IsSubSystemConfigured || Extensions.IsRunning(e.Command) || !Security.CanStackCommandExecute)
				e.CanExecute = false;
			else
			{
				if (sender as MainWindow != null)
					e.CanExecute = true;
			}
		}
		static void CanExecuteIpv4(object sender, CanExecuteRoutedEventArgs e)
		{
			if (Extensions.IsRunning(e.Command) || !Security.CanStackCommandExecute)
				e.CanExecute = false;
			else
			{
				if (sender as MainWindow != null)
					e.CanExecute = true;
			}
		}

		/// <summary>
		/// Parses the new maximum as UInt64. A parse failure or an unchanged value clears the
		/// running flag and returns before InvalidatePage, so the page is not refreshed in those
		/// cases.
		/// </summary>
		static void Do_LogSizeMax(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            UInt64 newLogSizeMax = 0;
            if (!UInt64.TryParse(e.Parameter.ToString(), out newLogSizeMax))
            {
                Error.DisplayParseError("monitor maximum log size", e.Parameter);
                Extensions.SetIsRunning(e.Command, false, e.Parameter);
                return;
            }
            // For example, if the current maximum is 1048576 and the parameter is "1048576", the
            // handler returns here without writing.
            if (MonitorSubsystem.LogSizeMax == newLogSizeMax)
            {
                Extensions.SetIsRunning(e.Command, false, e.Parameter);
                return;
            }
            try
            {
                MonitorSubsystem.LogSizeMax = newLogSizeMax;
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("monitor maximum log size", ex);
            }
            // Reached after a failed set as well, so the page reloads the stored value.
            InvalidatePage(CurrentPage as MonitorSettings);
            Extensions.SetIsRunning(e.Command, false, e.Parameter);
        }

        static void CanExecuteLogSizeMax(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
            }
            else if (sender as MainWindow != null)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// Same flow as Do_LogSizeMax, applied to the monitor transfer buffer size.
        /// </summary>
        static void Do_TransferBufferSize(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            UInt64 newMtbSize = 0;
            if (!UInt64.TryParse(e.Parameter.ToString(), out newMtbSize))
            {
                Error.DisplayParseError("monitor transfer buffer size", e.Parameter);
                Extensions.SetIsRunning(e.Command, false, e.Parameter);
                return;
            }
            if (MonitorSubsystem.MTBSize == newMtbSize)
            {
                Extensions.SetIsRunning(e.Command, false, e.Parameter);
                return;
            }
            try
            {
                MonitorSubsystem.MTBSize = newMtbSize;
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("monitor transfer buffer size", ex);
            }
            InvalidatePage(CurrentPage as MonitorSettings);
            Extensions.SetIsRunning(e.Command, false, e.Parameter);
        }

        static void CanExecuteTransferBufferSize(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
            }
            else if (sender as MainWindow != null)
            {
                e.CanExecute = true;
            }
        }

        static void Do_GotoPage(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            var win = sender as MainWindow;
            if (null == win)
                return;

            try
            {
                // Reset to null before every navigation attempt, including one that then fails.
                Home.RtLics = null;

                // The parameter is a relative pack URI, such as the Home.xaml one used in the
                // catch block below.
                var uri = new Uri(e.Parameter.ToString(), UriKind.Relative);
                // Frame.Navigate returns false when navigation is canceled; that is turned into an
                // exception so the catch block reports it and redirects to Home.
                if (!win.PageFrame.Navigate(uri))
                    throw new Exception("Uri not found!");
            }
            catch (Exception ex)
            {
                Error.DisplayException(string.Format("Can not navigate to page {0}", e.Parameter.ToString()), ex);

                //For some reason, the screen is stuck on the unknown page, try to work around by redirecting during navigate to Home page.
                BoundWindow.Dispatcher.Invoke(new Action(() =>
                {
                    win.PageFrame.Navigate(new Uri(@"/Rtx64ControlPanel;component/Home.xaml", UriKind.Relative));
                }));
            }

            Extensions.SetIsRunning(e.Command, false, e.Parameter);
        }

        /// <summary>
        /// Decides availability from the last '/' segment of the URI, in lower case. For example,
        /// "/Rtx64ControlPanel;component/ConfigureStack.xaml" becomes "configurestack.xaml", which
        /// needs the stack installed. Unlike the settings commands, this check does not consult
        /// CanCommandExecute.
        /// </summary>
        static void CanExecuteGotoPage(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!(sender is MainWindow) || Extensions.IsRunning(e.Command))
            {
                e.CanExecute = false;
            }
            else
            {
                string[] uriParts = e.Parameter.ToString().Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                string uriLastPart = uriParts[uriParts.Length - 1].ToLower();
                switch (uriLastPart)
                {
                    case "configstackbehavior.xaml":
                        e.CanExecute = Security.IsRttcpIpInstalled;
                        break;
                    case "configstackperformance.xaml":
                        e.CanExecute = Security.IsRttcpIpInstalled && Security.IsSubSystemConfigured;
                        break;
                    case "configurestack.xaml":
                        e.CanExecute = Security.IsRttcpIpInstalled;
                        break;
                    case "manageinterfacesandfilters.xaml":
                        // The interface page also stays unavailable while the start or restart
                        // subsystem commands are running.
                        e.CanExecute = Security.IsRttcpIpInstalled && Security.IsSubSystemConfigured && !Extensions.IsRunning(StartSubsystemCmd) && !Extensions.IsRunning(RestartStartSubsystemCmd);
                        break;
                    case "configexception.xaml":
                        e.CanExecute = true;
                        break;
                    case "configsubsystem.xaml":
                        e.CanExecute = true;
                        break;
                    case "home.xaml":
                        e.CanExecute = true;
                        break;
                    case "memorybehavior.xaml":
                        e.CanExecute = true;
                        break;
                    case "monitorsettings.xaml":
                        e.CanExecute = true;
                        break;
                    case "powermanagement.xaml":
                        e.CanExecute = true;
                        break;
                    case "searchpath.xaml":
                        e.CanExecute = true;
                        break;
                    case "systembehavior.xaml":
                        e.CanExecute = true;
                        break;
                    case "watchdog.xaml":
                        e.CanExecute = true;
                        break;
                    // Any page name not listed here cannot be navigated to through this command.
                    default:
                        e.CanExecute = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Always opens Html5HelpPage, whatever the parameter says. The help topic is opened on a
        /// BackgroundWorker so the UI thread is not blocked. The running flag is cleared in
        /// RunWorkerCompleted, which runs after DoWork has finished, even when that work failed.
        /// </summary>
        static void Do_Html5HelpPage(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, Html5HelpPage);
            e.Handled = true;
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (object o, DoWorkEventArgs args) =>
            {
                try
                {
                    Utility.OpenHelpTopic(Html5HelpPage);
                }
                catch (Exception ex)
                {
                    Error.DisplayException("Error opening Rtx64Help!", ex);
                }
            };
            bw.RunWorkerCompleted += (object o, RunWorkerCompletedEventArgs args) =>
            {
                Extensions.SetIsRunning(e.Command, false, e.Parameter);
            };
            bw.RunWorkerAsync(e);
        }

        /// <summary>
        /// Checks only the running flag and the sender; no Security flag is consulted.
        /// </summary>
        static void CanExecuteRtx64Help(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command))
            {
                e.CanExecute = false;
            }
            else if (sender as MainWindow != null)
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// bool.TryParse accepts "true" or "false" in any case, with surrounding whitespace; "1" or
        /// "yes" gives a parse error. The value is written without first comparing it to the stored
        /// one.
        /// </summary>
        static void Do_PriorityInversion(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            bool enabled;
            if (!bool.TryParse(e.Parameter.ToString(), out enabled))
            {
                Error.DisplayParseError("priority inversion", e.Parameter);
                Extensions.SetIsRunning(e.Command, false, e.Parameter);
                return;
            }
            try
            {
                ConfigSubsystem.PriorityInversionEnabled = enabled;
            }
            catch (Exception ex) { Error.DisplaySetException("priority inversion", ex); }

            // The checkbox is reset from the stored setting, so after a failed set it goes back to
            // the real state.
            Systembehavior page = CurrentPage as Systembehavior;
            InvalidatePage(page, 
            delegate()
            {
                if (page != null)
                {
                    page.UsePriorityInversionCheckBox.IsChecked = ConfigSubsystem.PriorityInversionEnabled;
                }
            });
            Extensions.SetIsRunning(e.Command, false, e.Parameter);
        }

        static void CanExecutePriorityInversion(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
            }
            else if (sender as MainWindow != null)
            {
                e.CanExecute = true;
            }
        }

        static void Do_Rdt(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            Systembehavior page = CurrentPage as Systembehavior;
            bool enabled;
            if (!bool.TryParse(e.Parameter.ToString(), out enabled))
            {
                Error.DisplayParseError("Rdt", e.Parameter);
            }
            else
            {
                // Only Enabled or Disabled is ever requested here; Offline comes from the
                // configuration itself.
                RDTState newState = enabled ? RDTState.Enabled : RDTState.Disabled;
                if (ConfigSubsystem.RDT != newState)
                {
                    try
                    {
                        ConfigSubsystem.RDT = newState;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplaySetException("Rdt", ex); 
                    }
                }
            }
            InvalidatePage(page, 
            delegate()
            {
                if (page == null) return;
                bool rdtOn = (ConfigSubsystem.RDT == RDTState.Enabled);
                // Offline disables the RDT grid. This delegate never re-enables the grid, and the
                // checkbox shows unchecked for both Disabled and Offline.
                if (ConfigSubsystem.RDT == RDTState.Offline)
                {
                    page.RtdGrid.IsEnabled = false;
                }
                page.UseRtdCheckBox.IsChecked = rdtOn;
            });
            Extensions.SetIsRunning(e.Command, false, e.Parameter);
        }

        static void CanExecuteRdt(object sender, CanExecuteRoutedEventArgs e)
        {
            // An Offline RDT state disables the command entirely, on top of the usual running and
            // permission checks.
            if (ConfigSubsystem.RDT == RDTState.Offline || Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            MainWindow win = sender as MainWindow;
            e.CanExecute = win != null && !Extensions.IsRunning(e.Command);
        }

        static void Do_SearchPath(object sender, ExecutedRoutedEventArgs e)
        {
            Extensions.SetIsRunning(e.Command, true, e.Parameter);
            e.Handled = true;
            SearchPath page = CurrentPage as SearchPath;

            // Directories are separated by ';' and empty entries are dropped, so "C:\a;;C:\b;"
            // yields two paths, and an empty parameter sets an empty list.
            string[] dirs = e.Parameter.ToString().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                ConfigSubsystem.SearchPath = dirs;
            }
            catch (Exception ex) { Error.DisplaySetException("search path", ex); }

            InvalidatePage(page, 
            delegate()
            {
                if (page == null)
                    return;

                // The list is rebuilt from the stored search path rather than from the parsed
                // input, so it shows whatever the configuration accepted.
                page.SearchPathList.Items.Clear();
                foreach (var dir in ConfigSubsystem.SearchPath)
                {
                    // Each entry is added in display mode (EditMode false) inside its own
                    // ListBoxItem.
                    BrowseEditText blah = new BrowseEditText { Text = dir, EditMode = false };
                    page.SearchPathList.Items.Add(new ListBoxItem { Content = blah });
                }
            });
            Extensions.SetIsRunning(e.Command, false, e.Parameter);
        }

        static void CanExecuteSearchPath(object sender, CanExecuteRoutedEventArgs e)
        {
            if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
            {
                e.CanExecute = false;
                return;
            }

            MainWindow path = sender as MainWindow;
            e.CanExecute = path != null;
        }

		/// <summary>
		/// Maps "true" or "false" to local memory use. When parsing or setting fails, the two radio
		/// buttons are reset from the stored setting, with the Windows memory radio always set
		/// opposite to the local one.
		/// </summary>
		static void Do_SetUseLocalMemoryCmd(object sender, ExecutedRoutedEventArgs e)
		{
			Extensions.SetIsRunning(e.Command, true, e.Parameter);
			e.Handled = true;
			MemoryBehavior page = (MemoryBehavior)CurrentPage;
			bool enabled;
			if (!bool.TryParse(e.Parameter.ToString(), out enabled)) 
			{
				Extensions.SetIsRunning(e.Command, false, e.Parameter);
				Error.DisplayParseError("use local memory", e.Parameter);
				if (CurrentPage is MemoryBehavior)
				{
					page.UseLocalMemoryRadio.IsChecked = ConfigSubsystem.UseLocalMemory;
					// IsChecked is a bool?, so the negation keeps null as null and otherwise flips
					// the local radio's state.
					page.UseWindowsMemoryRadio.IsChecked =! page.UseLocalMemoryRadio.IsChecked;
					Extensions.SetIsRunning(e.Command, false, e.Parameter);
					InvalidatePage(page);
					return;

				}
				Extensions.SetIsRunning(e.Command, false, e.Parameter);
				return;
			}
			try
			{
				ConfigSubsystem.UseLocalMemory = enabled;
			}
			catch (Exception ex) 
			{
				Error.DisplaySetException("use local memory", ex);

				if (CurrentPage is MemoryBehavior)
				{
					page.UseLocalMemoryRadio.IsChecked = ConfigSubsystem.UseLocalMemory;
					page.UseWindowsMemoryRadio.IsChecked = !page.UseLocalMemoryRadio.IsChecked;
				}
			}
			// Reached after a successful or failed set; only the parse failure path above returns
			// early.
			InvalidatePage(page);
			Extensions.SetIsRunning(e.Command, false, e.Parameter);
		}

		/// <summary>
		/// Same gate as the other settings commands: idle, CanCommandExecute, and a MainWindow
		/// sender.
		/// </summary>
		static void CanExecuteUseLocalMemoryCmd(object sender, CanExecuteRoutedEventArgs e)
		{
			if (Extensions.IsRunning(e.Command) || !Security.CanCommandExecute)
				e.CanExecute = false;

			else
			{
				if (sender as MainWindow != null)
				{
					e.CanExecute = true;
				}
			}
		}
	}
}
