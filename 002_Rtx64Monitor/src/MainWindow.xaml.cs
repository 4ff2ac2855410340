/*
 * Main window of the monitor utility, which shows whether the monitoring subsystem is enabled,
 * paused or started and hosts the pages that configure it. Subsystem objects are created lazily on
 * first access and shared through static properties, so every page sees the same instances. State
 * changes arrive from two background sources: a registry watcher on the RTX64 control key and a
 * message-bus receive loop. Both go through HandleMonitorStateChange, which compares the new
 * values with the last recorded ones and queues a UI refresh on the dispatcher only when something
 * changed. A named mutex keeps one instance running, and a second named mutex tells whether the
 * Control Panel is already open.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IntervalZero.RTX64;
using IntervalZero.RTX64.Config;
using IntervalZero.RTX64.Control;
using IntervalZero.RTX64.Monitor;
using IntervalZero.RTX64.Utility;
using Microsoft.Win32;
using RegistryMonitor;
using RTX64MessageBusManaged;
using RTX64Monitor;
using RTX64Monitor.Properties;
using IWin32Window = System.Windows.Forms.IWin32Window;
using Subsystem = IntervalZero.RTX64.Monitor.Subsystem;

namespace Rtx64Monitor
{
    public partial class MainWindow
    {
        /// <summary>
        /// Serializes UpdateUserInterface, which can be entered from the UI thread directly or
        /// through dispatcher callbacks queued by background threads.
        /// </summary>
        private static readonly object UpdateUserInterfaceLockObject = new object();
        /// <summary>
        /// Serializes HandleMonitorStateChange, which runs on both the registry watcher's thread
        /// and the message-bus loop's thread while it reads and writes the last-seen state.
        /// </summary>
        private static readonly object RegisteryMonitorStateLock = new object();
        private static readonly object RegisteryMonitorCallBackLock = new object();
        /// <summary>
        /// Guards the message-bus loop: set before the loop starts, so a second call to
        /// StartMessageBusEventsAsync returns at once, and the loop exits when it is cleared.
        /// </summary>
        private static bool _enableMessageBusEvents;
        /// <summary>
        /// Assigned at the end of the constructor; the unhandled-exception handler and the
        /// message-bus error path use it as dialog owner and dispatcher.
        /// </summary>
        public static MainWindow WindowInstance { get; private set; }

        public const double WindowSizeOffset = 218; //ht in pixels

        /// <summary>
        /// The page currently shown in the frame; UpdateCurrentPage and HandleMonitorStateChange
        /// forward refreshes to it.
        /// </summary>
        public static Page CurrentPage { get; set; }

        private static IntervalZero.RTX64.Config.Subsystem _configSubsystem;

        public static IntervalZero.RTX64.Config.Subsystem ConfigSubsystem
        {
            get { return _configSubsystem ?? (_configSubsystem = new IntervalZero.RTX64.Config.Subsystem()); }
        }

        private static Product _product;

        public static Product Product
        {
            get { return _product ?? (_product = new Product()); }
        }

        private static IntervalZero.RTX64.Control.Subsystem _controlSubSystem;
        public static IntervalZero.RTX64.Control.Subsystem ControlSubsystem => _controlSubSystem ?? (_controlSubSystem = new IntervalZero.RTX64.Control.Subsystem());

        public static uint StackId { get; set; }

        private static Network _configRtxNetwork;

        public static Network ConfigRtxNetwork
        {
            // The network is built with the StackId value at the moment of first access, so a
            // later change to StackId has no effect unless the setter replaces the instance.
            get { return _configRtxNetwork ?? (_configRtxNetwork = new Network(StackId)); }
            set { _configRtxNetwork = value; }
        }

        private static Device _configDevice;

        public static Device ConfigDevice
        {
            get { return _configDevice ?? (_configDevice = new Device()); }
        }

        private RegistryMonitor.RegistryMonitor RegistryMonitorStatus { get; set; }

        /// <summary>
        /// Last MonitorState value read from the registry; HandleMonitorStateChange compares
        /// against it to skip refreshes when nothing changed.
        /// </summary>
        private uint LastMonitorStatus { get; set; }
        private IntervalZero.RTX64.Control.SubsystemState LastSubsystemState { get; set; }

        private static Subsystem _monitorSubsystem;

        public static Subsystem MonitorSubsystem =>
            _monitorSubsystem ?? (_monitorSubsystem = new Subsystem());

        private const string MutextName = "RTX64CMonitorMutex";
        internal static Mutex SingleInstanceMutex;

        /// <summary>
        /// Sets up exception handling and the message-bus loop before checking for another running
        /// instance, so the loop is already started when the mutex check runs.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            AttachUnhandledExceptions();
            StartMessageBusEventsAsync();
            try
            {
                SingleInstanceMutex = new Mutex(false, MutextName);
                // A zero timeout makes this a test: false means another process already owns the
                // single-instance mutex.
                if (!SingleInstanceMutex.WaitOne(0))
                {
                    throw new Exception("Failed get mutex");
                }
            }
            catch (Exception)
            {
                try
                {
                    // Brings the already running window, found by this window's title, to the
                    // front before this process ends.
                    BringToFront(Title);
                    Process.GetCurrentProcess().Kill();
                }
                catch (Exception)
                {
                    //do nothing, process may have already been closed.
                }
                Close();
            }

            WindowInstance = this;
        }

        private void MonitorStatusLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Example: a registry value of 0 stores 0xFFFFFFFF, so the first
                // HandleMonitorStateChange sees a difference and performs the initial refresh.
                LastMonitorStatus =
                    ~Convert.ToUInt32(RTX64Registry.ReadRegistry(Registry.LocalMachine,
                        "SYSTEM\\CurrentControlSet\\Control\\RTX64",
                        "MonitorState")); //change queried bits to 0xFF to correct for initial value being 0.
            }
            catch (Exception)
            {
                // The handler reads 0 when the registry read fails, so this value still differs
                // and forces the first refresh.
                LastMonitorStatus = 0xFFFFFFFF;
            }

            // The watcher must be running before the first state check so no change made between
            // the two calls is lost.
            RegisterMonitorStateChangeCallBack();
            HandleMonitorStateChange();
        }

        /// <summary>
        /// Builds the status text from the monitoring subsystem state and refreshes the current
        /// page. The lock keeps a refresh from the dispatcher and one from F5 or page loading from
        /// overlapping.
        /// </summary>
        public void UpdateUserInterface()
        {
            lock (UpdateUserInterfaceLockObject)
            {
                var configureStatus = ControlSubsystem.State == SubsystemState.Started;
                var started = MonitorSubsystem.State == Subsystem.MonitorState.Started;
                var enabled = (MonitorSubsystem.State == Subsystem.MonitorState.Started ||
                               MonitorSubsystem.State == Subsystem.MonitorState.Enabled);
                var paused = MonitorSubsystem.State == Subsystem.MonitorState.Paused;

                // The status panel is shown only while the control subsystem is started; otherwise
                // it is hidden but keeps its layout space.
                StatusStackPanel.Visibility =
                    configureStatus ? Visibility.Visible : Visibility.Hidden;

                var textBlock = new TextBlock();

                if (started)
                {
                    // Each session is a subfolder of the monitor log folder; the latest one is
                    // named in the status line.
                    var monitoringFolder = new DirectoryInfo(MonitorSubsystem.LogFolder);
                    DirectoryInfo[] directories;
                    try
                    {
                        directories = monitoringFolder.GetDirectories("*", SearchOption.TopDirectoryOnly);
                    }
                    catch (Exception ex)
                    {
                        // On failure the page is still refreshed and the status text keeps its
                        // previous content.
                        MessageBox.Show(this,
                            $"Error getting monitoring folder {MonitorSubsystem.LogFolder}\n{GetExtendedExceptionMessage(ex)}",
                            Title,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                        UpdateCurrentPage();
                        return;
                    }

                    // The pattern matches any character followed by a letter or comma, so only
                    // names with no letter or comma after their first character are kept. Example:
                    // "0012" is kept, "log1" is dropped.
                    var dirNames =
                        directories.Select(
                            directoryInfo => directoryInfo.Name).Where(x => !Regex.IsMatch(x.ToString(), ".[a-z,A-Z]")).ToList();

                    if (dirNames.Count > 0)
                    {
                        // Sorting puts the greatest name last, which is taken as the most recent
                        // session; if no folder survives the filter the status text is not
                        // changed.
                        dirNames.Sort();
                        var lastFolder = dirNames[dirNames.Count - 1]; // most recent session

                        textBlock.Text =
                            $"Started session {lastFolder}";
                        MonitorStatus.Content = textBlock;
                    }

                    if (MonitorSubsystem.State == Subsystem.MonitorState.Started)
                    {
                        // While monitoring is started, triggers are cleared: on the trigger page
                        // through its TriggerEvents property, elsewhere directly on the subsystem.
                        var triggerEventsPage = CurrentPage as TriggerEventsPage;

                        if (triggerEventsPage != null)
                        {
                            var page = triggerEventsPage;

                            if (page.TriggerEvents)
                            {
                                page.TriggerEvents = false;
                            }
                        }
                        else
                        {
                            MonitorSubsystem.ResetAllTriggers();
                            // A new array of MaxCustomEventId elements holds only the enum's
                            // default value, so each custom event gets that trigger kind.
                            MonitorSubsystem.ResetTriggersForCustomEvents(new Subsystem.TriggerKinds[TriggerEventsPage.MaxCustomEventId]); //Reset
                        }
                    }

                    UpdateCurrentPage();
                }
                else
                {
                    // Started was ruled out above, so "Enabled" here means the Enabled state.
                    // Example: Paused gives enabled false and paused true, showing "Paused"; any
                    // other state shows "Disabled".
                    textBlock.Text = $"{(enabled ? "Enabled" : paused ? "Paused" : "Disabled")}";
                    MonitorStatus.Content = textBlock;
                    UpdateCurrentPage();
                    CurrentPage?.InvalidateVisual();
                }
            }
        }

        /// <summary>
        /// Pages that implement IMonitorPage refresh themselves; any other page is left untouched.
        /// </summary>
        private static void UpdateCurrentPage()
        {
            var monitorPage = CurrentPage as IMonitorPage;
            monitorPage?.UpdateUserInterface();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            if (Settings.Default.EventTriggerValues == null)
            {
                Settings.Default.EventTriggerValues = new StringCollection();
            }

            // Pads the saved trigger list to 107 entries with the None trigger kind, keeping
            // existing values; a longer list is left as it is.
            for (var i = Settings.Default.EventTriggerValues.Count; i < 107; i++)
            {
                Settings.Default.EventTriggerValues.Add($"{Subsystem.TriggerKinds.None}");
            }

            // The custom event list is filled with MaxCustomEventId "false" entries only when it
            // is missing, not when it exists but is shorter.
            if (Settings.Default.CustumEventDataList == null)
            {
                Settings.Default.CustumEventDataList = new StringCollection();
                for (var i = 0; i < TriggerEventsPage.MaxCustomEventId; i++)
                {
                    Settings.Default.CustumEventDataList.Add("false");
                }
            }

            UpdateUserInterface();
        }

        private void EnableNavigation()
        {
            foreach (var obj in NavigationStackPanel.Children)
                ((UIElement)obj).IsEnabled = true;
        }

        /// <summary>
        /// Re-enables every navigation element and then disables the one just clicked, so the
        /// button for the current page cannot be clicked again.
        /// </summary>
        private void SetCurrentNavigationElement(object element)
        {
            EnableNavigation();
            if (element is UIElement uIElement)
                uIElement.IsEnabled = false;
        }

        /// <summary>
        /// Builds the text shown in error dialogs. Access-denied errors, checked case-insensitively
        /// on the innermost exception, give only that message plus a group-membership hint.
        /// Anything else lists the outer message and then each inner message, separated by blank
        /// lines. Example: outer "A" wrapping "B" gives "A", an empty line, then "B".
        /// </summary>
        public static string GetExtendedExceptionMessage(Exception ex)
        {
            var extendedExceptionMessage = new StringBuilder();
            var baseException = ex.GetBaseException();
            var innerMessage = baseException.Message.ToLower();
            if (innerMessage.Contains("access is denied")
                || innerMessage.Contains("access is not allowed")
                || (innerMessage.StartsWith("access to ") && innerMessage.EndsWith("is denied.")))
            {
                extendedExceptionMessage.AppendLine(baseException.Message);
                extendedExceptionMessage.AppendLine();
                extendedExceptionMessage.AppendLine("Please check your RTX64 group membership.");
                return extendedExceptionMessage.ToString();
            }

            extendedExceptionMessage.AppendLine(ex.Message);
            while (ex.InnerException != null)
            {
                ex = ex.InnerException;
                extendedExceptionMessage.AppendLine();
                extendedExceptionMessage.AppendLine(ex.Message);
            }

            return extendedExceptionMessage.ToString();
        }

        public static void AttachUnhandledExceptions()
        {
            // The handler runs the dialog on the main window's dispatcher, so it needs
            // WindowInstance to be set when an exception reaches it.
            Application.Current.DispatcherUnhandledException += (sender, args) =>
            {
                var owner = WindowInstance;
                owner.Dispatcher.Invoke(() =>
                {
                    bool? restart = new ExceptionDialog
                    {
                        Owner = owner,
                        DialogTitleText = owner.Title,
                        Message = @"An unexpected error has occurred.",
                        ErrorType = MessageBoxImage.Warning,
                        AdditionalText =
                            $"It is recommended that you close and reopen the {"RTX64 3.7"}" +
                            $" Monitor Utility.\n\nClick Yes to close or No to continue.",
                        ExceptionToDisplay = args.Exception
                    }.ShowDialog();

                    // The exception is marked handled whatever the answer, so choosing No keeps
                    // the application running.
                    args.Handled = true;
                    if (restart != null && (bool)restart)
                    {
                        Application.Current.Shutdown();
                    }
                });
            };
        }

        private const string ControlPanelMutextName = "RTX64ControlPanelMutex";
        private const string HelpTopicId = "1016";

        /// <summary>
        /// Another process holds the Control Panel's named mutex while it runs. If a zero-timeout
        /// wait fails, the mutex is held elsewhere and true is returned; if the wait succeeds,
        /// nobody holds it, so it is released at once and false is returned.
        /// </summary>
        private static bool IsControlPanelRunning()
        {
            bool handleExisted;
            var hasHandle = false;
            using (var mutex = new Mutex(false, ControlPanelMutextName))
            {
                try
                {
                    if (!mutex.WaitOne(0))
                    {
                        handleExisted = true;
                    }
                    else
                    {
                        handleExisted = false;
                        hasHandle = true;
                    }
                }
                finally
                {
                    if (hasHandle)
                    {
                        mutex.ReleaseMutex();
                    }
                }
            }

            return handleExisted;
        }

        /// <summary>
        /// Asks the running Control Panel over the message bus to show the given page, then raises
        /// its window, which is found by its title.
        /// </summary>
        private void OpenControlPanelPage(string page)
        {
            var commandStr = Utility.FormatCplCommand("NavigateToPageCmd", page, true);
            var commandBytes = Encoding.ASCII.GetBytes(commandStr);
            MessageBusAPIs.RtmbSend(100001,
                RTMB_MESSAGE_TYPE.RTMB_MESSAGE_COMMAND, commandBytes,
                false);
            Dispatcher.Invoke(() => { BringToFront($"{"RTX64 3.7"} Control Panel"); });
        }

        /// <summary>
        /// Starts a new Control Panel process on a background worker, passing the page as a
        /// navigation argument; a start failure is shown on the UI thread.
        /// </summary>
        private void LaunchControlPanel(string page)
        {
            //Goal to open Control Panel on a different thread, no need for GUI updates
            using (var bw = new BackgroundWorker())
            {
                bw.DoWork += delegate
                {
                    var launcher = new Process();
                    launcher.EnableRaisingEvents = true;
                    // The environment value is joined directly to "bin\\", so it must end with a
                    // path separator.
                    launcher.StartInfo.FileName =
                        $"{Environment.GetEnvironmentVariable("RTX64Dir")}bin\\RTX64ControlPanel.exe";
                    launcher.StartInfo.Arguments = $"NavigateToPageCmd {page}";
                    launcher.StartInfo.UseShellExecute = false;
                    launcher.StartInfo.CreateNoWindow = true;
                    using (var proc = launcher)
                    {
                        try
                        {
                            proc.Start();
                        }
                        catch (Exception launchex)
                        {
                            Dispatcher.Invoke(() =>
                            {
                                MessageBox.Show(this,
                                    $"Error opening {"RTX64 3.7"} Control Panel\n{GetExtendedExceptionMessage(launchex)}",
                                    Title,
                                    MessageBoxButton.OK, MessageBoxImage.Error);
                            });
                        }
                    }
                };
                // Runs whether or not the start succeeded; BringToFront returns quietly if no
                // window with that title exists yet.
                bw.RunWorkerCompleted += delegate
                {
                    //Bring the Control Panel to the front
                    BringToFront($"{"RTX64 3.7"} Control Panel");
                };
                bw.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Chooses between messaging a running Control Panel and launching a new one, based on the
        /// named mutex check.
        /// </summary>
        private void OpenControlPanelToPageMonitoringSettingsPage(object sender, RoutedEventArgs e)
        {
            if (IsControlPanelRunning())
            {
                OpenControlPanelPage("MonitorSettings.xaml");
            }
            else
            {
                LaunchControlPanel("MonitorSettings.xaml");
            }
        }

        /// <summary>
        /// Reads MonitorState and the control subsystem state and stops when both match the last
        /// recorded values. Otherwise it records them and queues a refresh of commands, status and
        /// current page on the dispatcher. Called from the registry watcher, the message-bus loop
        /// and once at load.
        /// </summary>
        private void HandleMonitorStateChange()
        {
            lock (RegisteryMonitorStateLock)
            {
                uint ctrlState;
                try
                {
                    ctrlState =
                        Convert.ToUInt32(RTX64Registry.ReadRegistry(Registry.LocalMachine,
                            "SYSTEM\\CurrentControlSet\\Control\\RTX64",
                            "MonitorState"));
                }
                catch (Exception)
                {
                    // A failed read counts as state 0, which still triggers a refresh if the last
                    // value was non-zero.
                    ctrlState = 0;
                }

                if (LastMonitorStatus == ctrlState && LastSubsystemState == ControlSubsystem.State)
                {
                    return;
                }

                LastMonitorStatus = ctrlState;
                LastSubsystemState = ControlSubsystem.State;
                // BeginInvoke queues the refresh without blocking the background thread that is
                // holding the lock.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    Extensions.InvalidateRoutedCommands();
                    SafeUpdateStatus();
                    if (CurrentPage != null)
                    {
                        CurrentPage.InvalidateVisual();
                        // Calls UpdateUserInterface on the page by name, so pages that do not
                        // implement IMonitorPage are refreshed as well.
                        CurrentPage.ExecuteMethod("UpdateUserInterface");
                    }
                }));
            }
        }

        private void RegisterMonitorStateChangeCallBack()
        {
            lock (RegisteryMonitorCallBackLock)
            {
                // Records the current subsystem state before watching starts, so the first
                // comparison has a baseline.
                LastSubsystemState = ControlSubsystem.State;
                RegistryMonitorStatus =
                    new RegistryMonitor.RegistryMonitor(
                        @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\RTX64");
                RegistryMonitorStatus.RegChanged += (sender, args) => HandleMonitorStateChange();
                // A watcher error only refreshes the display; the watcher is not restarted here.
                RegistryMonitorStatus.Error += (sender, args) => SafeUpdateStatus();
                RegistryMonitorStatus.Start();
            }
        }

        /// <summary>
        /// UpdateUserInterface touches controls, so calls from other threads are queued to the
        /// dispatcher instead of run directly.
        /// </summary>
        private void SafeUpdateStatus()
        {
            if (Dispatcher.CheckAccess()) //Test if we are on the UI thread
            {
                UpdateUserInterface();
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(UpdateUserInterface));
            }
        }

        private void WindowClosing(object sender, CancelEventArgs e)
        {
            // Saves the trigger settings padded in WindowLoaded, stops the registry watcher and
            // gives up the single-instance mutex.
            Settings.Default.Save();
            RegistryMonitorStatus?.Stop();
            SingleInstanceMutex?.ReleaseMutex();
        }

        /// <summary>
        /// Finds a top-level window by exact title and activates it; when no window matches,
        /// nothing happens.
        /// </summary>
        private static void BringToFront(string title)
        {
            var handle = NativeMethods.FindWindow(null, title);
            if (handle == IntPtr.Zero)
            {
                return;
            }

            NativeMethods.SetForegroundWindow(handle);
        }

        /// <summary>
        /// Runs a receive loop on a background task until the static flag is cleared, then closes
        /// the message-bus channel. The await lets the constructor continue without waiting for the
        /// loop to end.
        /// </summary>
        public async void StartMessageBusEventsAsync()
        {
            if (_enableMessageBusEvents)
            {
                return;
            }

            _enableMessageBusEvents = true;
            await Task.Factory.StartNew(() =>
            {
                while (_enableMessageBusEvents)
                {
                    try
                    {
                        RTMB_MESSAGE_TYPE type;
                        int length;
                        byte[] data;
                        //Note no filter currently, command and subsystem event types are used in here
                        MessageBusAPIs.RtmbRecieve(new[] { 1, 2 },
                            out type, out length, out data);
                        // Command payloads are decoded to text but lead to no action, and status
                        // messages are ignored; any other type is written to the console.
                        switch (type)
                        {
                            case RTMB_MESSAGE_TYPE.RTMB_MESSAGE_COMMAND:
                                //Message only has string data in payload
                                var commandStr = new string(Encoding.ASCII.GetChars(data));
                                break;
                            case RTMB_MESSAGE_TYPE.RTMB_MESSAGE_SUBSYSTEM_EVENT:
                                var subsystemEvent = MessageBusAPIs.ByteArrayToSubsystemEventMessage(data);

                                switch ((RTMB_SUBSYSTEM_EVENT)subsystemEvent.SubsystemEvent)
                                {
                                    // Start, stop, pause and resume all lead to the same state
                                    // check, which reads the current values and does not rely on
                                    // the event's details.
                                    case RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_START:
                                    case RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_STOP:
                                        HandleMonitorStateChange();
                                        break;
                                    case RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_PAUSE:
                                    case RTMB_SUBSYSTEM_EVENT.RTMB_SUBSYSTEM_RESUME:
                                        HandleMonitorStateChange();
                                        break;
                                    default:
                                        break;
                                }

                                break;
                            case RTMB_MESSAGE_TYPE.RTMB_MESSAGE_STATUS:
                                break;
                            default:
                                Console.WriteLine($@"Unknown type of: {type}");
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A receive failure is reported on the window's thread, and then the loop
                        // keeps receiving.
                        WindowInstance.Dispatcher.Invoke(() => MessageBox.Show(WindowInstance,
                            $"Error receiving messagebus message.\n{ex.Message}",
                            "RTX64 Monitor Utility",
                            MessageBoxButton.OK, MessageBoxImage.Error));
                    }
                }

                //Close Channel
                MessageBusAPIs.RtmbClose();
            });
        }

        /// <summary>
        /// Opens the help topic on a thread-pool thread so the UI stays responsive while the help
        /// viewer starts.
        /// </summary>
        private static async Task LaunchHelp()
        {
            await Task.Run(() => { return Utility.OpenHelpTopic(HelpTopicId); });
        }

        public async void HelpMouseUpAsync(object sender, MouseButtonEventArgs e)
        {
            await LaunchHelp();
        }

        /// <summary>
        /// Each navigation handler does nothing when the target page is already shown; otherwise it
        /// points the frame at the page's XAML resource and disables the clicked element.
        /// </summary>
        private void NavigateToManualStartStopPagePreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (CurrentPage is ManualStartStopPage)
            {
                return;
            }

            CurrentPageFrame.Source =
                new Uri(@"/RTX64Monitor;component/ManualStartStopPage.xaml", UriKind.RelativeOrAbsolute);
            SetCurrentNavigationElement(sender);
        }

        private void NavigateToCollectionEventsPagePreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (CurrentPage is CollectionEventsPage)
            {
                return;
            }

            CurrentPageFrame.Source =
                new Uri(@"/RTX64Monitor;component/CollectionEventsPage.xaml", UriKind.RelativeOrAbsolute);
            SetCurrentNavigationElement(sender);
        }

        private void NavigateToTriggerEventsPagePreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (CurrentPage is TriggerEventsPage)
            {
                return;
            }

            CurrentPageFrame.Source =
                new Uri(@"/RTX64Monitor;component/TriggerEventsPage.xaml", UriKind.RelativeOrAbsolute);
            SetCurrentNavigationElement(sender);
        }

        private void NavigateToManageSessionLogsPagePreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (CurrentPage is ManageSessionLogsPage)
            {
                return;
            }

            CurrentPageFrame.Source =
                new Uri(@"/RTX64Monitor;component/ManageSessionLogsPage.xaml", UriKind.RelativeOrAbsolute);
            SetCurrentNavigationElement(sender);
        }

        /// <summary>
        /// Pages refresh themselves on resize through IMonitorPage.
        /// </summary>
        private void WindowSizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateCurrentPage();
        }

        /// <summary>
        /// F1 opens help and F5 forces a full status refresh; all other keys stay unhandled so
        /// controls still get them.
        /// </summary>
        private async void WindowPreviewKeyUp(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.F1:
                    await LaunchHelp();
                    e.Handled = true;
                    break;
                case Key.F5:
                    InvalidateVisual();
                    UpdateUserInterface();
                    e.Handled = true;
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }
    }

    /// <summary>
    /// Wraps a raw window handle as a Windows Forms IWin32Window so that handle can be passed where
    /// that interface is expected as an owner.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }

    /// <summary>
    /// Pages that implement this are refreshed by the main window on state changes and resizes.
    /// </summary>
    public interface IMonitorPage
    {
        void UpdateUserInterface();
    }
}
