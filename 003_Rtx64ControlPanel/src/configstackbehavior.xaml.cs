/*
 * Shows the network stack settings held in RoutedCommands.ConfigRtxNetwork in check boxes and text
 * boxes when the page loads, and sends user edits back through routed commands. Each numeric box
 * commits on focus loss or on Return. Its text is parsed as a uint. If parsing fails, a range
 * message is shown and the box reverts to the stored value. If it succeeds, the command runs only
 * when the number differs from the stored one, and it receives the original text. Whether each
 * control is enabled follows the CanExecute result of its command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Interaction logic for ConfigStackBehavior.xaml
    /// </summary>
    public partial class ConfigStackBehavior
    {
        /// <summary>
        /// Byte limit used only to build the kilobyte maximum in the allocation error message:
        /// integer division gives uint.MaxValue / 1024 = 4194303.
        /// </summary>
        private const ulong MaxMem = uint.MaxValue;
        #region Contructor(s)
        
        public ConfigStackBehavior()
        {
            InitializeComponent();
        }

        #endregion //Constructor(s)

        #region Event Handlers 

        /// <summary>
        /// If the stack is not installed, this shows an error, navigates home and returns. In that
        /// case the page is never registered as current and its controls are never filled.
        /// </summary>
        private void ConfigStackBehaviorPageLoaded(object sender, RoutedEventArgs e)
        {
            if (!Security.IsRttcpIpInstalled)
            {
                Error.DisplayError("The RT-TCP/IP stack is not installed!");
                RoutedCommands.NavigateToPageCmd.Execute("/Rtx64ControlPanel;component/Home.xaml", this);
                return;
            }

            // Registering the page and its help topics lets the shared help and navigation
            // commands act on this page.
            RoutedCommands.CurrentPage = this;
            RoutedCommands.HelpPage = "/PROJECTS/Control%20Panel/ConfigureStackBehavior.htm";
            RoutedCommands.Html5HelpPage = "1011";

            // The check box is written only when it differs from the stored flag. If it changes,
            // its Checked or Unchecked handler runs, but that handler sees the stored value
            // already matches and executes nothing.
            if (StartWithSubSystemCheckBox != null)
            {
                if(StartWithSubSystemCheckBox.IsChecked != RoutedCommands.ConfigRtxNetwork.AutoStart)
                    StartWithSubSystemCheckBox.IsChecked = RoutedCommands.ConfigRtxNetwork.AutoStart;
            }
            // Each numeric setting is formatted with ToString and written only when the box text
            // differs, ignoring case. This keeps the load from overwriting text that already
            // matches.
            string strVal = RoutedCommands.ConfigRtxNetwork.Memory.ToString();
            if(string.Compare(strVal,StackAllocationTextBox.Text,StringComparison.CurrentCultureIgnoreCase) != 0)
                StackAllocationTextBox.Text = strVal;
            strVal = RoutedCommands.ConfigRtxNetwork.TickInterval.ToString();
            if (string.Compare(strVal, StackTimerTextBox.Text, StringComparison.CurrentCultureIgnoreCase) != 0)
                StackTimerTextBox.Text = strVal;
            strVal = RoutedCommands.ConfigRtxNetwork.MaxArpEntries.ToString();
            if (string.Compare(strVal, MaxArpTextBox.Text, StringComparison.CurrentCultureIgnoreCase) != 0)
                MaxArpTextBox.Text = strVal;
            strVal = RoutedCommands.ConfigRtxNetwork.IpFragmentTimeout.ToString();
            if (string.Compare(strVal, IpFragTimeoutTextBox.Text, StringComparison.CurrentCultureIgnoreCase) != 0)
                IpFragTimeoutTextBox.Text = strVal;
            strVal = RoutedCommands.ConfigRtxNetwork.MaxSockets.ToString();
            if (string.Compare(strVal, MaxNumberofSocketsTextBox.Text, StringComparison.CurrentCultureIgnoreCase) != 0)
                MaxNumberofSocketsTextBox.Text = strVal;
            strVal = RoutedCommands.ConfigRtxNetwork.StackMTU.ToString();
            if (string.Compare(strVal, MaxMTUTextBox.Text, StringComparison.CurrentCultureIgnoreCase) != 0)
                MaxMTUTextBox.Text = strVal;
            if (RuninVerboseModeCheckBox != null)
            {
                if(RuninVerboseModeCheckBox.IsChecked != RoutedCommands.ConfigRtxNetwork.Verbose)
                    RuninVerboseModeCheckBox.IsChecked = RoutedCommands.ConfigRtxNetwork.Verbose;
            }

            // Runs after the values are loaded, so enabling reflects the current command state.
            EnableDisableControls();
        }

        public void EnableDisableControls()
        {
            // InvokeAsync queues the work on the UI thread and returns at once, so the controls
            // change after this method exits. The allocation field enables its label and box
            // separately, while the other numeric fields enable a whole stack panel.
            Dispatcher.InvokeAsync(() =>
                {
                    StartWithSubSystemCheckBox.IsEnabled =
                        RoutedCommands.StartStackWithSubSystemCmd.CanExecute(null, this);
                    StackAllocationTextBlock.IsEnabled = RoutedCommands.StackMemoryAllocationCmd.CanExecute(null, this);
                    StackAllocationTextBox.IsEnabled = RoutedCommands.StackMemoryAllocationCmd.CanExecute(null, this);
                    StackTimerStackPanel.IsEnabled = RoutedCommands.StackTickIntervalCmd.CanExecute(null, this);
                    StackIpFragmentatiopnTimeoutStackPanel.IsEnabled =
                        RoutedCommands.StackIpFragmentTimeoutCmd.CanExecute(null, this);
                    StackMaxArpEntiresStackPanel.IsEnabled =
                        RoutedCommands.StackMaxArpEntriesCmd.CanExecute(null, this);
                    StackMaxSocketsStackPanel.IsEnabled = RoutedCommands.StackMaxSocketsCmd.CanExecute(null, this);
                    StackMtuStackPanel.IsEnabled = RoutedCommands.StackMTUCmd.CanExecute(null, this);
                    RuninVerboseModeCheckBox.IsEnabled = RoutedCommands.StackVerboseModeCmd.CanExecute(null, this);
                });
        }

        #endregion //Event Handlers
        #region Set Xaml controls

        /// <summary>
        /// Leaving the box commits the value. Return in the preview handler commits it too, so one
        /// edit may reach SetStackAllocation twice, but the equality check stops the second call
        /// from executing.
        /// </summary>
        private void StackAllocationTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            SetStackAllocation();
        }

        private void StackAllocationTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                SetStackAllocation();
                // After committing with Return, focus moves on. The timer and ARP boxes commit on
                // Return without moving focus.
                MainWindow.AdvanceFocus();
            }
        }

        /// <summary>
        /// This only checks that the text parses as a uint. Empty text, negative numbers and
        /// non-digits fail. The 1024 to 4194303 kilobyte range appears in the message but is not
        /// tested here. The command gets the raw text, for example "2048", with BoundWindow as its
        /// target.
        /// </summary>
        private void SetStackAllocation()
        {
            string strToSet = StackAllocationTextBox.Text;
            uint ok;
            if (!uint.TryParse(strToSet, out ok))
            {
                Error.DisplayRangeError("stack allocation size", 1024,
                    Convert.ToUInt32(MaxMem/1024), " kilobytes");
                StackAllocationTextBox.Text = RoutedCommands.ConfigRtxNetwork.Memory.ToString();
                return;
            }

            // LostFocus fires every time focus leaves. This comparison keeps an unchanged value
            // from re-executing the command. Example: stored 1024 and typed "1024" means no call,
            // while typed "2048" means the command runs.
            if (RoutedCommands.ConfigRtxNetwork.Memory != ok)
                RoutedCommands.StackMemoryAllocationCmd.Execute(strToSet, RoutedCommands.BoundWindow);
        }

        private void StackTimerTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            SetStackTimer();
        }

        private void StackTimerTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                SetStackTimer();
            }
        }

        /// <summary>
        /// Same pattern as the allocation field. A failed parse shows 1 to 1000 milliseconds and
        /// restores TickInterval; any parsed uint that differs is sent as text.
        /// </summary>
        private void SetStackTimer()
        {
            string strToSet = StackTimerTextBox.Text;
            uint ok;
            if (!uint.TryParse(strToSet, out ok))
            {
                Error.DisplayRangeError("stack timer", 1, 1000, " milliseconds");
                StackTimerTextBox.Text = RoutedCommands.ConfigRtxNetwork.TickInterval.ToString();
                return;
            }

            if (RoutedCommands.ConfigRtxNetwork.TickInterval != ok)
                RoutedCommands.StackTickIntervalCmd.Execute(strToSet, RoutedCommands.BoundWindow);
        }

        private void MaxArpTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            SetMaxArp();
        }

        private void MaxArpTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                SetMaxArp();
            }
        }

        /// <summary>
        /// A parse failure restores MaxArpEntries and reports the range 1 to uint.MaxValue. A new
        /// value is sent to StackMaxArpEntriesCmd.
        /// </summary>
        private void SetMaxArp()
        {
            string strToSet = MaxArpTextBox.Text;
            uint ok;
            if (!uint.TryParse(strToSet, out ok))
            {
                Error.DisplayRangeError("max arp entries", 1, uint.MaxValue, " entries");
                MaxArpTextBox.Text = RoutedCommands.ConfigRtxNetwork.MaxArpEntries.ToString();
                return;
            }

            if ((RoutedCommands.ConfigRtxNetwork.MaxArpEntries != ok))
                RoutedCommands.StackMaxArpEntriesCmd.Execute(strToSet, RoutedCommands.BoundWindow);
        }

        private void IpFragmentTimeoutTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            SetIpFragmentTimeout();
        }

        private void IpFragmentTimeoutTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                SetIpFragmentTimeout();
                MainWindow.AdvanceFocus();
            }
        }

        /// <summary>
        /// A failed parse restores the stored timeout, and the message is passed an empty unit
        /// string. Any differing uint goes to StackIpFragmentTimeoutCmd as text.
        /// </summary>
        private void SetIpFragmentTimeout()
        {
            string strToSet = IpFragTimeoutTextBox.Text;
            uint ok;
            if (!uint.TryParse(strToSet, out ok))
            {
                Error.DisplayRangeError("IP Fragment Timeout", 1, uint.MaxValue, "");
                IpFragTimeoutTextBox.Text = RoutedCommands.ConfigRtxNetwork.IpFragmentTimeout.ToString();
                return;
            }

            if (RoutedCommands.ConfigRtxNetwork.IpFragmentTimeout != ok)
                RoutedCommands.StackIpFragmentTimeoutCmd.Execute(strToSet, RoutedCommands.BoundWindow);
        }

        private void MaxNumberofSocketsTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            SetMaxNumberofSockets();
        }

        private void MaxNumberofSocketsTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                SetMaxNumberofSockets();
                MainWindow.AdvanceFocus();
            }
        }

        /// <summary>
        /// The message gives 1 to 255, but a parsed value such as 300 still reaches
        /// StackMaxSocketsCmd if it differs from MaxSockets.
        /// </summary>
        private void SetMaxNumberofSockets()
        {
            string strToSet = MaxNumberofSocketsTextBox.Text;
            uint ok;
            if (!uint.TryParse(strToSet, out ok))
            {
                Error.DisplayRangeError("number of sockets", 1, 255, "");
                MaxNumberofSocketsTextBox.Text = RoutedCommands.ConfigRtxNetwork.MaxSockets.ToString();
                return;
            }

            if (RoutedCommands.ConfigRtxNetwork.MaxSockets != ok)
                RoutedCommands.StackMaxSocketsCmd.Execute(strToSet, RoutedCommands.BoundWindow);
        }

        private void MaxMTUTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            SetMaxMTU();
        }

        private void MaxMTUTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                SetMaxMTU();
                MainWindow.AdvanceFocus();
            }
        }

        /// <summary>
        /// A parse failure reports 1500 to 9000 and restores StackMTU. A differing value is sent to
        /// StackMTUCmd.
        /// </summary>
        private void SetMaxMTU()
        {
            string strToSet = MaxMTUTextBox.Text;
            uint ok;
            if (!uint.TryParse(strToSet, out ok))
            {
                Error.DisplayRangeError("maximum transmission unit (MTU)", 1500, 9000, "");
                MaxMTUTextBox.Text = RoutedCommands.ConfigRtxNetwork.StackMTU.ToString();
                return;
            }

            if (RoutedCommands.ConfigRtxNetwork.StackMTU != ok)
                RoutedCommands.StackMTUCmd.Execute(strToSet, RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// The flag is passed as the string "True". The guard skips execution when Verbose is
        /// already set, for example when the load syncs the box.
        /// </summary>
        private void RuninVerboseModeCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            if (!RoutedCommands.ConfigRtxNetwork.Verbose)
                RoutedCommands.StackVerboseModeCmd.Execute("True", RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Sends "False" only when the stored flag is still on.
        /// </summary>
        private void RuninVerboseModeCheckBoxUnchecked(object sender, RoutedEventArgs e)
        {
            if (RoutedCommands.ConfigRtxNetwork.Verbose)
                RoutedCommands.StackVerboseModeCmd.Execute("False", RoutedCommands.BoundWindow);
        }

        #endregion // Set Xaml controls
        #region Config Rtx Network

        /// <summary>
        /// Sends "True" to StartStackWithSubSystemCmd only when AutoStart is off, so syncing during
        /// the load does not re-issue the command.
        /// </summary>
        private void StartWithSubSystemCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            if (!RoutedCommands.ConfigRtxNetwork.AutoStart)
                RoutedCommands.StartStackWithSubSystemCmd.Execute("True", RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Sends "False" only when AutoStart is still on.
        /// </summary>
        private void StartWithSubSystemCheckBoxUnchecked(object sender, RoutedEventArgs e)
        {
            if (RoutedCommands.ConfigRtxNetwork.AutoStart)
                RoutedCommands.StartStackWithSubSystemCmd.Execute("False", RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Overwrites the box with no comparison or parse. Public so that code outside the page can
        /// push a changed MaxArpEntries into the view. Setting Text does not raise LostFocus, so no
        /// command runs.
        /// </summary>
        public void RefreshMaxArpGui()
        {
            MaxArpTextBox.Text = RoutedCommands.ConfigRtxNetwork.MaxArpEntries.ToString();
        }

        /// <summary>
        /// Like RefreshMaxArpGui, this rewrites the timeout box from the stored value without
        /// executing a command.
        /// </summary>
        public void RefreshIpFragmentTimeoutGui()
        {
            IpFragTimeoutTextBox.Text = RoutedCommands.ConfigRtxNetwork.IpFragmentTimeout.ToString();
        }

        #endregion // Config Rtx Network
    }
}
