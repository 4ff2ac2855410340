/*
 * Shows the start page, with the states of the subsystem, the stack and monitoring, and the
 * licence status of each product. When the page loads it registers itself as
 * RoutedCommands.CurrentPage. Other code uses that to find it and refresh it, and the stack
 * command handlers also use it to drive its progress bar and stack label. RegValueChanged can be
 * called from any thread; it moves itself onto the dispatcher before it touches any control. A
 * static background loop, started by StartMessageBusEvents, receives bus messages, runs command
 * messages on the UI thread through ProcessMessages, and then refreshes this page if it is
 * current. The buttons and links execute routed commands against RoutedCommands.BoundWindow.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IntervalZero.RTX64.Control;
using RTX64MessageBusManaged;
using static IntervalZero.RTX64.Config.Product;
using MonitorState = IntervalZero.RTX64.Monitor.Subsystem.MonitorState;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// The start page: the subsystem's, the stack's and monitoring's state, the licensed products,
    /// and the tasks. It also takes the commands that other programs send over the message bus.
    /// </summary>
    public partial class Home : Page
    {
        /// <summary>
        /// The products that the licence search looks for, with the names shown.
        /// </summary>
        private static readonly (string Feature, string Name)[] Products =
        {
            ("RTX64", "Subsystem"),
            ("RTTCPIP", "RT-TCP/IP Stack")
        };

        /// <summary>
        /// StartMessageBusEvents sets this and StopMessageBusEvents clears it. The receive loop
        /// checks it before each receive, so a stop takes effect only after the receive in progress
        /// returns.
        /// </summary>
        private static bool _messageBusEvents;

        /// <summary>
        /// The licences last read; null reads them again.
        /// </summary>
        public static RT_LICENSE_INFO[] RtLics { get; set; }

        public Home()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns null when the label's content is not a string. The stack command handlers in
        /// RoutedCommands write "starting.", "stopping.", "started." or "stopped." here while the
        /// stack worker runs.
        /// </summary>
        public string StackState
        {
            get => StackCurrentStateLabel.Content as string;
            set => StackCurrentStateLabel.Content = value;
        }

        private void HomeLoaded(object sender, RoutedEventArgs e)
        {
            // Registering as the current page lets the message bus loop and the RoutedCommands
            // handlers reach this page through CurrentPage.
            RoutedCommands.CurrentPage = this;
            RoutedCommands.Html5HelpPage = "1001";
            // Fills all three state sections once, on the UI thread, before any change event
            // arrives.
            RegValueChanged(this, EventArgs.Empty);
            // Runs without being awaited, because the method is async void; the licence read
            // itself runs off the UI thread.
            UpdateLicensedProductsAsync();
        }

        /// <summary>
        /// Shows the state again after the subsystem's settings or state changed.
        /// </summary>
        public void RegValueChanged(object sender, EventArgs e)
        {
            // CheckAccess is false on any thread other than the page's dispatcher thread. Invoke
            // blocks the caller until the re-entered call has updated the controls, so no control
            // is touched from the wrong thread.
            if (!CheckAccess())
            {
                Dispatcher.Invoke(() => RegValueChanged(sender, e));
                return;
            }
            UpDateSubSystemState();
            UpDateStackState();
            UpdateMonitoringState();
        }

        public void UpDateSubSystemState()
        {
            // One command both starts and stops the subsystem; the parameter chooses which, with
            // null to start and "stop" to stop, as the click handlers below show.
            bool started = RoutedCommands.ControlSubsystem.StateEx == SubsystemState.Started;
            SubsystemCurrentStateLabel.Content = started ? "started." : "stopped.";
            // Start is enabled only while the subsystem is stopped and Stop only while it is
            // started, so at most one of the two is ever enabled.
            StartSubsystemButton.IsEnabled = !started && RoutedCommands.StartSubsystemCmd.CanExecute(null, this);
            StopSubsystemButton.IsEnabled = started && RoutedCommands.StartSubsystemCmd.CanExecute(null, this);
            RestartSubsystemButton.IsEnabled = RoutedCommands.RestartStartSubsystemCmd.CanExecute(null, this);
        }

        public void UpDateStackState()
        {
            // The whole stack section and its configure link are collapsed when the TCP/IP stack
            // is not installed; the link simply copies the panel's visibility.
            StackStackPanel.Visibility = Security.IsRttcpIpInstalled ? Visibility.Visible : Visibility.Collapsed;
            ConfigureStackLink.Visibility = StackStackPanel.Visibility;
            bool started = RoutedCommands.ConfigRtxNetwork.Started;
            StackState = started ? "started." : "stopped.";
            StartStackButton.IsEnabled = !started && RoutedCommands.StartStackCmd.CanExecute(null, this);
            // Asks CanExecute with the "stop" parameter, the same value StopStackClick executes
            // with, because the command's checks depend on whether it starts or stops.
            StopStackButton.IsEnabled = started && RoutedCommands.StartStackCmd.CanExecute("stop", this);
            RestartStackButton.IsEnabled = RoutedCommands.RestartStackCmd.CanExecute(null, this);
        }

        public void UpdateMonitoringState()
        {
            // Any state other than the three named ones, including unknown values, is shown as
            // "disabled.".
            switch (RoutedCommands.MonitorSubsystem.State)
            {
                case MonitorState.Started:
                    MonitoringCurrentStateLabel.Content = "started.";
                    break;
                case MonitorState.Paused:
                    MonitoringCurrentStateLabel.Content = "paused.";
                    break;
                case MonitorState.Enabled:
                    MonitoringCurrentStateLabel.Content = "enabled.";
                    break;
                default:
                    MonitoringCurrentStateLabel.Content = "disabled.";
                    break;
            }
        }

        /// <summary>
        /// Shows each product with the best of its licences.
        /// </summary>
        public async void UpdateLicensedProductsAsync()
        {
            // The licences are cached in the static RtLics, and setting it to null forces the next
            // call to read them again. GetLicenseInfo runs on a thread-pool thread, and the await
            // resumes on the UI thread before the list is touched.
            if (RtLics == null)
            {
                RtLics = await Task.Run(() => RoutedCommands.Product.GetLicenseInfo());
            }
            // The list is cleared first so that repeated calls replace the entries instead of
            // adding them again.
            LicensedProducts.Items.Clear();
            foreach (var product in Products)
            {
                // A negative index means that no licence for the feature was found.
                int best = BestLicense.PickBestLicense(product.Feature, RtLics, 0);
                // The status enum's name loses its common prefix and is lowercased, so a member
                // RT_FEATURE_LICENSE_STATUS_ABC would be shown as "Subsystem: abc".
                string status = best < 0 ? "not licensed" : RtLics[best].status.ToString().Replace("RT_FEATURE_LICENSE_STATUS_", "").ToLower();
                LicensedProducts.Items.Add($"{product.Name}: {status}");
            }
        }

        /// <summary>
        /// Takes the commands that the other programs send until StopMessageBusEvents.
        /// </summary>
        public static void StartMessageBusEvents()
        {
            // A second call while the loop runs returns at once, so at most one receive loop
            // exists.
            if (_messageBusEvents)
            {
                return;
            }
            _messageBusEvents = true;
            // The loop runs on a thread-pool thread because RtmbRecieve blocks until a message
            // arrives.
            Task.Run(() =>
            {
                while (_messageBusEvents)
                {
                    try
                    {
                        MessageBusAPIs.RtmbRecieve(new[] { 1, 2 }, out RTMB_MESSAGE_TYPE type, out int length, out byte[] data);
                        // Invoke is synchronous, so the next receive starts only after the command
                        // has been processed and the page refreshed on the UI thread.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Only command messages are decoded and run; any other message type
                            // still causes the refresh below.
                            if (type == RTMB_MESSAGE_TYPE.RTMB_MESSAGE_COMMAND)
                            {
                                // Only the first length bytes are decoded as ASCII, so any extra
                                // bytes in the buffer are ignored.
                                ProcessMessages.ProcessCommand(Encoding.ASCII.GetString(data, 0, length));
                            }
                            (RoutedCommands.CurrentPage as Home)?.RegValueChanged(null, EventArgs.Empty);
                        });
                    }
                    catch (Exception ex)
                    {
                        // An exception is written to the console and the loop carries on with the
                        // next receive while the flag stays set.
                        Console.WriteLine(ex);
                    }
                }
                // The bus is closed only after StopMessageBusEvents has cleared the flag and the
                // current receive has returned.
                MessageBusAPIs.RtmbClose();
            });
        }

        public static void StopMessageBusEvents()
        {
            // Only clears the flag; it does not wait for the loop to end or for the bus to close.
            _messageBusEvents = false;
        }

        private void StartSubsystemClick(object sender, RoutedEventArgs e)
        {
            // Each click executes its command with BoundWindow as the target, so the command
            // bindings on that window handle it. The CanExecute handlers in RoutedCommands accept
            // only a MainWindow sender.
            RoutedCommands.StartSubsystemCmd.Execute(null, RoutedCommands.BoundWindow);
        }

        private void StopSubsystemClick(object sender, RoutedEventArgs e)
        {
            // The "stop" parameter turns the start command into a stop.
            RoutedCommands.StartSubsystemCmd.Execute("stop", RoutedCommands.BoundWindow);
        }

        private void RestartSubsystemClick(object sender, RoutedEventArgs e)
        {
            RoutedCommands.RestartStartSubsystemCmd.Execute(null, RoutedCommands.BoundWindow);
        }

        private void StartStackClick(object sender, RoutedEventArgs e)
        {
            RoutedCommands.StartStackCmd.Execute(null, RoutedCommands.BoundWindow);
        }

        private void StopStackClick(object sender, RoutedEventArgs e)
        {
            // Stops the stack through the start command, the same way StopSubsystemClick stops the
            // subsystem.
            RoutedCommands.StartStackCmd.Execute("stop", RoutedCommands.BoundWindow);
        }

        private void RestartStackClick(object sender, RoutedEventArgs e)
        {
            RoutedCommands.RestartStackCmd.Execute(null, RoutedCommands.BoundWindow);
        }

        private void CreateAnalyzerReportClick(object sender, MouseButtonEventArgs e)
        {
            RoutedCommands.LaunchRtx64AnalyzerCmd.Execute(null, RoutedCommands.BoundWindow);
        }

        private void ActivateClick(object sender, MouseButtonEventArgs e)
        {
            RoutedCommands.LaunchActivationUtilityCmd.Execute(string.Empty, RoutedCommands.BoundWindow);
        }

        private void RestartComputerClick(object sender, MouseButtonEventArgs e)
        {
            RoutedCommands.RestartComputerCmd.Execute(null, RoutedCommands.BoundWindow);
        }
    }
}
