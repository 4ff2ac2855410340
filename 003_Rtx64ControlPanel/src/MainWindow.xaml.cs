using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using RegistryMonitor;
using Rtx64ControlPanel.Properties;
using IZ = IntervalZero.RTX64.Config;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Orientation = System.Windows.Controls.Orientation;
using TextBlock = System.Windows.Controls.TextBlock;
using Timer = System.Timers.Timer;

namespace Rtx64ControlPanel
{
    /// <summary>
    ///     The main window of the RTX64 application.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        ///     The name of the mutex for this particular application on this system.
        /// </summary>
        private const string MutextName = "RTX64ControlPanelMutex";

        /// <summary>
        ///     The single instance mutex for this particular RTX64 control manager.
        /// </summary>
        internal static Mutex SingleInstanceMutex;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainWindow"/> class.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // BringToFront searches for a window by this exact title, so a second instance only
            // finds the first while both build the same string.
            Title = string.Format("{0} Control Panel", "RTX64 3.7");
            try
            {
                SingleInstanceMutex = new Mutex(false, MutextName);
                // WaitOne(0) tries once without blocking. It returns false at once when another
                // instance already owns the mutex.
                if (!SingleInstanceMutex.WaitOne(0))
                {
                    // Throwing sends control to the catch block, which brings the running instance
                    // forward and ends this process.
                    throw new Exception("Failed get mutex");
                }

                MonitorRestartStatus();
                RoutedCommands.RegisterForUsbEvents();
                RoutedCommands.RegisterForServiceEvents();
                RoutedCommands.RegisterForNetworkConnectivity();
                RoutedCommands.RegisterForRegistryChanges();
                // The watcher stays disabled until its path, filter and handlers are all set
                // below.
                var fileSystemWatcher = new FileSystemWatcher { EnableRaisingEvents = false };
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "IntervalZero");
                DirectoryInfo directoryInfo = null;
                if (!Directory.Exists(path))
                {
                    var failure = false;
                    try
                    {
                        directoryInfo = Directory.CreateDirectory(path);
                    }
                    catch
                    {
                        failure = true;
                    }
                    // directoryInfo is non-null only when CreateDirectory succeeded. The failure
                    // test short-circuits before it is read.
                    if (!failure && directoryInfo.Exists)
                    {
                        fileSystemWatcher.Path = path;
                    }
                }
                else
                {
                    fileSystemWatcher.Path = path;
                }

