/*
 * Code-behind for the page that configures the watchdog timeout and whether runaway threads are
 * monitored. On load it registers itself and its help topics in the shared RoutedCommands state
 * and fills the controls from ConfigSubsystem. User changes are applied by executing routed
 * commands against BoundWindow rather than by writing the configuration directly. Whether each
 * control is enabled follows the CanExecute result of its command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using IntervalZero.RTX64.Applications.Controls;
using System.ServiceProcess;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Interaction logic for Watchdog.xaml
    /// </summary>
    public partial class Watchdog : System.Windows.Controls.Page
    {
        
        public Watchdog()
        {
            this.InitializeComponent();
        }

        private void WatchdogPageLoaded(object sender, RoutedEventArgs e)
        {
            // Sets shared static state, so commands and help lookups now refer to this page until
            // another page replaces it.
            RoutedCommands.CurrentPage = this;
            RoutedCommands.HelpPage = "/PROJECTS/Control%20Panel/ConfigureWatchdogTimer.htm";
            RoutedCommands.Html5HelpPage = "1006";

            UInt32 timeOut = RoutedCommands.ConfigSubsystem.WatchdogTimeout;
            WatchdogTimeoutTextBox.Text = timeOut.ToString();
            MonitorforRunawayThreadsCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.WatchdogEnabled;
            // This enabled state is provisional; EnableDisableControls, called next, later
            // replaces it with the CanExecute result.
            WatchdogTimeoutTextBox.IsEnabled = RoutedCommands.ConfigSubsystem.WatchdogEnabled;

            EnableDisableControls();
        }

        public void EnableDisableControls()
        {
            // Queued on the dispatcher, so the enabled states are applied only after the current
            // handler returns, and they can overwrite values set earlier in the load handler.
            this.Dispatcher.InvokeAsync(() =>
            {
                WatchdogChooseLabel.IsEnabled = (RoutedCommands.EnableWatchdogTimeOutCmd.CanExecute(null, this));
                MonitorforRunawayThreadsCheckBox.IsEnabled = (RoutedCommands.EnableWatchdogTimeOutCmd.CanExecute(null, this));

                WatchdogTimeLabel.IsEnabled = (RoutedCommands.WatchdogTimeOutCmd.CanExecute(null, this));
                WatchdogTimeoutTextBox.IsEnabled = (RoutedCommands.WatchdogTimeOutCmd.CanExecute(null, this));
            });
        }

        private void MonitorforRunawayThreadsCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            // The flag is passed as the text "True"; the unchecked handler passes "False".
            RoutedCommands.EnableWatchdogTimeOutCmd.Execute("True", RoutedCommands.BoundWindow);
        }

        private void MonitorforRunawayThreadsCheckBoxUnchecked(object sender, RoutedEventArgs e)
        {
            RoutedCommands.EnableWatchdogTimeOutCmd.Execute("False", RoutedCommands.BoundWindow);
        }

        private void WatchdogTimoutLostFocus(object sender, RoutedEventArgs e)
        {
            SetWatchdogTimout();
        }

        private void WatchdogTimoutPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits the value and then moves focus on; leaving the box also fires
            // LostFocus, which calls SetWatchdogTimout again.
            if (e.Key == Key.Enter || e.Key == Key.Return)
            {
                SetWatchdogTimout();
                MainWindow.AdvanceFocus();
            }
        }

        private void SetWatchdogTimout()
        {
            UInt32 result;
            // Text that is empty, non-numeric, negative such as "-5", or above 4294967295 fails to
            // parse; the box is then reset to the stored timeout.
            if (!UInt32.TryParse(WatchdogTimeoutTextBox.Text, out result))
            {
                Error.DisplayRangeError("watchdog timeout", 1, 0xffffffff, "");

                WatchdogTimeoutTextBox.Text = RoutedCommands.ConfigSubsystem.WatchdogTimeout.ToString();
                return;
            }
            // The command runs only when the value differs from the stored timeout, so a repeated
            // commit of the same number does nothing; the raw text, not the parsed number, is
            // passed.
            if (result != RoutedCommands.ConfigSubsystem.WatchdogTimeout)
            {
                RoutedCommands.WatchdogTimeOutCmd.Execute(WatchdogTimeoutTextBox.Text, RoutedCommands.BoundWindow);
            }
        }
    }
}
