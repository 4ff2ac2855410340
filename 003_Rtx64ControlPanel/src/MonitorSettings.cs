/*
 * Backs the monitoring settings page of the control panel. On load it fills sliders, check boxes
 * and the log folder box from RoutedCommands.MonitorSubsystem. Each user change is executed as a
 * RoutedCommands command, and several handlers then read the stored value back into the control. A
 * tree of event check boxes, with one group per event family under a single container header, is
 * built when the tree view loads. The static flags MainCheckBoxUpdating, _setGroup and
 * _inexception keep the event, group and container check states in step without feedback loops.
 * Registry notifications refresh the status text, and browsing for a folder retitles the process's
 * other windows through Win32 calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using IntervalZero.RTX64;
using IntervalZero.RTX64.Monitor;
using Microsoft.Win32;


namespace Rtx64ControlPanel
{
    /// <summary>
    /// Interaction logic for MonitorSettings.xaml
    /// </summary>
    public partial class MonitorSettings
    {
        #region Fields
        // ReSharper disable once InconsistentNaming
        private ulong _usableRamForMonitoring;

        /// <summary>
        /// Lazily reads the usable RAM from a Subsystem once and caches it in
        /// _usableRamForMonitoring. Zero doubles as the not-yet-read marker, so if the subsystem
        /// reports zero, every read of this property queries it again.
        /// </summary>
        private ulong UsableRam
        {
            get
            {
                if (_usableRamForMonitoring != 0)
                    return _usableRamForMonitoring;
                
                // A short-lived Subsystem is created only for this query and is disposed by the
                // using block once the ulong has been stored.
                using (var subsystem = new Subsystem())
                    // ReSharper disable once CanBeReplacedWithTryCastAndCheckForNull
                    _usableRamForMonitoring = subsystem.UseableRam;

                return _usableRamForMonitoring;

            }
        }

        // ReSharper disable once IdentifierTypo
        private static bool _inexception;

        #endregion Fields

        #region Constructors and Destructors

        /// <summary>
        /// Setup the monitoring Control Panel page
        /// </summary>
        public MonitorSettings()
        {
            // Builds the XAML-defined controls only; values, the event tree and the subscriptions
            // are filled in by MonitorSettingsPageLoaded and TreeViewLoaded, not here.
            InitializeComponent();
        }

        #endregion Constructors and Destructors

        #region Public Methods

        /// <summary>
        /// Enable/Disables the controls available when monitoring is on/off.
        /// </summary>
        public void EnableDisableControls()
        {
            // ReSharper disable once VariableCanBeNotNullable
            Dispatcher?.InvokeAsync(() =>
            {
                // Runs through Dispatcher.InvokeAsync, so a caller on any thread returns at once
                // and these updates happen later on the UI thread; with no dispatcher nothing
                // runs. Each control's IsEnabled mirrors CanExecute of the command its handler
                // executes, with this page as the command target.
                MonitoringStatusLabel.IsEnabled = RoutedCommands.MonitorEnableCmd.CanExecute(null, this);
                // The status label is shown only while the control subsystem is Started. In every
                // other state it is Hidden rather than Collapsed, so it keeps its layout space.
                MonitoringStatusLabel.Visibility = RoutedCommands.ControlSubsystem.State ==
                                                   IntervalZero.RTX64.Control.SubsystemState.Started
                                                       ? Visibility.Visible
                                                       : Visibility.Hidden;
                // EnableTracing shares MonitorEnableCmd with the status label, so both follow the
                // same CanExecute result.
                EnableTracing.IsEnabled = RoutedCommands.MonitorEnableCmd.CanExecute(null, this);
                // The memory panel follows MonitorMtbSizeCmd, the command
                // MonitorMemorySliderValueChanged executes.
                MonitorMemorySizeStackPanel.IsEnabled = RoutedCommands.MonitorMtbSizeCmd.CanExecute(null, this);

                // The events label and the tree both follow MonitorEnableEventCmd, which
                // TreeViewItemChecked uses to switch single events on and off.
                MonitorEventsLabel.IsEnabled = RoutedCommands.MonitorEnableEventCmd.CanExecute(null, this);
                MonitorEventsTreeView.IsEnabled = RoutedCommands.MonitorEnableEventCmd.CanExecute(null, this);
                // The log folder panel and the Customize Tracing Behavior label on the next line
                // both follow MonitorLogFolderCmd, which SetMontoringFolder executes.
                MonitorLogFileStackPanel.IsEnabled = RoutedCommands.MonitorLogFolderCmd.CanExecute(null, this);

                //Customize Tracing Behavior
                CustomizeTracingBehaviorLable.IsEnabled = RoutedCommands.MonitorLogFolderCmd.CanExecute(null, this);

                // The size, rotation and autostart controls each follow the command their own
                // handlers execute: MonitorLogSizeMaxCmd, MonitorAutoRotateLogFilesCmd and
                // MonitorAutoStartCmd.
                MonitorSessionLogSizeStackPanel.IsEnabled = RoutedCommands.MonitorLogSizeMaxCmd.CanExecute(null, this);
                MonitorRotateLogFileStackPanel.IsEnabled = RoutedCommands.MonitorAutoRotateLogFilesCmd.CanExecute(null, this);
                AutostartSessionOnStartup.IsEnabled = RoutedCommands.MonitorAutoStartCmd.CanExecute(null, this);

                //Capture Network Events
                IncludeNetworkEvents.IsEnabled = RoutedCommands.ToggleMonitoringComponentCmd.CanExecute(null, this);
                // The component mask is read again on each call, so the network box follows
                // changes made through other pages as well.
                Subsystem.MonitorComponent enabledMonitorComponents =
                    RoutedCommands.MonitorSubsystem.GetEnabledComponents(true);
                // Network is tested as one bit of the mask: any mask containing the Network flag
                // makes the AND nonzero and checks the box. If this changes IsChecked after
                // MonitorSettingsPageLoaded has attached its handlers,
                // IncludeNetworkEventsOnChecked or OnUnchecked runs and sends a mask whose Network
                // bit already has that state.
                IncludeNetworkEvents.IsChecked =
                    ((long) enabledMonitorComponents & (long) Subsystem.MonitorComponent.Network) !=
                    0;

            });
        }


        #endregion Public Methods

        #region Methods

        /// <summary>
        /// Last monitor state seen, kept as an int so it can be compared with the raw registry
        /// number in RegValueChanged; it is seeded from MonitorSubsystem.State during load.
        /// </summary>
        private int LastMonitorStatus { get; set; }

        /// <summary>
        /// Fills the page from the monitor subsystem, then subscribes to registry changes and the
        /// network box, shows the current status and queues EnableDisableControls. It also
        /// registers this page and its help topics with RoutedCommands so the shared commands and
        /// help act on it.
        /// </summary>
        private void MonitorSettingsPageLoaded(object sender, RoutedEventArgs e)
        {
            RoutedCommands.CurrentPage = this;
            RoutedCommands.HelpPage = "/PROJECTS/Control%20Panel/ChangeMonitorSettings.htm";
            RoutedCommands.Html5HelpPage = "1005";

            // Set Monitor memory size settings
            MonitorMemorySlider.Maximum = UsableRam;
            // Ten tick steps across the range: with Minimum 0 and Maximum 8000, TickFrequency is
            // 800.
            MonitorMemorySlider.TickFrequency = (MonitorMemorySlider.Maximum - MonitorMemorySlider.Minimum) / 10;
            // Value is assigned after Maximum because Slider coerces Value into Minimum..Maximum;
            // set the other way round, a stored MTBSize above the previous maximum would be
            // clipped.
            MonitorMemorySlider.Value = RoutedCommands.MonitorSubsystem.MTBSize;
            // Arrow and page keys both move one tick, so the keyboard steps through the same ten
            // stops as the tick marks.
            MonitorMemorySlider.SmallChange = MonitorMemorySlider.TickFrequency;
            MonitorMemorySlider.LargeChange = MonitorMemorySlider.TickFrequency;
            
            // Set Enable Tracing
            EnableTracing.IsChecked = RoutedCommands.MonitorSubsystem.AutoEnable;

            // Set Autostart Session
            AutostartSessionOnStartup.IsChecked = RoutedCommands.MonitorSubsystem.AutoStart;

            // Set Customize Tracing Behavior
            LogFileFolder.Text = RoutedCommands.MonitorSubsystem.LogFolder;

            // DriveInfo with Root property matching out path.
            var logDrive = DriveInfo.GetDrives()
                .Where(drive => drive.Name == new DirectoryInfo(LogFileFolder.Text).Root.Name);
            // Free space on the drive that holds the log folder, in whole MiB through long integer
            // division: 53,687,091,200 free bytes gives 51,200. The Where above is lazy and runs
            // here. If no drive name equals the folder's root name, as with a UNC share,
            // FirstOrDefault gives 0.
            var size = logDrive.Select(drive => drive.TotalFreeSpace / (1024 * 1024)).FirstOrDefault();

            // The log slider's maximum is that free space, so the largest log size offered is what
            // the drive has free when the page loads.
            MonitorLogSlider.Maximum = size;
            // Set after Maximum for the same coercion reason as the memory slider.
            MonitorLogSlider.Value = RoutedCommands.MonitorSubsystem.LogSizeMax;
            // size is a long, so dividing by 10d keeps the fraction: 51,200 gives ticks of 5,120,
            // and 0 gives 0.
            MonitorLogSlider.TickFrequency = size / 10d;
            MonitorLogSlider.SmallChange = MonitorLogSlider.TickFrequency;
            MonitorLogSlider.LargeChange = MonitorLogSlider.TickFrequency;
            // ContinueTracing and StopTracing are kept as opposites: rotation on checks
            // ContinueTracing, rotation off checks StopTracing. Any Checked handler that runs here
            // executes the rotation value that was just read.
            ContinueTracing.IsChecked = RoutedCommands.MonitorSubsystem.AutoRotateLogFiles;
            StopTracing.IsChecked = !ContinueTracing.IsChecked;


            // Autostart is offered only while auto-enable is on; EnableDisableControls, queued at
            // the end, sets IsEnabled again from MonitorAutoStartCmd.CanExecute once the
            // dispatcher runs it.
            AutostartSessionOnStartup.IsEnabled = RoutedCommands.MonitorSubsystem.AutoEnable;
            // Seeds the number that RegValueChanged compares against, so a registry notification
            // refreshes the text only when the state differs from this one.
            LastMonitorStatus = (int)RoutedCommands.MonitorSubsystem.State;
            // Removed again in MonitorSettingsPageUnloaded.
            RoutedCommands.RegistryValueChangedEvent += RegValueChanged;

            // Set Monitoring Events
            Subsystem.MonitorComponent enabledMonitorComponents = RoutedCommands.MonitorSubsystem.GetEnabledComponents(true);
            // IsChecked is set before the Checked/Unchecked handlers are attached, so filling the
            // box from the stored mask does not send a toggle command back.
            IncludeNetworkEvents.IsChecked = ((long)enabledMonitorComponents & (long)Subsystem.MonitorComponent.Network) != 0;
            IncludeNetworkEvents.Checked += IncludeNetworkEventsOnChecked;
            IncludeNetworkEvents.Unchecked += IncludeNetworkEventsOnUnchecked;

            // Shows the state now; later changes arrive through RegValueChanged.
            UpdateMonitoringState();

            // Queued with InvokeAsync, so control enabling happens after this handler has
            // returned.
            EnableDisableControls();

        }

        /// <summary>
        /// Clears only the Network bit in the current mask and sends the result as an int, so other
        /// components keep their state; a mask of Network plus one other flag goes out with just
        /// the other flag.
        /// </summary>
        private static void IncludeNetworkEventsOnUnchecked(object sender, RoutedEventArgs routedEventArgs)
        {
            // Set Monitoring Events
            var enabledMonitorComponents = RoutedCommands.MonitorSubsystem.GetEnabledComponents(true);
            enabledMonitorComponents  &= ~Subsystem.MonitorComponent.Network;
            RoutedCommands.ToggleMonitoringComponentCmd.Execute((int)enabledMonitorComponents, RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Sets the Network bit on top of the current mask; a mask that already holds it is sent
        /// unchanged.
        /// </summary>
        private static void IncludeNetworkEventsOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            // Set Monitoring Events
            var enabledMonitorComponents = RoutedCommands.MonitorSubsystem.GetEnabledComponents(true);
            enabledMonitorComponents |= Subsystem.MonitorComponent.Network;
            RoutedCommands.ToggleMonitoringComponentCmd.Execute((int)enabledMonitorComponents, RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Refreshes the status text when the MonitorState value under
        /// HKLM\SYSTEM\CurrentControlSet\Control\RTX64 differs from the last state seen.
        /// </summary>
        private void RegValueChanged(object o, EventArgs e)
        {
            int monitorState;
            try
            {
                // Whatever ReadRegistry returns goes through Convert.ToInt32; any exception from
                // the read or the conversion counts as state 0.
                monitorState = Convert.ToInt32(RTX64Registry.ReadRegistry(Registry.LocalMachine, @"SYSTEM\CurrentControlSet\Control\RTX64",
                    "MonitorState"));
            }
            catch (Exception)
            {
                monitorState = 0;
            }

            // The registry number only decides whether to refresh; the text itself is taken from
            // MonitorSubsystem.State in UpdateMonitoringState.
            if (LastMonitorStatus == monitorState)
                return;

            LastMonitorStatus = monitorState;
            UpdateMonitoringState();
        }

        /// <summary>
        /// Maps MonitorSubsystem.State to the status text: Started first, then Enabled, then
        /// Paused, and any other state reads Disabled. isEnableded also covers Started, but Started
        /// is tested first, so the Enabled text appears only for the Enabled state.
        /// </summary>
        private void UpdateMonitoringState()
        {
            // ReSharper disable once VariableCanBeNotNullable
            var monitorState = RoutedCommands.MonitorSubsystem.State;
            var isStarted = monitorState == Subsystem.MonitorState.Started;
            var isPaused = monitorState == Subsystem.MonitorState.Paused;
            var isEnableded = monitorState == Subsystem.MonitorState.Started || monitorState == Subsystem.MonitorState.Enabled;

            // On the UI thread the label is written directly; from any other thread
            // Dispatcher.Invoke blocks the caller until the UI thread has written it. Both
            // branches produce the same text.
            if (MonitoringStatus.CheckAccess())
            {
                MonitoringStatus.Content = isStarted
                                               ? "Started"
                                               : $"{(isEnableded ? "Enabled" : isPaused ? "Paused" : "Disabled")}";
                MonitoringStatus.InvalidateVisual();
            }
                
            else
                MonitoringStatus.Dispatcher.Invoke(() =>
                {
                    MonitoringStatus.Content = isStarted 
                                                   ? "Started" 
                                                   : $"{(isEnableded ? "Enabled" : isPaused ? "Paused" : "Disabled")}";
                    MonitoringStatus.InvalidateVisual();
                });
        }

        /// <summary>
        /// Cleared by TreeViewGroupItemChecked while it changes a group's event boxes;
        /// TreeViewItemChecked tests it before recomputing the group header and the container
        /// header.
        /// </summary>
        private static bool _setGroup = true;
        /// <summary>
        /// Set by the container header handlers while they change every group header.
        /// TreeViewGroupItemChecked and UpdateMainCheckBox return at once while it is set, so those
        /// header changes neither reach the event boxes nor recompute the container header.
        /// </summary>
        private static bool MainCheckBoxUpdating = false;


        /// <summary>
        /// Encapulates a delegate used to set the title of a FolderDialogBox since there is no direct access to this in interop. 
        /// </summary>
        /// <param name="title">The new title</param>
        public delegate void ChangeTitleDelegate(string title);


        /// <summary>
        /// Populates the MF_EVENT_KIND Tree for event on or off selection by the user.
        /// </summary>
        /// <param name="sender">The treeview itself</param>
        /// <param name="e">The event</param>
        private void TreeViewLoaded(object sender, RoutedEventArgs e)
        {
           
            // Rebuilds the event tree from scratch: one container item holding a group per event
            // family, each group holding one SortableCheckBox per MF_EVENT_KIND given in its Tag.
            // The set returned by GetMonitorEvents decides the starting checks, and the group and
            // container headers are derived from the counts of checked boxes.
            var treeView = sender as TreeView;
            if (treeView == null)
                return;
            // Clearing first keeps a repeated call from adding a second copy of the tree.
            treeView.Items.Clear();

            // Get the currently enabled Events
            var events = RoutedCommands.MonitorSubsystem.GetMonitorEvents(true);

            // Group headers and event boxes are SortableCheckBox so they can be ordered by their
            // text. Event boxes get their text later from GetEventTypeString, so only the Tag is
            // set here.
            SortableTreeViewItem [] sortableTreeViews =
                {
                    new SortableTreeViewItem {
                        // IsThreeState false only stops a click from putting the header into the
                        // indeterminate state; the code still assigns null to show a partial
                        // selection.
                        Header = new SortableCheckBox {Content = "Monitoring Events", IsThreeState = false},
                        Cursor = Cursors.Hand,
                        IsExpanded = true,
                        ItemsSource = new[]
                                          {
                                              new SortableTreeViewItem 
                                              {
                                                  // The literal order of the event kinds inside a
                                                  // group does not matter, because each group's boxes
                                                  // are re-ordered by display text further down.
                                                  Header = new SortableCheckBox {Content = "Critical Sections"},
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_INIT},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_EXIT},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_ENTER},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_CRITICAL_SECTION_LEAVE}
                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem 
                                              {
                                                  Header = new SortableCheckBox {Content = "Custom Events"},
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.CUSTOM_EVENT}
                                                                    }
                                              
                                              },
                                              new SortableTreeViewItem 
                                              {
                                                  Header = new SortableCheckBox {Content = "Dynamic Linked Libraries"},
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_DLL_LOAD},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_DLL_UNLOAD}
                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem 
                                              {
                                                  Header = new SortableCheckBox {Content = "Events"},
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_EVENT_CLOSE},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_EVENT_CREATE},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_EVENT_OPEN},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_PULSE_EVENT},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_RESET_EVENT},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_SET_EVENT}
                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem 
                                              {
                                                  Header = new SortableCheckBox {Content = "Exceptions"},
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_EXCEPTION},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_SEH_EXCEPTION},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_EXCEPTION_USER}
                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem 
                                              {
                                                  Header = new SortableCheckBox {Content = "Fast Semaphores"},
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_FS_CLOSE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_FS_INIT},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_FS_READ},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_FS_WRITE}
                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem 
                                              {
                                                  Header = new SortableCheckBox {Content = "General Object Events"},
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_OBJECT_ANY_CLOSE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_OBJECT_ANY_CREATE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_OBJECT_ANY_OPEN},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_OBJECT_ANY_READ},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_OBJECT_ANY_READ_ASYNC},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_OBJECT_ANY_WRITE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_OBJECT_ANY_WRITE_ASYNC}
                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem 
                                              {
                                                  Header = new SortableCheckBox {Content = "General System Events"},
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_SYSTEM_CLOCK},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_SYSTEM_MESSAGE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_SYSTEM_RENAME}
                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem 
                                              {
                                                  Header = new SortableCheckBox {Content = "Heaps"},
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_HEAP_CLOSE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_HEAP_CREATE}
                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem 
                                              {
                                                  Header = new SortableCheckBox {Content = "Interrupts"} ,
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_ATTACH},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_DETACH},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_ENABLE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_DISABLE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_INTERRUPT_LATENCY}

                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem 
                                              {
                                                  Header = new SortableCheckBox {Content = "Memory"},
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_THREAD_MEMORY_ALLOCATE},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_ALLOC_CONTIG},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_ALLOC_CONTIG_MAX},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_ALLOC_CONTIG_SPEC},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_ALLOC_PARTITION},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_ALLOC_POOL},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_THREAD_MEMORY_DEALLOCATE},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_FREE_CONTIG},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_FREE_PARTITION},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_FREE_POOL},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_SECTION_CLOSE},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_SECTION_CREATE},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_SYSTEM_FREE},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_SYSTEM_USED},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_VIEW_GET},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_VIEW_MAP},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_VIEW_MAP_RT},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_VIEW_PUT},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_VIEW_UNMAP},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_VIEW_UNMAP_RT},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_RT_REGIONS_QUERY},
                                                                        new SortableCheckBox{Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_RT_REGIONS_QUERY_FREE},
                                                                        new SortableCheckBox{Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_RT_REGIONS_RELEASE},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_RT_REGIONS_SET_PROPERTIES},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_ALLOC_PARTITION_MAX},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_ALLOC_PARTITION_PAGED},
                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem{
                                                  Header = new SortableCheckBox {Content = "Mutexes"},
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox{Tag = MF_EVENT_KIND.MF_EVENT_THREAD_MUTEX_DELETED},
                                                                        new SortableCheckBox{Tag = MF_EVENT_KIND.MF_EVENT_THREAD_MUTEX_CREATE},
                                                                        new SortableCheckBox{Tag = MF_EVENT_KIND.MF_EVENT_THREAD_MUTEX_ACQUIRE},
                                                                        new SortableCheckBox{Tag = MF_EVENT_KIND.MF_EVENT_THREAD_MUTEX_RELEASE}
                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem
                                              {
                                                  Header = new SortableCheckBox { Content = "Real-time Processes" },
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_CLOSE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_PROCESS_EXITING},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_PROCESS_CREATED},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_PAGE_FAULT}
                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem
                                              {
                                                  Header = new SortableCheckBox { Content = "Real-time Threads" },
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_THREAD_SELF_DELETE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_THREAD_TERMINATING},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_CLOSE},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_CONTINUE},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_THREAD_CREATED},
                                                                        new SortableCheckBox {Tag = MF_EVENT_KIND.MF_EVENT_THREAD_TERMINATED},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_MAP_HEAP},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_THREAD_PRIORITY_CHANGED},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_READY},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_RESTART},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_START},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_SUSPEND},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_SWITCH},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_THREAD_SWITCH_SUSPEND},
                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem
                                              {
                                                  Header = new SortableCheckBox { Content = "Semaphores" },
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_SEMAPHORE_CLOSE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_THREAD_SEMAPHORE_CREATE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_THREAD_SEMAPHORE_READ},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_THREAD_SEMAPHORE_RELEASE}
                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem
                                              {
                                                  Header = new SortableCheckBox { Content = "Shared Memory" },
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_SHMEM_CLOSE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_SHMEM_CREATE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_SHMEM_OPEN}
                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem
                                              {
                                                  Header = new SortableCheckBox { Content = "Shutdown Handlers" },
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_SHUTDOWN_ASYNC},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_SHUTDOWN_SYNC}
                                                                    }
                                                  
                                              },
                                              new SortableTreeViewItem
                                              {
                                                  Header = new SortableCheckBox { Content = "Timers" },
                                                  ItemsSource = new[]
                                                                    {
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_TIMER_ACTION},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_TIMER_CANCEL},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_TIMER_FIRE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_THREAD_TIMER_CREATE},
                                                                        new SortableCheckBox
                                                                            {Tag = MF_EVENT_KIND.MF_EVENT_KIND_TIMER_SET}
                                                                    }
                                                  
                                              }
                                          }


                    }
                };

            // Orders the top-level items by header text through SortableTreeViewItem.CompareTo;
            // with the single container built above, the order stays as it is.
            Array.Sort(sortableTreeViews);

            // These run across all groups: as the code below adds to them, total ends as the
            // number of checked events and enabled as the number of unchecked ones, and the
            // container header is derived from the pair.
            int total = 0;
            int enabled = 0;
            foreach (var containerTreeViewItem in sortableTreeViews)
            {
                // The container is added first; its groups are reached through ItemsSource, which
                // still holds the SortableTreeViewItem array built above.
                treeView.Items.Add(containerTreeViewItem);
               
                // The container's ItemsSource is a SortableTreeViewItem array, so this cast yields
                // the groups; a source of any other type skips the group wiring.
                var subItems = containerTreeViewItem.ItemsSource as IEnumerable<SortableTreeViewItem>;
                if (subItems != null)
                {
                    foreach (var subitem in subItems)
                    {
                        // Items reflects ItemsSource, so this is the number of event boxes in the
                        // group. An empty group gets no key handler, no box handlers and no header
                        // state.
                        var itemCount = subitem.Items.Count;
                        if (itemCount <= 0)
                            continue;

                        // Subitems with events
                        subitem.PreviewKeyDown += TreeViewItemOnPreviewKeyDown;
                        // Counts of checked and unchecked boxes in this group, used to choose the
                        // group header state. The group item has just been given the keyboard
                        // handler TreeViewItemOnPreviewKeyDown.
                        int subItemEnabled = 0;
                        int subItemDisabled = 0;

                        // ReSharper disable once AccessToForEachVariableInClosure
// ReSharper disable once LoopCanBePartlyConvertedToQuery - can't because it makes the code confusing
                        foreach (var checkBoxItem in subitem.Items.OfType<CheckBox>())
                        {
                            // At this point Tag still holds the raw MF_EVENT_KIND from the
                            // literal. It is replaced below, so this cast works only the first
                            // time a box passes through here.
                            var eventKind = (MF_EVENT_KIND) checkBoxItem.Tag;
                            // The visible text is the monitor library's name for the event kind,
                            // and this text is what the group's boxes are sorted by later.
                            checkBoxItem.Content = MonitorEvent.GetEventTypeString((uint) eventKind);
                            // Checked when the kind is in the enabled set read at the top of the
                            // method.
                            checkBoxItem.IsChecked = events.Contains(eventKind);
                            checkBoxItem.IsThreeState = false;
                            checkBoxItem.Cursor = Cursors.Hand;
                            // Tag now holds a TreeViewData pairing the group item with the event
                            // kind. TreeViewItemChecked reads it to build the command and to find
                            // the group whose header it must update.
                            checkBoxItem.Tag = new TreeViewData(subitem, (MF_EVENT_KIND) checkBoxItem.Tag);

                            // ReSharper disable once PossibleInvalidOperationException
                            if (checkBoxItem.IsChecked.HasValue && checkBoxItem.IsChecked.Value)
                                subItemEnabled ++;
                            else
                                subItemDisabled ++;
                            // Handlers are attached after IsChecked is set, so building the tree
                            // sends no enable or disable commands. Both directions go to one
                            // handler, which reads IsChecked to tell them apart.
                            checkBoxItem.Checked += TreeViewItemChecked;
                            checkBoxItem.Unchecked += TreeViewItemChecked;
                        }

                        // Group header: its Tag points back at the group item so
                        // TreeViewGroupItemChecked can reach the event boxes.
                        var subitemHeader = subitem.Header as CheckBox;
                        if (subitemHeader != null)
                        {
                            subitemHeader.IsThreeState = false;
                            subitemHeader.Cursor = Cursors.Hand;
                            subitemHeader.Tag = subitem;
                            // The group's checked count is added to total and its unchecked count
                            // to enabled, which is the pairing the container rule below relies on.
                            total += subItemEnabled;
                            enabled += subItemDisabled;

                            // All checked gives true, none checked gives false, anything between
                            // gives null; Heaps with 2 events of which 1 is enabled starts
                            // indeterminate.
                            if (itemCount == subItemEnabled)
                                subitemHeader.IsChecked = true;
                            else if (subItemEnabled == 0)
                                subitemHeader.IsChecked = false;
                            else
                                subitemHeader.IsChecked = null;
                            // Attached after the starting state so building the tree does not
                            // cascade into the event boxes.
                            subitemHeader.Checked += TreeViewGroupItemChecked;
                            subitemHeader.Unchecked += TreeViewGroupItemChecked;
                        }

                    }
                }

                // Re-orders each group's boxes by display text by replacing ItemsSource with a
                // sorted sequence of the same CheckBox objects, so the handlers and Tags attached
                // above stay on them.
                var sortableItems = containerTreeViewItem.Items.Cast<SortableTreeViewItem>();
                foreach (var item in sortableItems)
                {
                    var child = item.ItemsSource as IEnumerable<SortableCheckBox>;
                    if (child != null)
                        item.ItemsSource = child.OrderBy(i => i.Content);
                }

                // Container header: true when no event is unchecked, false when none is checked,
                // and null otherwise. With no events at all, enabled is 0 and the header starts
                // checked.
                var header = containerTreeViewItem.Header as CheckBox;
                if (header != null)
                {
                    if (enabled == 0)
                        header.IsChecked = true;
                    else if (total == 0)
                        header.IsChecked = false;
                    else
                        header.IsChecked = null;

                    // Both container handlers switch every group header and then send a single
                    // command for all events.
                    header.Checked += ContainerHheaderCheckBoxOnChecked;
                    header.Unchecked += ContainerHheaderCheckBoxOnUnchecked;
                }



            }



        }

        /// <summary>
        /// Unchecking the container header: with MainCheckBoxUpdating set, each group header
        /// becomes false without TreeViewGroupItemChecked touching the event boxes. One
        /// MonitorEnableAllEventsCmd with "false" then switches all events off in the subsystem;
        /// the event boxes themselves are not changed here.
        /// </summary>
        private void ContainerHheaderCheckBoxOnUnchecked(object sender, RoutedEventArgs routedEventArgs)
        {
            MainCheckBoxUpdating = true;

            // TreeViewLoaded adds a single container, so the first tree item is taken as it.
            var containerTreeViewItem = MonitorEventsTreeView.Items[0] as SortableTreeViewItem;
            if (containerTreeViewItem == null)
                return;

            // ReSharper disable once UnusedVariable
            var header = (CheckBox) containerTreeViewItem.Header;
// ReSharper disable once LoopCanBePartlyConvertedToQuery
            foreach (var items in containerTreeViewItem.Items)
            {
                // Every container child is cast to SortableTreeViewItem; a header that is not a
                // CheckBox is skipped.
                var eventHeaderCheckBox = ((SortableTreeViewItem) items).Header as CheckBox;
                if (eventHeaderCheckBox != null)
                    eventHeaderCheckBox.IsChecked = false;
            }

            // The flag is cleared only after the command has been executed, so the header changes
            // above stay free of cascades until the whole switch is done.
            RoutedCommands.MonitorEnableAllEventsCmd.Execute("false", RoutedCommands.BoundWindow);
            MainCheckBoxUpdating = false;
        }

        /// <summary>
        /// Mirrors the unchecked handler: every group header goes to true and one
        /// MonitorEnableAllEventsCmd with "true" enables all events.
        /// </summary>
        private void ContainerHheaderCheckBoxOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            MainCheckBoxUpdating = true;

            var containerTreeViewItem = MonitorEventsTreeView.Items[0] as SortableTreeViewItem;
            if (containerTreeViewItem == null)
                return;

            // ReSharper disable once UnusedVariable
            var header = (CheckBox)containerTreeViewItem.Header;
// ReSharper disable once LoopCanBePartlyConvertedToQuery
            foreach (var items in containerTreeViewItem.Items)
            {
                var eventHeaderCheckBox = ((SortableTreeViewItem)items).Header as CheckBox;
                if (eventHeaderCheckBox != null)
                    eventHeaderCheckBox.IsChecked = true;
            }

            RoutedCommands.MonitorEnableAllEventsCmd.Execute("true", RoutedCommands.BoundWindow);

            MainCheckBoxUpdating = false;
        }
        /// <summary>
        /// Passes a group header click on to its event boxes. The work is posted through Task.Run
        /// and marshalled back with Dispatcher.Invoke, so it runs on the UI thread after this
        /// handler has returned.
        /// </summary>
        private async void TreeViewGroupItemChecked(object o, RoutedEventArgs args)
        {
            // Tested synchronously before the await, so header changes made by the container
            // handlers return here immediately.
            if (MainCheckBoxUpdating)
                return;

            await Task.Run(() =>
                {
                    Dispatcher.Invoke(() =>
                        {
                            // The header's Tag is the group item set in TreeViewLoaded; a box
                            // without one is ignored.
                            var checkBox = o as CheckBox;
                            var treeViewItem = checkBox?.Tag as TreeViewItem;
                            if (treeViewItem == null)
                                return;

                            // While cleared, TreeViewItemChecked leaves the group header and the
                            // container header alone.
                            _setGroup = false;

                            // ReSharper disable once PossibleInvalidOperationException
                            if (checkBox.IsChecked.HasValue && checkBox.IsChecked.Value)
                            {
                                // ReSharper disable once AccessToForEachVariableInClosure
// ReSharper disable once LoopCanBePartlyConvertedToQuery
                                foreach (
                                    var uncheckedCheckbox in treeViewItem.Items.OfType<CheckBox>().Where(
                                        checkBox1 => checkBox1.IsChecked != true))
                                { 
                                    // Only boxes that differ are changed, so each change raises
                                    // one TreeViewItemChecked and sends one command; boxes already
                                    // in the target state send nothing. The branch below does the
                                    // same for unchecking.
                                    uncheckedCheckbox.IsChecked = true;
                                }
                            }
                            else
                                foreach (
                                    var checkedCheckbox in
                                        treeViewItem.Items.OfType<CheckBox>().Where(
                                            checkBox1 => checkBox1.IsChecked.HasValue && checkBox1.IsChecked.Value))
                                    checkedCheckbox.IsChecked = false;
                                
                         

                            // Restored before the container header is recomputed once from all
                            // group headers.
                            _setGroup = true;
                            UpdateMainCheckBox();
                        });
                });
        }
        /// <summary>
        /// Derives the container header from the group headers: any indeterminate group makes it
        /// null at once; otherwise all checked gives true, all unchecked gives false, and a mix
        /// gives null. With 17 groups checked and 1 unchecked the container shows null.
        /// </summary>
        private void UpdateMainCheckBox()
        {
            // Skipped while the container handlers are setting the group headers themselves.
            if (MainCheckBoxUpdating)
                return;

// ReSharper disable once JoinNullCheckWithUsage
            var containerTreeViewItem = MonitorEventsTreeView.Items[0] as SortableTreeViewItem;
            if (containerTreeViewItem == null)
                return;

            var enabled = 0;
            var disabled = 0;
            // ReSharper disable once UnusedVariable
            var headerCheckBox = containerTreeViewItem.Header as CheckBox;
// ReSharper disable once LoopCanBePartlyConvertedToQuery
            foreach (var item in containerTreeViewItem.Items)
            {
                // A group whose header is not a CheckBox is left out of the count.
                var itemCheckBox = ((SortableTreeViewItem)item).Header as CheckBox;
                if (itemCheckBox == null)
                    continue;


                // ReSharper disable once PossibleInvalidOperationException
                if (itemCheckBox.IsChecked == null)
                {
                    // One partial group makes the container partial, so the scan stops here.
                    if (headerCheckBox != null)
                        headerCheckBox.IsChecked = null;

                    return;
                }

                // ReSharper disable once PossibleInvalidOperationException
                if (itemCheckBox.IsChecked.Value)
                    enabled ++;
                else
                    disabled ++;
            }

            // disabled is also 0 when no group was counted, which checks the container header.
            if (disabled == 0)
            {
                if (headerCheckBox != null) 
                    headerCheckBox.IsChecked = true;
            }
            else if (enabled == 0)
            {
                if (headerCheckBox != null) 
                    headerCheckBox.IsChecked = false;
            }
            else
            {
                // ReSharper disable once RedundantAssignment
                // ReSharper disable once RedundantCast
                if (headerCheckBox != null) 
                    headerCheckBox.IsChecked = null;
            }

        }

        /// <summary>
        /// Called when a check box is checked/unchecked to update what events to explicitly monitor.
        /// </summary>
        /// <param name="o">The checkbox</param>
        /// <param name="args">The args passed</param>
        private async void TreeViewItemChecked(object o, RoutedEventArgs args)
        {
            // _inexception is set while a failed command's box is flipped back. The flip raises
            // Checked or Unchecked again, and this synchronous test makes that second call return
            // before it sends another command.
            if (_inexception)
                return;


            // Task.Run plus Dispatcher.Invoke runs the body on the UI thread after this handler
            // has returned, so the command and the header updates happen outside the click's own
            // event.
            await Task.Run(() =>
                {
                    Dispatcher.Invoke(() =>
                        {
                            var checkBox = o as CheckBox;
                            // Tag holds the TreeViewData set in TreeViewLoaded; other boxes are
                            // ignored.
                            var treeViewItemData = checkBox?.Tag as TreeViewData;
                            if (treeViewItemData == null)
                                return;

                            // Enable or disable the event.

                            // ReSharper disable once PossibleInvalidOperationException
                            if (checkBox.IsChecked.HasValue && checkBox.IsChecked.Value)
                            {
                                try
                                {
                                    // The parameter is the event kind as text followed by two
                                    // colon-separated fields; the last field is the new state,
                                    // true here and false in the unchecked branch.
                                    RoutedCommands.MonitorEnableEventCmd.Execute(
                                        $"{treeViewItemData.MonitorEventKind}:true:true", RoutedCommands.BoundWindow);
                                }
                                catch (Exception exception)
                                {
                                    // On failure the exception goes to Error.DisplayException and
                                    // the box is flipped back to its previous state; the flag
                                    // turns the flip's own event into a no-op.
                                    _inexception = true;
                                    Error.DisplayException($"Error turning on monitoring for {checkBox.Content}!",
                                                     exception);
                                    checkBox.IsChecked = !checkBox.IsChecked;
                                    _inexception = false;
                                }
                            }
                            else if (checkBox.IsChecked.HasValue)
                            {
                                try
                                {
                                    RoutedCommands.MonitorEnableEventCmd.Execute(
                                        $"{treeViewItemData.MonitorEventKind}:true:false", RoutedCommands.BoundWindow);
                                }
                                catch (Exception exception)
                                {
                                    _inexception = true;
                                    Error.DisplayException($"Error turning off monitoring for {checkBox.Content}!",
                                                     exception);
                                    checkBox.IsChecked = !checkBox.IsChecked;
                                    _inexception = false;
                                }
                            }


                            // After the command, the number of checked boxes in the group decides
                            // its header: with 5 Timers boxes, 5 checked gives true, 0 gives false
                            // and 3 gives null.
                            var count = treeViewItemData.Item.Items.Count;
                            var enabled =
                                treeViewItemData.Item.Items.OfType<CheckBox>()
                                                .Count(itemCheckBox => itemCheckBox.IsChecked.HasValue &&
                                                                       itemCheckBox.IsChecked.Value);

                            if (count <= 0)
                                return;
                            var subitemHeaderCheckBox = treeViewItemData.Item.Header as CheckBox;
                            if (subitemHeaderCheckBox == null)
                                return;

                            // While a group header is driving its boxes, neither the group header
                            // nor the container is recomputed here; TreeViewGroupItemChecked calls
                            // UpdateMainCheckBox once at the end.
                            if (!_setGroup)
                                return;

                            if (count == enabled)
                            {
                                // Writes only when the value differs. Assigning true or false
                                // raises Checked or Unchecked and so TreeViewGroupItemChecked,
                                // which then finds no box left to change; assigning null raises
                                // Indeterminate, which that handler is not attached to.
                                if (subitemHeaderCheckBox.IsChecked != true)
                                    subitemHeaderCheckBox.IsChecked = true;
                            }
                            else if (enabled == 0)
                            {
                                if (subitemHeaderCheckBox.IsChecked != false)
                                    subitemHeaderCheckBox.IsChecked = false;
                            }
                            else
                                subitemHeaderCheckBox.IsChecked = null;

                            // Recomputes the container header from the updated group headers.
                            UpdateMainCheckBox();

                        }

                        );
                });


        }




        /// <summary>
        /// Called when the value the memory trace slider is changed. Updates the memory trace buffer size.
        /// </summary>
        /// <param name="sender">The slider</param>
        /// <param name="e">The event args</param>
        private void MonitorMemorySliderValueChanged(object sender,
                                                     RoutedPropertyChangedEventArgs<double> e)
        {
            // Skips changes raised before the page has loaded, such as values applied while the
            // XAML is initialised.
            if (!IsLoaded)
                return;

            var slider = sender as Slider;
            if (slider == null)
                return;

            // Rounds to a whole number, so 1023.6 becomes 1024. Writing a different Value raises
            // ValueChanged again and re-enters this handler with the rounded number.
            slider.Value = Math.Round(e.NewValue, 0);

            // The rounded size is passed as text formatted in the current culture.
            RoutedCommands.MonitorMtbSizeCmd.Execute(slider.Value.ToString(
                                                     CultureInfo.CurrentCulture), RoutedCommands.BoundWindow);

            // The slider then shows the size the subsystem holds, so a value the command did not
            // store is replaced by the stored one.
            slider.Value = RoutedCommands.MonitorSubsystem.MTBSize;
        }

        /// <summary>
        /// Called when the enter key is pressed on the memory trace buffer label. Updates the Monitoring memory trace buffer size.
        /// </summary>
        /// <param name="sender">The label</param>
        /// <param name="e">The event args</param>
        private void MonitorMemorySizeLabelPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter commits; other keys keep their normal handling.
            if (e.Key != Key.Return)
                return;

            var frameworkElement = sender as FrameworkElement;
            if (frameworkElement == null)
                return;

            // Moves focus off the label and back to push its value, then calls
            // MainWindow.AdvanceFocus.
            UpdateDataBinding(frameworkElement);
            MainWindow.AdvanceFocus();
        }

        /// <summary>
        /// Called when the value of the log file size slider is changed.  Updates the log file size.
        /// </summary>
        /// <param name="sender">The slider</param>
        /// <param name="e">The event arg</param>
        private void MonitorLogSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!IsLoaded)
                return;

            var slider = sender as Slider;
            if (slider == null)
                return;

            // Same rounding as the memory slider; the write can re-enter this handler.
            slider.Value = Math.Round(e.NewValue, 0);

            // Compared as whole numbers. When the subsystem already holds this size no command is
            // sent, which also keeps the re-entries caused by the rounding write and by the
            // read-back below from sending it again.
            if ((long) RoutedCommands.MonitorSubsystem.LogSizeMax == (long) slider.Value)
                return;

            RoutedCommands.MonitorLogSizeMaxCmd.Execute(slider.Value.ToString(CultureInfo.CurrentCulture),
                                                        RoutedCommands.BoundWindow);

            // Shows the stored size, so a value the command did not store springs back.
            slider.Value = RoutedCommands.MonitorSubsystem.LogSizeMax;
        }

        /// <summary>
        /// Called when the enter key is pressed on the log file size label.  Updates the log file size.
        /// </summary>
        /// <param name="sender">The label</param>
        /// <param name="e">The event args</param>
        private void MonitorLogSizeLabelPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only Enter commits the log size label.
            if (e.Key != Key.Return)
                return;

            var frameworkElement = sender as FrameworkElement;
            if (frameworkElement == null)
                return;

            // Same commit path as the memory size label.
            UpdateDataBinding(frameworkElement);
            MainWindow.AdvanceFocus();
        }

        /// <summary>
        /// Updates the databinding by moving the focus to a parent control and back, which makes the UI bindings refresh.
        /// </summary>
        /// <param name="sender">The control to refresh</param>
        private static void UpdateDataBinding(FrameworkElement sender)
        {
            // A null sender does nothing.
            if (sender == null)
                return;

            var parent = sender.Parent as FrameworkElement;

            // Walks up the logical parents to the first focusable ancestor. If none below the root
            // is focusable, it ends on the root element whether or not that is focusable; a parent
            // that is not a FrameworkElement ends the walk with null.
            while (parent?.Parent != null)
            {
                if (parent.Focusable) break;

                parent = parent.Parent as FrameworkElement;
            }

            // Switch the focus to the other control 
            var focusScope = FocusManager.GetFocusScope(sender);
            // Setting the scope's focused element to the ancestor and then back to sender moves
            // logical focus away and returns it, which is what the summary relies on to refresh
            // the bindings.
            FocusManager.SetFocusedElement(focusScope, parent);
            FocusManager.SetFocusedElement(focusScope, sender);
        }

        /// <summary>
        /// Called when the Enable Tracing subsystem checkbox is checked to enable tracing.
        /// </summary>
        /// <param name="sender">The EnableTracing CheckBox</param>
        /// <param name="e">The event arg</param>
        private void EnableTracingChecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
                return;

            // Executes MonitorEnableCmd with "True", then forces the box to checked.
            RoutedCommands.MonitorEnableCmd.Execute("True", RoutedCommands.BoundWindow);

            var checkBox = sender as CheckBox;
            if (checkBox != null) 
                checkBox.IsChecked = true;
        }

        /// <summary>
        /// Called when the EnableTracing checkbox is unchecked to disable tracing.
        /// </summary>
        /// <param name="sender">The EnableTracing checkbox</param>
        /// <param name="e">The event arg</param>
        private void EnableTracingUnchecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
                return;

            // Executes MonitorEnableCmd with "False", then forces the box to unchecked.
            RoutedCommands.MonitorEnableCmd.Execute("False", RoutedCommands.BoundWindow);

            var checkBox = sender as CheckBox;
            if (checkBox != null) 
                checkBox.IsChecked = false;
        }

        /// <summary>
        /// Called when autostart session on startup checkbox is checked to enable autostarting tracing (monitoring) on startup.
        /// </summary>
        /// <param name="sender">The AutostartSessionOnStartup checkbox</param>
        /// <param name="e">The event args</param>
        private void AutostartSessionOnStartupChecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
                return;

            // Autostart is already on in the subsystem, so nothing is sent; loading the stored
            // value into the box therefore does not send it back.
            if (RoutedCommands.MonitorSubsystem.AutoStart)
                return;

            RoutedCommands.MonitorAutoStartCmd.Execute("True", RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Called when the AutostartSessionOnStartup checkbox is checked to disable autostarting a tracing (monitoring) session on startup/
        /// </summary>
        /// <param name="sender">The checkbox</param>
        /// <param name="e">The event args</param>
        private void AutostartSessionOnStartupUnChecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
                return;

            // Autostart is already off in the subsystem, so nothing is sent.
            if (!RoutedCommands.MonitorSubsystem.AutoStart)
                return;

            RoutedCommands.MonitorAutoStartCmd.Execute("False", RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Called when stop tracing when reaching maximum log file size checkbox is checked to stopp tracing at the log file size threshold.
        /// </summary>
        /// <param name="sender">The StopTracingWhenReachingMaximumLogFileSize checkbox</param>
        /// <param name="e">The event args</param>
        private void StopTracingChecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
                return;

            // StopTracing and ContinueTracing handle only Checked; checking StopTracing executes
            // the rotation command with "False".
            RoutedCommands.MonitorAutoRotateLogFilesCmd.Execute("False", RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Called when the continue tracing by rotating log file checkbox is checked to closes and archives the log file related to the tracing session continue tracing.
        /// </summary>
        /// <param name="sender">The ContinueTracingByRotatingLogFile checkbox</param>
        /// <param name="e">The event args</param>
        private void ContinueTracingChecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
                return;

            // Checking ContinueTracing executes the rotation command with "True".
            RoutedCommands.MonitorAutoRotateLogFilesCmd.Execute("True", RoutedCommands.BoundWindow);
        }

        /// <summary>
        /// Handles keyboard navigation of the MonitorEvents TreeView for sub item checkboxes 
        /// </summary>
        /// <param name="sender">The TreeViewItem</param>
        /// <param name="keyEventArgs"></param>
        private static void TreeViewItemOnPreviewKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            // Attached to each non-empty group item. Up and Down or Tab move focus between the
            // event boxes of an expanded group and selection between sibling groups. Enter or
            // Space toggle the focused box, or every box of the group. Right expands a collapsed
            // group. Whenever this code moves or toggles something it sets Handled, so the
            // TreeView's own key handling is skipped.
            var treeViewItem = sender as TreeViewItem;
            if (treeViewItem == null)
                return;

            // Siblings are found through the group's Parent, which must be a TreeView; otherwise
            // the key is left to default handling.
            var treeview = treeViewItem.Parent as TreeView;
            if (treeview == null)
                return;


            // Set once the current item has been passed in a scan, so the next item visited is the
            // target.
            var itemFound = false;

            switch (keyEventArgs.Key)
            {
                
                case Key.Up:
                   
                    // In an expanded group the boxes are scanned from last to first, so the box
                    // visited right after the focused one is the one above it.
                    if (treeViewItem.IsExpanded)
                    {

                        // Check items within TreeView (so they are reverse sorted )
                        for (int i = treeViewItem.Items.Count - 1; i >= 0; i--)
                        {
                            var itemCheckBox = treeViewItem.Items[i] as CheckBox;
                            if (itemCheckBox == null)
                                continue;

                            // select the last item
                            if (itemFound)
                            {
                                itemCheckBox.Focus();
                                itemCheckBox.InvalidateVisual();
                                keyEventArgs.Handled = true;
                                return;
                            }

                            // Found the focused box; the next iteration reaches the box above it.
                            if (itemCheckBox.IsFocused)
                                itemFound = true;
                        }

                        // This one has no sub items so select this.
                        if (itemFound)
                        {
                            // The focused box was the group's first one, so focus moves up to the
                            // group item itself.
                            treeViewItem.Focus();
                            return;
                        }

                    }

                    // Check parent TreeView
                    for (int i = treeview.Items.Count - 1; i>=0; i--)
                    {
                        // Siblings are scanned from last to first; after the current group is
                        // passed, the next one visited is the group above it. It is selected, and
                        // if it is expanded its last event box also gets focus.
                        var treeViewCheckBoxItem = treeview.Items[i] as TreeViewItem;
                        if (treeViewCheckBoxItem == null)
                            continue;

                        // select the previous item
                        if (itemFound)
                        {
                            treeViewCheckBoxItem.IsSelected = true;
                            keyEventArgs.Handled = true;

                            if (treeViewCheckBoxItem.IsExpanded)
                            {
                                var lastItem = treeViewCheckBoxItem.Items[treeViewCheckBoxItem.Items.Count - 1] as CheckBox;
                                // When that last child is not a CheckBox the loop goes on, still
                                // marked as found, and selects the group above instead.
                                if (lastItem == null) continue;

                                lastItem.Focus();
                                lastItem.InvalidateVisual();
                            }
                            return;
                        }

                        if (ReferenceEquals(treeViewCheckBoxItem, treeViewItem))
                            itemFound = true;
                    }

                   
                    // The current group was the first one, or was not found among the siblings, so
                    // the first group is selected.
                    var firstItem = treeview.Items[0] as TreeViewItem;
                    if (firstItem == null)
                        return;

                    firstItem.IsSelected = true;
                    keyEventArgs.Handled = true;
                    return;

                // Tab is treated like Down, so tabbing walks the boxes and then the groups and
                // sets Handled as Down does.
                case Key.Tab:
                case Key.Down:

                    // In an expanded group Down moves focus to the box after the focused one, or
                    // to the first box when none is focused.
                    if (treeViewItem.IsExpanded )
                    {

                        // Check items within TreeView
                        foreach (var treeViewItemCheckbox in treeViewItem.Items)
                        {
                            // Each child is cast to CheckBox, which is what TreeViewLoaded places
                            // in every group.
                            var treeViewItemCheckBox = (CheckBox) treeViewItemCheckbox;

                            // select the next item
                            if (itemFound)
                            {
                                treeViewItemCheckBox.Focus();
                                treeViewItemCheckBox.InvalidateVisual();

                                keyEventArgs.Handled = true;
                                return;
                            }

                            if (treeViewItemCheckBox.IsFocused)
                                itemFound = true;
                        }

                        // last item
                        if (!itemFound)
                        {
                            // No box had focus, for instance while the group item itself was
                            // selected, so focus enters at the first box.
                            var item = treeViewItem.Items[0] as CheckBox;
                            if (item == null)
                                return;

                            item.Focus();
                            item.InvalidateVisual();

                            keyEventArgs.Handled = true;
                            return;
                        }

                        // The last box had focus: the marker is reset and the scan below selects
                        // the next group.
                        itemFound = false;
                    }


                    // Selects the sibling group that follows the current one.
                    foreach (var treeViewCheckboxItem in treeview.Items)
                    {
                        var treeViewCheckBoxItem = (TreeViewItem)treeViewCheckboxItem;

                        // select the next item
                        if (itemFound)
                        {
                            treeViewCheckBoxItem.IsSelected = true;
                            keyEventArgs.Handled = true;
                            return;
                        }

                        if (ReferenceEquals(treeViewCheckBoxItem, treeViewItem))
                            itemFound = true;
                    }

                    // Past the last group, or when the current group is not found, selection goes
                    // to the first group.
                    var firstItemInTreeview = treeview.Items[0] as TreeViewItem;
                    if (firstItemInTreeview == null)
                        return;

                    firstItemInTreeview.IsSelected = true;
                    keyEventArgs.Handled = true;

                    return;
                case Key.Return:

                // Space bar used to check/uncheck all event
                case Key.Space:
                   // Enter and Space toggle the focused event box; the first focused match is
                   // toggled and the key marked handled.
                   var checkeditem = from checkboxItem in treeViewItem.Items.Cast<CheckBox>()
                                     where checkboxItem.IsFocused
                                     select checkboxItem;

                   foreach (var check in checkeditem)
                   {
                       check.IsChecked = !check.IsChecked;
                       keyEventArgs.Handled = true;
                       return;
                   }


                   // No box has focus: the header decides one value for the whole group, the
                   // opposite of a checked or unchecked header and true for a partial one.
                   var checkBox = treeViewItem.Header as CheckBox;
                   if (checkBox == null)
                       return;

                   // ReSharper disable once PossibleInvalidOperationException
                   var check2 = checkBox.IsChecked.HasValue ? !checkBox.IsChecked.Value : true;
                    // Boxes are set one by one, each raising TreeViewItemChecked and sending its
                    // own command when its state changes.
                    foreach (var item in treeViewItem.Items.Cast<CheckBox>())
                    {
                        item.IsChecked = check2;
                    }
                    keyEventArgs.Handled = true;
                    return;



                // Expand TreeView on Right 
                case Key.Right:

                    // Right only expands; on an already expanded group the key is left unhandled
                    // for the TreeView.
                    if (!treeViewItem.IsExpanded)
                    {
                        treeViewItem.IsExpanded = true;
                        keyEventArgs.Handled = true;
                    }

                    break;
            }


            
        }

        /// <summary>
        /// Called when the browse button is clicked.  Enables the user to select a log file location.
        /// </summary>
        /// <param name="sender">The browse button</param>
        /// <param name="e">The event args</param>
        private void BrowseClick(object sender, RoutedEventArgs e)
        {

            // Call the ChangeFolderBrowserBoxTitle method in the WPF thread
            var changeTitle = new ChangeTitleDelegate(ChangeFolderBrowserBoxTitle);
            // Queued before the dialog opens. ShowDialog runs a modal message loop on this thread,
            // so the queued retitle can run while the dialog is up. It passes the main window's
            // title.
            Dispatcher.BeginInvoke(changeTitle, RoutedCommands.BoundWindow.Title);

            // The dialog starts at the folder shown on the page and is disposed when the block
            // ends.
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog
                            {
                                ShowNewFolderButton = true,
                                SelectedPath = LogFileFolder.Text,
                                Description = "Select the root location for RTX64 monitoring session logs. Session logs can only be created on local drives."
                            })
            {
                // The main window's Win32 handle, wrapped as an IWin32Window, is passed to
                // ShowDialog as the dialog's owner.
                System.Windows.Forms.IWin32Window win = new WindowWrapper(new WindowInteropHelper(RoutedCommands.BoundWindow).Handle);

                RoutedCommands.BoundWindow.Focus();

                // Cancel or close leaves the folder as it was.
                if (dialog.ShowDialog(win) != System.Windows.Forms.DialogResult.OK)
                    return;

                SetMontoringFolder(dialog.SelectedPath);
            }
        }

        /// <summary>
        /// Sets the manitoring folder
        /// </summary>
        /// <param name="path">The path to the Monitoring folder.</param>
        private void SetMontoringFolder(string path)
        {
            // Compared ignoring case in the current culture: "D:\Logs" and "d:\logs" count as the
            // same folder, so only the GUI is refreshed; a different path is executed through
            // MonitorLogFolderCmd.
            if (string.Compare(path, RoutedCommands.MonitorSubsystem.LogFolder, StringComparison.CurrentCultureIgnoreCase) != 0)
                RoutedCommands.MonitorLogFolderCmd.Execute(path, RoutedCommands.BoundWindow);
            else
                UpDateMonitorFolderGUI();

            // Requests a redraw of the page after either branch.
            InvalidateVisual();
        }

        /// <summary>
        /// Updates the Monitoring Folder GUI - in case new data has been updated.
        /// </summary>
        public void UpDateMonitorFolderGUI()
        {
            // Re-reads the stored folder and rescales the log slider to the free space on its
            // drive.
            LogFileFolder.Text = RoutedCommands.MonitorSubsystem.LogFolder;
            try
            {
                // DriveInfo with Root property matching out path.
                var logDrive =
                    DriveInfo.GetDrives().Where(drive => drive.Name == new DirectoryInfo(LogFileFolder.Text).Root.Name);

                // Double division keeps the fraction: 53,687,353,344 free bytes gives 51,200.25
                // MiB; no matching drive gives 0.
                var sizeDouble =
                    logDrive.Select(drive => Convert.ToDouble(drive.TotalFreeSpace) / (1024.0 * 1024.0))
                            .FirstOrDefault();

                // The maximum is rounded while the ticks use the unrounded value: 51,200.25 gives
                // a maximum of 51,200 and ticks of 5,120.025. Value is set after Maximum so it is
                // not clipped by the previous maximum.
                MonitorLogSlider.Maximum = Math.Round(sizeDouble, 0);
                MonitorLogSlider.Value = RoutedCommands.MonitorSubsystem.LogSizeMax;
                MonitorLogSlider.TickFrequency = sizeDouble / 10;
                MonitorLogSlider.SmallChange = MonitorLogSlider.TickFrequency;
                MonitorLogSlider.LargeChange = MonitorLogSlider.TickFrequency;
            }
            catch (Exception exception)
            {
                // Any exception in this block is passed to Error.DisplayException instead of
                // reaching the caller.
                Error.DisplayException("Error setting Monitoring folder!", exception);
            }
        }

        /// <summary>
        /// Changed the browser folder box to the correct product name - usually not needed but user opening RTXware from different locations
        /// might have different titles in the common dialog boxes.
        /// </summary>
        /// <param name="title">The title - from RTX64 Trace</param>
        private static void ChangeFolderBrowserBoxTitle(string title)
        {
            // A timer callback every 500 ms gives the passed title to every window of this process
            // whose title is non-empty and differs from the main window's, while this thread pumps
            // messages for up to 5 seconds or until one window has been changed. BrowseClick
            // passes the main window's title, so a window changed once matches it and is skipped
            // on later ticks.
            bool titleChanged = false;
            // Read on the calling thread because the timer callback runs on a pool thread, where
            // the WPF window's properties cannot be read.
            string mainWindowTitle = RoutedCommands.BoundWindow.Title;
            TimerCallback tcb = e =>
                {
                    // One 1024-character buffer serves the whole pipeline. LINQ runs Select and
                    // Where for one handle before the next, so the text Where reads is the title
                    // just fetched for that handle.
                    StringBuilder windowTitle = new StringBuilder(1024);
                    try
                    {
                        // ReSharper disable once LoopCanBePartlyConvertedToQuery
                        foreach ( // ReSharper disable once PossibleMultipleEnumeration
                            var hWnd in EnumerateProcessWindowHandles(Process.GetCurrentProcess().Id)
                                .Select(handle => new {handle, len = NativeMethods.GetWindowText(handle, windowTitle, windowTitle.Capacity)})
                                .Where(h => h.len > 0 && String.Compare(windowTitle.ToString(), mainWindowTitle, StringComparison.CurrentCultureIgnoreCase) != 0)
                                .Select(o => o.handle))
                        {

                            // Sets the title and records success, which ends the waiting loop
                            // below. An exception inside a tick is swallowed and only ends that
                            // tick.
                            NativeMethods.SetWindowText(hWnd, title);
                            titleChanged = true;
                        }
                    }
                    catch (Exception)
                    {
                    }
                };
            Timer timer = null;
            try
            {
                DateTime start = DateTime.Now;
                // First tick after 500 ms, then every 500 ms until the timer is disposed.
                const int dueTime = 500; /* .5 second before first execution */
                const int period = 500; /* after the first execution, execute every .5 second */
                // ReSharper disable once AssignNullToNotNullAttribute
                timer = new Timer(tcb, null, dueTime, period);

                // ReSharper disable once PossibleInvalidOperationException
                // ReSharper disable once NotResolvedInText
                while (!titleChanged && (DateTime.Now - start).TotalSeconds < 5)
                {
                    // DoEvents keeps messages flowing on this thread while it waits, and Sleep(0)
                    // yields the rest of the time slice. Any exception ends the wait, and the
                    // timer is disposed in every case.
                    System.Windows.Forms.Application.DoEvents();
                    // ReSharper disable once RedundantArgumentDefaultValue
                    Thread.Sleep(0);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Dispose of the timer
                if (timer != null)
                    timer.Dispose();
            }
        }

        /// <summary>
        /// Returns the drive type of the provide path
        /// This method will only work when the path is local to the host.
        /// </summary>
        /// <param name="path">The path</param>
        /// <returns>Drive Type</returns>
        public static DriveType GetPathDriveType(string path)
        {
            // A path starting with two backslashes is a UNC share and is reported as network
            // without looking at the drives.
            if (path.StartsWith(@"\\"))
                return DriveType.Network;

            // Otherwise the first drive whose name begins the path, ignoring case, gives the type:
            // "d:\logs" matches drive "D:\". No match gives Unknown.
            return DriveInfo.GetDrives().FirstOrDefault(i => path.StartsWith(i.Name, StringComparison.OrdinalIgnoreCase))?.DriveType ?? DriveType.Unknown;
        }

        private void MonitorSettingsPageUnloaded(object sender, RoutedEventArgs e)
        {
            // Undoes the registry subscription made on load, so a page that has been unloaded no
            // longer refreshes on registry changes.
            RoutedCommands.RegistryValueChangedEvent -= RegValueChanged;
        }

        /// <summary>
        /// Collects the windows of every thread of the process through EnumThreadWindows; the
        /// callback returns true to keep the enumeration going. The list is filled completely
        /// before it is returned.
        /// </summary>
        private static IEnumerable<IntPtr> EnumerateProcessWindowHandles(int processId)
        {
            var handles = new List<IntPtr>();

            // ReSharper disable once PossibleNullReferenceException
            // ReSharper disable once LoopCanBeConvertedToQuery
            foreach (ProcessThread thread in Process.GetProcessById(processId).Threads)
            {
                // ReSharper disable once UnusedVariable
                NativeMethods.EnumThreadWindows(thread.Id, (hWnd, lParam) => { handles.Add(hWnd); return true; }, IntPtr.Zero);
            }
            
            return handles;
        }

        private void OpenMonitorUIMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Starts the monitor program by file name through LaunchRelativeShellCmd.
            RoutedCommands.LaunchRelativeShellCmd.Execute("RTX64Monitor.exe", RoutedCommands.BoundWindow);

        }

        /// <summary>
        /// Enter applies the typed folder and then calls MainWindow.AdvanceFocus.
        /// </summary>
        private void LogFileFolder_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SetMontoringFolder(LogFileFolder.Text);
                MainWindow.AdvanceFocus();
            }
        }

        private void LogFileFolder_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the box also applies the typed text, so a folder typed without Enter is
            // still executed; an unchanged path only refreshes the GUI.
            SetMontoringFolder(LogFileFolder.Text);

        }

        #endregion Methods

        #region Nested Types

        /// <summary>
        /// A sortable CheckBox widget 
        /// </summary>
        // ReSharper disable once ClassNeverInstantiated.Local
        internal sealed class SortableCheckBox : CheckBox, IComparable<CheckBox>, IComparable
        {
            /// <summary>
            /// A sorted childeren of RTX Checkbox
            /// </summary>
            /// <param name="other">The other RTX checkbox control</param>
            /// <returns>An int representing the sort order </returns>
            public int CompareTo(CheckBox other)
            {
                // Orders by the text of Content, ignoring case in the current culture; both boxes
                // need non-null Content for ToString to work.
                return String.Compare(Content.ToString(), other.Content.ToString(), StringComparison.CurrentCultureIgnoreCase);
            }

            /// <summary>
            /// Compares checkboxes with an object.
            /// </summary>
            /// <param name="other">The object to compare</param>
            /// <returns></returns>
            public int CompareTo(object other)
            {
                // ReSharper disable once UseNullPropagation
                if (other is CheckBox)
                    return CompareTo((CheckBox) other);

                // Anything that is not a CheckBox sorts before this box.
                return 1;
            }

        }

        /// <summary>
        /// A sortable container TreeViewItem widget
        /// </summary>
        internal sealed class SortableTreeViewItem : TreeViewItem, IComparable<SortableTreeViewItem>, IComparable
        {
            /// <summary>
            /// A sorted childeren of RTX TreeViewItem
            /// </summary>
            /// <param name="other">The other RTX TreeViewItem control</param>
            /// <returns>An int representing the sort order </returns>
            public  int CompareTo(SortableTreeViewItem other)
            {
                // When either header is not a SortableCheckBox the two items compare as equal, so
                // their relative order is not defined.
                if (!(Header is SortableCheckBox && other.Header is SortableCheckBox))
                    return 0;

                // ReSharper disable PossibleInvalidCastException
                var thisCheckbox = (SortableCheckBox) Header;
                var otherCheckbox = (SortableCheckBox)other.Header;
                // ReSharper restore PossibleInvalidCastException

                return thisCheckbox.CompareTo(otherCheckbox);

            }
            /// <summary>
            /// Compares a TreeViewItem with an object.
            /// </summary>
            /// <param name="other">The object to compare</param>
            /// <returns></returns>
            public int CompareTo(object other)
            {
                // ReSharper disable once UseNullPropagation
                if (other is SortableTreeViewItem)
                    return CompareTo((SortableTreeViewItem) other);

                // Anything that is not a SortableTreeViewItem sorts before this item.
                return 1;
            }

        }

        /// <summary>
        /// The group TreeViewItem and the monitor event kind of an event checkbox.
        /// </summary>
        private sealed class TreeViewData
        {
            /// <summary>
            /// Group item whose header shows the group state that this event box feeds into.
            /// </summary>
            public TreeViewItem Item { get; private set; }

            /// <summary>
            /// Event kind written into the MonitorEnableEventCmd parameter.
            /// </summary>
            public MF_EVENT_KIND MonitorEventKind { get; private set; }

            /// <summary>
            /// Built once per event box in TreeViewLoaded and stored in that box's Tag.
            /// </summary>
            public TreeViewData(TreeViewItem item, MF_EVENT_KIND monitorEventKind)
            {
                Item = item;
                MonitorEventKind = monitorEventKind;
            }
        }

        #endregion Nested Types
    }
}