                // Only *.lic files directly in the folder are watched, not subfolders.
                fileSystemWatcher.Filter = "*.lic";
                // All four change kinds share one handler, because any of them can change the
                // licences Home shows.
                fileSystemWatcher.Changed += _licenseFileSystemWatcher_Changed;
                fileSystemWatcher.Created += _licenseFileSystemWatcher_Changed;
                fileSystemWatcher.Deleted += _licenseFileSystemWatcher_Changed;
                fileSystemWatcher.Renamed += _licenseFileSystemWatcher_Changed;
                fileSystemWatcher.EnableRaisingEvents = true;
            }
            catch (Exception)
            {
                try
                {
                    // This window has no native handle yet, so FindWindow can only match the other
                    // instance's window with the identical title.
                    BringToFront(Title);
                    // Kill ends the process at once. Close is reached only if Kill itself throws.
                    System.Diagnostics.Process.GetCurrentProcess().Kill();
                }
                catch (Exception)
                {
                }

                Close();
            }
        }

        /// <summary>
        /// Handles the <see cref="E:Changed" /> event of the _licenseFileSystemWatcher control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="FileSystemEventArgs" /> instance containing the event data.</param>
        private void _licenseFileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            if (RoutedCommands.CurrentPage is Home)
            {
                // FileSystemWatcher raises events on a worker thread, so the page is touched
                // through the dispatcher. Only the Home page reacts to licence changes.
                PageFrame.Dispatcher.Invoke(() =>
                                            {
                                                Home.RtLics = null;
                                                PageFrame.Refresh();
                                            });
            }
        }

        /// <summary>
        ///     Advances the focus.
        /// </summary>
        /// <summary>
        /// The main window that the commands are bound to.
        /// </summary>
        public static MainWindow This => RoutedCommands.BoundWindow;

        public static void AdvanceFocus()
        {
            // Does nothing until BoundWindow has been set. Otherwise it moves focus to the first
            // focusable element.
            RoutedCommands.BoundWindow?.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
        }

        /// <summary>
        /// Brings to front.
        /// </summary>
        /// <param name="title">The title.</param>
        private static void BringToFront(string title)
        {
            IntPtr handle = NativeMethods.FindWindow(null, title);

            if (handle == IntPtr.Zero)
            {
                return;
            }

            NativeMethods.SetForegroundWindow(handle);
            // Restore un-minimizes the window if it was minimized.
            NativeMethods.ShowWindow(handle, NativeMethods.ShowWindowCommands.Restore);
        }

        /// <summary>
        ///     Handles the Loaded event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            Glass.ExtendGlassFrame(this);
            RoutedCommands.BindCommandsToWindow(this);
            RoutedCommands.AttachUnhandledExceptions();
            Home.StartMessageBusEvents();
            // The start page, then the page that the command line names, as the monitor asks
            // with "NavigateToPageCmd MonitorSettings.xaml".
            PageFrame.Navigate(new Uri("/Rtx64ControlPanel;component/Home.xaml", UriKind.Relative));
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length > 2)
            {
                ProcessMessages.ProcessCommand(IntervalZero.RTX64.Utility.Utility.FormatCplCommand(args[1], args[2], true));
            }
            // Shrinks and moves the 1000 x 700 window only when it exceeds the work area. For
            // example, on a 1280 x 680 work area it becomes 1000 x 680, placed at the work area's
            // top-left corner.
            if (this.Height > SystemParameters.WorkArea.Height || this.Width > SystemParameters.WorkArea.Width)
            {
                this.Left = SystemParameters.WorkArea.Left;
                this.Top = SystemParameters.WorkArea.Top;
                this.Height = Math.Min(this.Height, SystemParameters.WorkArea.Height);
                this.Width = Math.Min(this.Width, SystemParameters.WorkArea.Width);
            }
        }

        /// <summary>
        ///     Handles the KeyDown event of the MainWindow1 control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs" /> instance containing the event data.</param>
        private void MainWindow1KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = false;
            switch (e.Key)
            {
                case Key.Escape:
                    {
                        ClearSearch();
                        e.Handled = true;
                        break;
                    }
                case Key.F1:
                    {
                        Cursor = Cursors.Wait;
                        RoutedCommands.OpenHelpCmd.Execute("", RoutedCommands.BoundWindow);
                        Cursor = Cursors.Arrow;
                        e.Handled = true;
                        break;
                    }
                case Key.F5:
                    {
                        Cursor = Cursors.Wait;
                        // Clears the cached network configuration and licences before refreshing,
                        // then re-evaluates the banner and every command's CanExecute.
                        RoutedCommands.ConfigRtxNetwork = null;
                        Home.RtLics = null;
                        PageFrame.Refresh();
                        Cursor = Cursors.Arrow;
                        e.Handled = true;
                        UpdateRestartStatus();
                        CommandManager.InvalidateRequerySuggested();
                        break;
                    }
                case Key.F:
                    {
                        // Either Ctrl key with F focuses the search box.
                        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            SearchTextBox.Focus();
                            e.Handled = true;
                        }
                        break;
                    }
            }
        }

        /// <summary>
        ///     Handles the TextChanged event of the SearchTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.TextChangedEventArgs" /> instance containing the event data.</param>
        private void SearchTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            BuildMenu();
        }

        /// <summary>
        ///     Gets or sets the search count.
        /// </summary>
        /// <value>The search count.</value>
        private int SearchCount { get; set; }

        /// <summary>
        ///     Builds the menu.
        /// </summary>
        private void BuildMenu()
        {
            // Items are cleared before any early return, so stale results never stay visible.
            SearchMenu.Items.Clear();

            if (SearchTextBox == null)
            {
                return;
            }

            string searchText = SearchTextBox.Text;
            if (string.IsNullOrEmpty(searchText))
            {
                SearchMenu.Visibility = System.Windows.Visibility.Hidden;
                return;
            }

            SearchMenu.Visibility = System.Windows.Visibility.Visible;
            List<SearchResult> child = SearchEngine.Search(searchText);
            // Each result adds one page row plus one row per task. For example, two results with
            // three tasks each give SearchCount 2 but eight rows.
            SearchCount = child.Count;
            if (child.Count == 0)
            {
                var childText = new StackPanel();
                childText.Children.Add(new TextBlock { Text = "No items match your search", Style = RoutedCommands.ControlPanelResourceDict["SearchListPageText"] as Style });
                SearchMenu.Items.Add(childText);
            }
            else
            {
                foreach (SearchResult searchresult in child)
                {
                    // Pages that cannot be navigated to stay listed but are disabled, and their
                    // icons are drawn at half opacity.
                    bool navigationIsEnabled = RoutedCommands.NavigateToPageCmd.CanExecute(searchresult.PageLocation, this);
                    var smenuItemPages = new StackPanel { Orientation = Orientation.Horizontal };
                    if (!string.IsNullOrEmpty(searchresult.Icon))
                    {
                        // Uri(string) requires an absolute URI, so Icon must hold one.
                        var image = new Image
                                                {
                                                    Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(searchresult.Icon)),
                                                    Opacity = navigationIsEnabled ? 1.0 : 0.5
                                                };
                        smenuItemPages.Children.Add(image);
                    }
                    smenuItemPages.Children.Add(new TextBlock { Text = searchresult.PageName, ToolTip = searchresult.ToolTip, Tag = searchresult.PageLocation, IsEnabled = navigationIsEnabled, Style = RoutedCommands.ControlPanelResourceDict["SearchListPageText"] as Style });
                    // Tag carries the page location, which the key and mouse handlers pass to
                    // NavigateToPageCmd.
                    var menuItem = new ListBoxItem { Content = smenuItemPages, IsEnabled = navigationIsEnabled, Tag = searchresult.PageLocation, Style = RoutedCommands.ControlPanelResourceDict["SearchListPageItem"] as Style };
                    SearchMenu.Items.Add(menuItem);
                    foreach (string task in searchresult.Tasks)
                    {
                        var smenuItem = new StackPanel();
                        smenuItem.Children.Add(new TextBlock { Text = task, ToolTip = searchresult.ToolTip, IsEnabled = navigationIsEnabled, Style = RoutedCommands.ControlPanelResourceDict["SearchListText"] as Style });
                        var menuItem2 = new ListBoxItem { Content = smenuItem, Tag = searchresult.PageLocation, IsEnabled = navigationIsEnabled, Style = RoutedCommands.ControlPanelResourceDict["SearchListItem"] as Style };
                        SearchMenu.Items.Add(menuItem2);
                    }
                }
            }
        }

        /// <summary>
        ///     Handles the GotFocus event of the SearchTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void SearchTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            BuildMenu();
        }

        /// <summary>
        ///     Handles the MouseDown event of the Image control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs" /> instance containing the event data.</param>
        private void ImageMouseDown(object sender, MouseButtonEventArgs e)
        {
            BuildMenu();
        }

        /// <summary>
        ///     Handles the KeyDown event of the SearchMenu control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs" /> instance containing the event data.</param>
        private void SearchMenuKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    {
                        ClearSearch();
                        RoutedCommands.BoundWindow.Focus();
                        e.Handled = true;
                        break;
                    }
                case Key.Return:
                    {
                        // ClearSearch empties Items while this query is still enumerating them.
                        // The return right after keeps the loop from advancing over the modified
                        // collection.
                        foreach (ListBoxItem item in SearchMenu.Items.Cast<object>().Select(t => t as ListBoxItem).Where(item => item != null).Where(item => item.IsFocused).Where(item => item.Tag != null))
                        {
                            ClearSearch();
                            RoutedCommands.NavigateToPageCmd.Execute(item.Tag, RoutedCommands.BoundWindow);
                            return;
                        }

                        break;
                    }
                default:
                    {
                        e.Handled = false;
                        break;
                    }
            }
        }

        /// <summary>
        ///     Handles the KeyDown event of the SearchTextBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs" /> instance containing the event data.</param>
        private void SearchTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Escape:
                    {
                        ClearSearch();
                        e.Handled = true;
                        break;
                    }
                case Key.Return:
                    {
                        // SearchCount counts results, not list rows. With zero results the "no
                        // items" row is not navigable, so Return does nothing.
                        if (SearchCount < 1)
                        {
                            return;
                        }

                        // With several results, focus moves into the menu with the first item
                        // selected, so the user picks one with the arrows and Return.
                        if (SearchCount != 1)
                        {
                            SearchMenu.SelectedIndex = 0;
                            FocusManager.SetFocusedElement(this, SearchMenu);
                            e.Handled = true;
                            break;
                        }
                        // Only reached when exactly one result exists. Its first ListBoxItem is
                        // the page entry, which carries a Tag, so Return goes straight to that
                        // page.
                        foreach (ListBoxItem item in SearchMenu.Items.Cast<object>().Select(t => t as ListBoxItem))
                        {
                            // Stops at the first entry that is not a ListBoxItem, such as the "no
                            // items" panel.
                            if (item == null)
                            {
                                return;
                            }

                            if (item.Tag == null)
                            {
                                continue;
                            }

                            ClearSearch();
                            RoutedCommands.NavigateToPageCmd.Execute(item.Tag, RoutedCommands.BoundWindow);
                            return;
                        }
                        break;
                    }
                default:
                    {
                        e.Handled = false;
                        break;
                    }
            }
        }

        /// <summary>
        ///     Clears the search.
        /// </summary>
        private void ClearSearch()
        {
            SearchMenu.Items.Clear();
            SearchMenu.Visibility = System.Windows.Visibility.Hidden;
            // Walks up from the search box to the first focusable ancestor and gives it logical
            // focus. Moving focus off the box lets a later GotFocus rebuild the menu. If no
            // ancestor is focusable, null clears the scope's focused element.
            FrameworkElement parent = (FrameworkElement)SearchTextBox.Parent;
            while (parent != null && !parent.Focusable)
            {
                parent = (FrameworkElement)parent.Parent;
            }
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(SearchTextBox), parent);
        }

        /// <summary>
        ///     Gets or sets the monitor.
        /// </summary>
        /// <value>The monitor.</value>
        private RegistryMonitor.RegistryMonitor MonitorStack { get; set; }

        /// <summary>
        ///     Gets or sets the monitor.
        /// </summary>
        /// <value>The monitor.</value>
        private RegistryMonitor.RegistryMonitor MonitorSubsystem { get; set; }

        /// <summary>
        ///     Monitors the restart status.
        /// </summary>
        private void MonitorRestartStatus()
        {
            // The stack key is watched only when RT-TCP/IP is installed. UpdateRestartStatus skips
            // the stack check in the same case.
            if (Security.IsRttcpIpInstalled)
            {
                MonitorStack =
                    new RegistryMonitor.RegistryMonitor(@"HKEY_LOCAL_MACHINE\SOFTWARE\IntervalZero\RTX64\RTTCPIP\TCPIP00");
                MonitorStack.RegChanged += MonitorRegChanged;
                MonitorStack.Error += MonitorOnError;
                MonitorStack.Start();
            }
            MonitorSubsystem = new RegistryMonitor.RegistryMonitor(@"HKEY_LOCAL_MACHINE\SOFTWARE\IntervalZero\RTX64");
            MonitorSubsystem.RegChanged += MonitorRegChanged;
            MonitorSubsystem.Error += MonitorOnError;
            MonitorSubsystem.Start();
            // Sets the initial banner from the constructor, before the window has loaded.
            UpdateRestartStatus();
        }

        /// <summary>
        /// Handles the OnError event of the Monitor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="errorEventArgs">The <see cref="ErrorEventArgs"/> instance containing the event data.</param>
        private static void MonitorOnError(object sender, ErrorEventArgs errorEventArgs)
        {
            // No operation because there is no harm if the system reg keys are locked.
        }

        /// <summary>
        ///     Handles the RegChanged event of the Monitor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        private void MonitorRegChanged(object sender, EventArgs e)
        {
            // The worker only posts UpdateRestartStatus to the UI dispatcher with BeginInvoke. The
            // monitor's event returns without waiting for the update.
            var bgw = new BackgroundWorker();
            bgw.DoWork += delegate
            {
                ErrorText.Dispatcher.BeginInvoke(new Action(UpdateRestartStatus));
            };
            bgw.RunWorkerAsync(this);
        }

        /// <summary>
        ///     Updates the restart status.
        /// </summary>
        public void UpdateRestartStatus()
        {
            // Precedence runs unconfigured, then subsystem restart, then computer restart, then
            // stack restart. The first two return early, so the stack message and the Home refresh
            // are reached only when neither is pending.
            if (!Security.IsSubSystemConfigured)
            {
                ErrorText.Text = "Subsystem not yet configured. Some pages are disabled.";
                WarningStackPanel.Visibility = System.Windows.Visibility.Visible;
                return;
            }

            switch (RoutedCommands.ConfigSubsystem.RestartNeeded)
            {
                case IZ.RestartKind.RestartSubSystem:
                    {
                        ErrorText.Text = "You must restart the RTX64 Subsystem for any changes to take effect.";
                        WarningStackPanel.Visibility = System.Windows.Visibility.Visible;
                        return;
                    }
                case IZ.RestartKind.None:
                    {
                        WarningStackPanel.Visibility = System.Windows.Visibility.Hidden;
                        ErrorText.Text = string.Empty;
                        break;
                    }
                case IZ.RestartKind.RestartSystem:
                    {
                        ErrorText.Text = "You must restart your computer for changes to take effect.";
                        WarningStackPanel.Visibility = System.Windows.Visibility.Visible;
                        return;
                    }
                default:
                    {
                        WarningStackPanel.Visibility = System.Windows.Visibility.Hidden;
                        ErrorText.Text = string.Empty;
                        break;
                    }
            }

            if (RoutedCommands.CurrentPage is Home)
            {
                var ph = RoutedCommands.CurrentPage as Home;
                // Passes null event data to the Home page's handler.
                ph.RegValueChanged(this, null);
                ph.InvalidateVisual();
            }

            if (!Security.IsRttcpIpInstalled)
            {
                return;
            }

            if (RoutedCommands.ConfigRtxNetwork.RestartNeeded == false)
            {
                return;
            }

            // Overwrites the text cleared above, so a stack restart still shows when the subsystem
            // needs none.
            ErrorText.Text = "You must restart the RT-TCP/IP Stack for any changes to take effect.";
            WarningStackPanel.Visibility = System.Windows.Visibility.Visible;
            Extensions.InvalidateRoutedCommands();
        }

        /// <summary>
        /// Handles the LoadCompleted event of the PageFrame control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Navigation.NavigationEventArgs" /> instance containing the event data.</param>
        private void PageFrameLoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // A finished page load always hides the search menu.
            ClearSearch();
        }

        /// <summary>
        /// Handles the OnClosing event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="CancelEventArgs" /> instance containing the event data.</param>
        private void MainWindow1Closing(object sender, CancelEventArgs e)
        {
           
            //Stop listening for messages
            Home.StopMessageBusEvents();
            
            // Make sure all the user settings are saved.
            Settings.Default.Save();

            Cursor = Cursors.Wait;
            bool done;
            bool dodelay = false;
            DateTime startTime = DateTime.Now;
            var timeOutFailure = new TimeSpan(0, 1, 0);
            do
            {
                // Polls the close gate in 100 ms slices and gives up after one minute. The timeout
                // throws before the mutex release, monitor disposal and event unregistration
                // below, so none of those run in that case.
                done = RoutedCommands.AllowClose.WaitOne(new TimeSpan(0, 0, 0, 0, 100));
                dodelay |= !done;
                System.Threading.Thread.Sleep(0);
                if (DateTime.Now - startTime > timeOutFailure)
                {
                    Cursor = Cursors.Arrow;
                    throw new Exception(string.Format("Timed out waiting to close the {0} Control Panel.", "RTX64 3.7"));
                }
            }
            while (!done);

            // Runs only if at least one poll timed out. For example, a gate signalled after 350 ms
            // takes four polls and then waits a further 200 ms before teardown continues.
            if (dodelay)
            {
                System.Threading.Thread.Sleep(200);
            }

            Cursor = Cursors.Arrow;

            // We are unlocking here because no other instance of this mutex can be held by the current application
            SingleInstanceMutex?.ReleaseMutex();

            if (MonitorStack != null)
            {
                // need to stop monitoring the registry
                MonitorStack.Stop();
                // Each monitor is stopped before it is disposed.
                MonitorStack.Dispose();
            }
            if (MonitorSubsystem != null)
            {
                // need to stop monitoring the registry
                MonitorSubsystem.Stop();
                MonitorSubsystem.Dispose();
            }

            RoutedCommands.UnRegisterForUsbEvents();
            RoutedCommands.UnRegisterForServiceEvents();
            RoutedCommands.UnRegisterForRegistryEvents();
        }

        private void SearchMenuGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

        private void SearchMenuMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A click on a row gives that ListBoxItem focus, so the focused row with a Tag is the
            // one clicked. A click anywhere else only clears the search.
            foreach (ListBoxItem item in SearchMenu.Items.Cast<object>().Select(t => t as ListBoxItem).Where(item => item != null).Where(item => item.IsFocused).Where(item => item.Tag != null))
            {
                ClearSearch();
                RoutedCommands.NavigateToPageCmd.Execute(item.Tag, RoutedCommands.BoundWindow);
                return;
            }
            ClearSearch();
        }

        /// <summary>
        /// Occurs when a new navigation is requested.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Navigation.NavigatingCancelEventArgs" /> instance containing the event data.</param>
        private void PageFrameNavigating(object sender, System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            Cursor = Cursors.Wait;
            // ForceCursor keeps child elements from overriding the wait cursor until Navigated
            // resets it.
            ForceCursor = true;
        }

        private void PageFrameNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            Cursor = Cursors.Arrow;
            ForceCursor = false;
            // Each navigation re-evaluates the restart banner for the new page.
            UpdateRestartStatus();

        }
    }
}
