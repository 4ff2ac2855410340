/*
 * Runs the manual monitoring page. It shows or hides warnings based on the control and monitor
 * subsystem states, and drives one routed command whose parameter "start", "stop" or "pause"
 * selects the action. CanExecute allows each action only from compatible monitor states and only
 * while no earlier run of the command is in progress. The executed handler marks the command
 * running, makes the subsystem call on a worker task, and clears the mark afterwards. Dialogs,
 * including the confirmation before enabling a disabled monitor, are shown through the UI
 * dispatcher.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using IntervalZero.RTX64;
using IntervalZero.RTX64.Control;
using IntervalZero.RTX64.Monitor;
using RTX64Monitor;
using MonitorSubsystem = IntervalZero.RTX64.Monitor.Subsystem;

namespace Rtx64Monitor
{
    /// <summary>
    /// Interaction logic for ManualStartStopPage.xaml
    /// </summary>
    public partial class ManualStartStopPage : Page, IMonitorPage
    {
        /// <summary>
        /// Maps a command parameter to the "-ing" verb used in the error message; a parameter with
        /// no entry leaves the verb null.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, string> ErrorStatusDict = new System.Collections.Generic.Dictionary<string, string>
        {{"start", "starting"}, {"stop", "stoping"}, {"pause", "pausing"}};

        /// <summary>
        /// A single command serves all three actions; the command parameter string picks which one
        /// runs and is lower-cased first, so case does not matter.
        /// </summary>
        public static readonly RoutedUICommand StartStopPauseMonitoringCmd = new RoutedUICommand(
            "StartStopPauseMonitoring", 
            "StartStopPauseMonitoringCmd", 
            typeof(ManualStartStopPage));

        #region constructor
        /// <summary>
        /// page constructor
        /// </summary>
        public ManualStartStopPage()
        {
            InitializeComponent();
            // Registers this instance as the window's current page as soon as it is constructed,
            // before it is loaded.
            MainWindow.CurrentPage = this;
        }
        #endregion

        #region function overrides

        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            UpdateUserInterface();
        }

        public void UpdateUserInterface()
        {
            bool isControlRunning = MainWindow.ControlSubsystem.State == SubsystemState.Started;
          
            RTX64Monitor.Extensions.InvalidateRoutedCommands();

            // The front-page warning is visible exactly when the control subsystem is not Started.
            FrontPageWarning.SafeSetProperty("Visibility", isControlRunning ? Visibility.Hidden : Visibility.Visible);

            // While control is not running, the trigger indicator is hidden and the monitor
            // subsystem is not queried.
            if (!isControlRunning)
            {
                TriggerStatus.SafeSetProperty("Visibility", Visibility.Hidden);
                return;
            }

            MonitorSubsystem.TriggerKinds[] triggersCustomEvents = MainWindow.MonitorSubsystem.GetTriggersForCustomEvents();
            MonitorSubsystem.TriggerKinds[] triggersMonitorEvents = MainWindow.MonitorSubsystem.GetTriggers();

            // Triggers count as set when any value in either array has its lowest bit set; for
            // example, a value of 3 counts and 2 does not. Two empty arrays give false.
            bool hasTriggers = triggersCustomEvents.Any(
                    triggerCustomEventId => 
                    ((long)triggerCustomEventId & 1L) != 0)
                || triggersMonitorEvents.Any(
                    triggerEventId => 
                    ((long)triggerEventId & 1L) != 0);

            var hasTriggersVisibility = hasTriggers ? Visibility.Visible : Visibility.Hidden;
            TriggerStatus.SafeSetProperty("Visibility", hasTriggersVisibility);
        }

        private void PageSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Keeps a 50-unit margin; at widths of 50 or less MaxWidth is left unchanged, so it is
            // never set to zero or below.
            if (ActualWidth > 50)
                FrontPageWarning.MaxWidth = ActualWidth - 50;
        }

        /// <summary>
        /// Starts from true, then disables the command when a run is already in progress, when the
        /// parameter is null, or when the parameter is not one of the three actions.
        /// </summary>
        private void StartStopPauseMonitoringCmd_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;

            if (e.Command.IsRunning())
            {
                e.CanExecute = false;
                return;
            }
            
            MonitorSubsystem.MonitorState state = MainWindow.MonitorSubsystem.State;

            // Checked before ToString is called on the parameter below.
            if (e.Parameter == null)
            {
                e.CanExecute = false;
                return;
            }

            switch (e.Parameter.ToString().ToLower())
            {

                case "start":
                    // Start is also allowed on a Paused monitor, which it resumes. From Disabled
                    // it also needs control Started, because executing it enables monitoring
                    // first. Other states disable it.
                    switch (state)
                    {
                        case MonitorSubsystem.MonitorState.Enabled:
                        case MonitorSubsystem.MonitorState.Paused:
                            e.CanExecute = true;
                            break;
                        case MonitorSubsystem.MonitorState.Disabled:
                            e.CanExecute = MainWindow.ControlSubsystem.State == SubsystemState.Started;
                            break;
                        default:
                            e.CanExecute = false;
                            break;
                    }

                    break;
                case "stop":
                    // Stop needs a Paused or Started monitor; pause needs Started.
                    e.CanExecute =
                        state == MonitorSubsystem.MonitorState.Paused
                        ||
                        state == MonitorSubsystem.MonitorState.Started;

                    break;
                case "pause":
                    e.CanExecute = state == MonitorSubsystem.MonitorState.Started;
                    break;
                default:
                    e.CanExecute = false;
                    break;

            }

        }

        /// <summary>
        /// The subsystem calls run on a thread-pool thread, so every dialog is shown through a
        /// dispatcher.
        /// </summary>
        private async void StartStopPauseMonitoringCmd_OnExecutedAsync(object sender, ExecutedRoutedEventArgs e)
        {
            // This is set before the task starts, so a second click finds the command running.
            e.Command.SetIsRunning(true, e.Parameter);

            await Task.Run(() =>
            {
                // The state is read on the worker when the command actually runs, not taken from
                // the earlier CanExecute check.
                MonitorSubsystem.MonitorState state = MainWindow.MonitorSubsystem.State;

                var parameter = e.Parameter.ToString().ToLower();
                try
                {
                    switch (parameter)
                    {
                        case "start":
                            // From Disabled, the user is asked for confirmation on the UI thread,
                            // and answering No changes nothing. An Enable failure gets its own
                            // message, and Start is then not attempted.
                            if (state == MonitorSubsystem.MonitorState.Disabled)
                            {
                                Dispatcher.Invoke(
                                    new Action(() =>
                                    {
                                        if (MessageBox.Show(
                                                MainWindow.WindowInstance,
                                                "Monitoring is disabled.\r\nEnabling monitoring may cause some non-determinism.\r\n\r\nDo you wish to enable monitoring until the subsystem is stopped?",
                                                Title,
                                                MessageBoxButton.YesNo,
                                                MessageBoxImage.Hand
                                                ) == MessageBoxResult.No)
                                        {
                                            return;
                                        }

                                        try
                                        {
                                            MainWindow.MonitorSubsystem.Enable();
                                        }
                                        catch (Exception ex)
                                        {
                                            MessageBox.Show(
                                                MainWindow.WindowInstance, string.Format("Error enabling monitoring.\n{0}",
                                                    RTX64Exception.GetExtendedExceptionMessage(ex)),
                                                Title,
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Hand
                                                );
                                            return;
                                        }


                                        // Runs inside the dispatcher call, on the UI thread, and
                                        // only after Enable succeeded.
                                        MainWindow.MonitorSubsystem.Start();

                                    }));
                            }
                            else
                            {
                                // Otherwise a Paused monitor is resumed, and a monitor in any
                                // other state is started.
                                if (state == MonitorSubsystem.MonitorState.Paused)
                                {
                                    MainWindow.MonitorSubsystem.Resume();
                                }
                                else
                                {
                                    MainWindow.MonitorSubsystem.Start();
                                }
                            }

                            break;
                        case "stop":
                            MainWindow.MonitorSubsystem.Stop();
                            break;
                        case "pause":
                            MainWindow.MonitorSubsystem.Pause();
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Handles any exception from the switch; the verb comes from ErrorStatusDict,
                    // so "pause" yields "Error pausing monitoring." followed by the extended
                    // message.
                    string verb;
                    ErrorStatusDict.TryGetValue(parameter, out verb);
                    MainWindow.WindowInstance.Dispatcher.Invoke(() => MessageBox.Show(MainWindow.WindowInstance,
                        "Error " + verb + " monitoring.\n" + RTX64Exception.GetExtendedExceptionMessage(ex), Title,
                        MessageBoxButton.OK, MessageBoxImage.Hand));
                }

                // Reached both after success and after a caught exception, so CanExecute allows
                // the command again either way.
                e.Command.SetIsRunning(false, e.Parameter);
            });
        }

        #endregion
    }
}
