/*
 * Drives manual start and stop of monitoring from a page, reading state from the static
 * MainWindow.MonitorSubsystem and MainWindow.ControlSubsystem. Starting follows a fixed sequence:
 * it refuses if monitoring is already running, refuses unless the control subsystem is in RTAPI,
 * asks for confirmation and calls Enable when monitoring is UNINITIALIZED, and then calls Start.
 * Stopping acts only while monitoring is running, and afterwards it asks the main window to
 * refresh its status. UpdateUserInterface works out button availability, the front-page warning
 * and the trigger indicator from the same two states, and it runs when the page loads. Exceptions
 * from subsystem calls are caught and shown in message boxes rather than passed on.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using IntervalZero.RTX64;
using IntervalZero.RTX64.Monitor.Subsystem;

namespace Rtx64Monitor
{
    /// <summary>
    /// User control to start/stop monitoring.
    /// </summary>
    public partial class ManualStartStopPage : Page, IMonitorPage
    {
        /// <summary>
        /// Registers the new instance as MainWindow.CurrentPage, replacing whichever page was
        /// stored there before.
        /// </summary>
        public ManualStartStopPage()
        {
            this.InitializeComponent();

            // Set the CurrentPage for the MainWindow
            MainWindow.CurrentPage = this;
        }

        /// <summary>
        /// Handles the stop control; unless the monitor state is exactly MONITORING, it does
        /// nothing beyond an optional message.
        /// </summary>
        private void StopMouseUp(object sender, RoutedEventArgs e)
        {
            bool isMonitoring = (MainWindow.MonitorSubsystem.State == MonitorState.MONITORING);
            bool isEnabled = MainWindow.MonitorSubsystem.State == MonitorState.ENABLED;

            // Any state other than MONITORING, including ENABLED and UNINITIALIZED, is treated as
            // already stopped.
            if (!isMonitoring || isEnabled)
            {
                // The message is suppressed when the page has no parent, so a page with no parent
                // returns silently.
                if (Parent != null)
                {
                    // Inform the user that monitoring is not running (properly).
                    MessageBox.Show(MainWindow.WindowInstance,
                        $"Monitoring is already stopped.",
                        this.Title,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }
                return;
            }

            // A failed Stop is reported but does not skip the refresh below, so the window still
            // reflects whatever state the subsystem ended up in.
            try
            {
                MainWindow.MonitorSubsystem.Stop();
            }
            catch (Exception exception)
            {
                // Inform the user that monitoring stop failed.
                MessageBox.Show(MainWindow.WindowInstance,
                    $"Error stopping monitoring.\n{RTX64Exception.GetExtendedExceptionMessage(exception)}",
                    this.Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
            }

            MainWindow.WindowInstance.UpdateUserInterfaceStatus();
        }

        /// <summary>
        /// The checks run in order, and each failing check shows a message and returns before any
        /// subsystem call is made.
        /// </summary>
        private void StartMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (MainWindow.MonitorSubsystem.State == MonitorState.MONITORING)
            {
                // Inform the user that monitoring was already started.
                MessageBox.Show(MainWindow.WindowInstance,
                            $"Monitoring is already started.",
                            this.Title,
                            MessageBoxButton.OK,
                            MessageBoxImage.Hand);
                return;
            }

            // Monitoring can only be started while the control subsystem is in the RTAPI state.
            if (MainWindow.ControlSubsystem.State != IntervalZero.RTX64.Control.SubsystemState.RTAPI)
            {
                // Inform the user that the subsystem is not started.
                MessageBox.Show(MainWindow.WindowInstance,
                    $"The subsystem is not started.\r\n" +
                    $"\r\n" +
                    $"Please use the RTX64 Control Panel to start the subsystem.\r\n" +
                    $"\r\n" +
                    $"If you want monitoring to start when the subsystem starts \r\n" +
                    $"please use the auto start feature in the RTX64 Control Panel.",
                    this.Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return;
            }

            // Only an UNINITIALIZED monitor needs Enable; an ENABLED one goes straight to Start.
            if (MainWindow.MonitorSubsystem.State == MonitorState.UNINITIALIZED)
            {
                // Any answer other than Yes, including closing the box, leaves monitoring
                // untouched.
                if (MessageBox.Show(MainWindow.WindowInstance,
                    $"Monitoring is disabled.\r\n" +
                    $"Enabling monitoring may cause some non-determinism.\r\n" +
                    $"\r\n" +
                    $"Do you wish to enable monitoring?",
                    this.Title,
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Hand) != MessageBoxResult.Yes)
                {
                    return;
                }

                // Enable, just to ensure if can be started.
                try
                {
                    MainWindow.MonitorSubsystem.Enable();
                }
                catch (Exception exception)
                {
                    // Inform the user that enabling monitoring failed.
                    MessageBox.Show(MainWindow.WindowInstance,
                        $"Error enabling monitoring.\n{RTX64Exception.GetExtendedExceptionMessage(exception)}",
                        this.Title,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                    // If Enable throws, Start is not attempted.
                    return;
                }
            }

            try
            {
                MainWindow.MonitorSubsystem.Start();
            }
            catch (Exception exception)
            {
                // Inform the user that monitoring start failed.
                MessageBox.Show(MainWindow.WindowInstance,
                    $"Error starting monitoring.\n{RTX64Exception.GetExtendedExceptionMessage(exception)}",
                    this.Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return;
            }
            
        }

        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            UpdateUserInterface();
        }

        /// <summary>
        /// Recomputes the controls from the current subsystem states each time it is called and
        /// keeps no state of its own.
        /// </summary>
        public void UpdateUserInterface()
        {
            bool subsystemStarted = (MainWindow.ControlSubsystem.State == IntervalZero.RTX64.Control.SubsystemState.RTAPI);
            bool monitoringStarted = (MainWindow.MonitorSubsystem.State == MonitorState.MONITORING);
            bool monitoringEnabled = ((MainWindow.MonitorSubsystem.State == MonitorState.MONITORING) ||
                                      (MainWindow.MonitorSubsystem.State == MonitorState.ENABLED));

            // Update the user interface buttons.
            this.Start.IsEnabled = subsystemStarted && !monitoringStarted;
            // Start is available only while the subsystem is at RTAPI and monitoring is not
            // running; Stop is available only while the subsystem is at RTAPI and the state is
            // MONITORING.
            this.Stop.IsEnabled = subsystemStarted && monitoringEnabled && monitoringStarted;

            if (!subsystemStarted)
            {
                // If the direct assignment throws, for example when called off the page's thread,
                // the same assignment is retried through the page's Dispatcher.
                try
                {
                    this.FrontPageWarning.Visibility = Visibility.Visible;
                }
                catch
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        this.FrontPageWarning.Visibility = Visibility.Visible;
                    });
                }
            }
            else
            {
                try
                {
                    this.FrontPageWarning.Visibility = Visibility.Hidden;
                }
                catch
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        this.FrontPageWarning.Visibility = Visibility.Hidden;
                    });
                }

                // Trigger status is queried only when the subsystem is started; otherwise
                // TriggerStatus keeps its previous visibility.
                TriggerKinds[] triggerCustomEventIds = null;
                TriggerKinds[] legacyTriggerMfEventIds;
                triggerCustomEventIds = MainWindow.MonitorSubsystem.GetTriggersForCustomEvents();
                legacyTriggerMfEventIds = MainWindow.MonitorSubsystem.GetTriggers();

                // Counts the entries whose lowest bit is set; for example, values 2, 3 and 5 give
                // a count of 2.
                int legacyTriggerMfEventCount = legacyTriggerMfEventIds.Where(triggerEventId => (((long)triggerEventId & 1) == 1)).Count();
                int triggerCustomEventCount = triggerCustomEventIds.Where(triggerCustomEventId => (((long)triggerCustomEventId & 1) == 1)).Count();

                // The indicator is shown if either list has at least one such entry.
                if ((legacyTriggerMfEventCount != 0) || (triggerCustomEventCount != 0))
                {
                    this.TriggerStatus.Visibility = Visibility.Visible;
                }
                else
                {
                    this.TriggerStatus.Visibility = Visibility.Hidden;
                }
            }
        }

        private void PageSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps a 50-unit margin: a width of 300 gives a MaxWidth of 250, and a width of 50 or
            // less leaves MaxWidth unchanged so it never becomes zero or negative.
            if (this.ActualWidth > 50)
            {
                this.FrontPageWarning.MaxWidth = this.ActualWidth - 50;
            }
        }
    }
}
