/*
 * Drives a WPF page that lists the real-time network interfaces and lets the user add, delete,
 * rename and enable them. It also edits the selected interface's properties, its IPv4
 * configurations and its first filter. Loading the page builds one row per interface. Selecting a
 * row sets CurrentInterface, rebuilds the processor combos and pushes every property into
 * PropertyList through SetPropertyListboxItemText. Most edits go out as RoutedCommands taking a
 * comma-joined "friendly name,value" string, while a few set the interface object directly and
 * roll back on failure. NumConfigs gates the IPv4 add, remove and expand controls, and
 * ToggleExpandClick inserts or removes extra IPv4 rows at IpV4ItemIndex, with Expand.Tag holding
 * the toggle state as text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using IntervalZero.RTX64.Config;
using Microsoft.Win32;

namespace Rtx64ControlPanel
{
    public partial class ManageInterfacesandFilters : INotifyPropertyChanged
    {
        #region UI Bindings

        /// <summary>
        /// Count of IPv4 configurations on CurrentInterface, set by UpdateNumConfigs. Each
        /// assignment recomputes both flags, so 12 configurations disable adding, and a single one
        /// disables removing and hides Expand. The flags raise change notifications even when their
        /// value does not change.
        /// </summary>
        internal int NumConfigs
        {
            get { return _numConfigs; }
            set
            {
                _numConfigs = value;
                OnNotifyPropertyChanged("NumConfigs");
                NumConfigsLessThanMax = _numConfigs < 12;
                NumConfigsMoreThanOne = _numConfigs > 1;
            }
        }

        /// <summary>
        /// Bound one-way to IsEnabled of the Add menu items and AddIPV4Button; true while fewer
        /// than 12 configurations exist.
        /// </summary>
        public bool NumConfigsLessThanMax
        {
            get { return _numConfigsLessThanMax; }
            set
            {
                _numConfigsLessThanMax = value;
                OnNotifyPropertyChanged("NumConfigsLessThanMax");
            }
        }


        /// <summary>
        /// Bound to the Remove button, the Remove menu items and the Expand/Collapse menu item;
        /// setting it also shows or hides the Expand button.
        /// </summary>
        public bool NumConfigsMoreThanOne
        {
            get { return _numConfigsMoreThanOne; }
            set
            {
                _numConfigsMoreThanOne = value;
                OnNotifyPropertyChanged("NumConfigsMoreThanOne");      
                
                // When called from a thread without access to Expand, the visibility change is
                // marshalled synchronously through Expand's dispatcher instead of being set
                // directly.
                if (Expand.Dispatcher.CheckAccess())
                {
                    Expand.Visibility = _numConfigsMoreThanOne ? Visibility.Visible : Visibility.Hidden;
                }
                else
                {
                   Expand.Dispatcher.Invoke(() => { Expand.Visibility = _numConfigsMoreThanOne ? Visibility.Visible : Visibility.Hidden; });
                }                
            }
        }
        /// <summary>
        /// Header text for the context menu's expand item, bound one-way. ToggleExpandClick sets it
        /// to Collapse after inserting rows and to Expand after removing them.
        /// </summary>
        public string ExpandMenuItemHeader
        {
            get
            {
                return _expandMenuItemHeader;
            }
            set
            {
                _expandMenuItemHeader = value;
                OnNotifyPropertyChanged("ExpandMenuItemHeader");
            }
        }

        #endregion

        /// <summary>
        /// Refreshes NumConfigs from CurrentInterface and does nothing while no interface is
        /// selected. If reading the configurations throws, the window goes back to the Home page
        /// instead of reporting the error. Several methods call it just before reading NumConfigs,
        /// because commands can change the configuration list between calls.
        /// </summary>
        private void UpdateNumConfigs()
        {
            if (CurrentInterface == null)
                return;

            try
            {
                NumConfigs = CurrentInterface.IPv4Configurations.Length;
            }
            catch (Exception)
            {
                RoutedCommands.BoundWindow.PageFrame.Navigate(new Uri("/Rtx64ControlPanel;component/Home.xaml", UriKind.Relative));
                RoutedCommands.BoundWindow.Focus();
            }
        }

        /// <summary>
        /// Runs asynchronously on the page dispatcher, so it can be called from any thread.
        /// &amp;&amp; binds tighter than ||, so an RTX64 administrator enables the panel alone,
        /// while other users need both CanStackCommandExecute and IsUserAdministrator.
        /// </summary>
        public void EnableDisableControls()
        {
            this.Dispatcher.InvokeAsync(() =>
            {
                AdddRemoveInterfaceStackPanel.IsEnabled = Security.CanStackCommandExecute && Security.IsUserAdministrator || Security.IsUserRtx64Administrator;
            });
        }

        #region private valiable

        private string _expandMenuItemHeader = "Expand";
        /// <summary>
        /// Maps each device's DeviceInstanceId to its position in DeviceComboBoxItem, stored as a
        /// string. SetPropertyListboxItemText parses it back to select or describe the device. Only
        /// UpDateDeviceList fills it.
        /// </summary>
        private readonly Dictionary<string, string> _deviceDict = new Dictionary<string, string>();
        /// <summary>
        /// Held by DeleteInterfaceButtonMouseDown for the whole delete; it is separate from the
        /// static DeletLockObject used when a filter is removed.
        /// </summary>
        private readonly object _deleteLock = new object();
        #endregion

        /// <summary>
        /// _errorWinCoreHit belongs to the instance, so each new page can show the
        /// missing-Windows-cores warning once.
        /// </summary>
        public ManageInterfacesandFilters()
        {
            _errorWinCoreHit = false;
            InitializeComponent();
        }

        /// <summary>
        /// The interface whose properties PropertyList shows. InterfaceListBoxSelectionChanged
        /// clears it while rebuilding the combos and sets it afterwards. The setters and refresh
        /// methods use its friendly name to identify the interface to the commands.
        /// </summary>
        internal IConfigNetworkInterface CurrentInterface
        {
            get; set;
        }      

        /// <summary>
        /// Rebuilds the device combo and _deviceDict together, so the index stored for an id always
        /// equals that device's position in the combo. Dictionary.Add throws if two devices share a
        /// DeviceInstanceId.
        /// </summary>
        private void UpDateDeviceList()
        {
            DeviceComboBoxItem.Items.Clear();
            _deviceDict.Clear();
            int i = 0;
            foreach (var device in RoutedCommands.ConfigDevice.RTX64NetworkDevices)
            {
                DeviceComboBoxItem.Items.Add(new ComboBoxItem() { Content = device.Description, Tag = device });
                _deviceDict.Add(device.DeviceInstanceId, i.ToString());
                ++i;
            }
        }

        /// <summary>
        /// Resets every interface row to its stored FriendlyName: the TextBlock shows it, the
        /// rename TextBox is refilled and hidden, and the properties header follows the selected
        /// row. Rows whose Tag is not an interface are skipped. Rows are expected to have the
        /// layout built by the page loader, with the TextBlock at child 0 and the rename TextBox at
        /// child 1.
        /// </summary>
        public void CleanInterfaceListBox()
        {
            IEnumerable<ListBoxItem> interfaceItems = InterfaceListBox.Items.Cast<ListBoxItem>();

            foreach (ListBoxItem interfaceItem in interfaceItems)
            {
                //Get the actual interface from the tag;
                IConfigNetworkInterface networkInterface = interfaceItem.Tag as IConfigNetworkInterface;
                if (networkInterface == null)
                    continue;

                StackPanel interfaceStackPanel = interfaceItem.Content as StackPanel;
                if (interfaceStackPanel != null && interfaceStackPanel.Children.Count >= 1)
                {

                    TextBlock interfaceTextBlock = interfaceStackPanel.Children[0] as TextBlock;
                    if (interfaceTextBlock != null)
                    {
                        TextBox interfaceNameTextEditBox = interfaceStackPanel.Children[1] as TextBox;
                        if (interfaceNameTextEditBox != null)
                        {
                            interfaceNameTextEditBox.Text = networkInterface.FriendlyName;
                            interfaceTextBlock.Text = networkInterface.FriendlyName;
                            interfaceNameTextEditBox.Visibility = Visibility.Hidden;
                            if (interfaceItem.IsSelected)
                            {
                                this.PropertiesHeader.Text = interfaceNameTextEditBox.Text;
                            }
                            RoutedCommands.BoundWindow.Focus();                            
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Commits an inline rename. The TextBox's Tag holds its ListBoxItem and that item's Tag
        /// holds the interface, so the command receives "old name,new name". On failure the box is
        /// hidden and refilled with the unchanged name before the error is shown; on success the
        /// box is left as it is.
        /// </summary>
        private static void RenameInterface(object o)
        {
            TextBox interfaceNameTextEditBox = o as TextBox;
            if (interfaceNameTextEditBox == null)
                return;

            ListBoxItem interfaceItem = interfaceNameTextEditBox.Tag as ListBoxItem;
            if (interfaceItem == null)
                return;

            //Get the actual interface from the tag;
            IConfigNetworkInterface networkInterface = interfaceItem.Tag as IConfigNetworkInterface;
            if (networkInterface == null)
                return;

            try
            {
                RoutedCommands.SetNetworkInterfaceFriendlyNameCmd.Execute(string.Join(",", new string[] { networkInterface.FriendlyName, interfaceNameTextEditBox.Text }), RoutedCommands.BoundWindow);
                RoutedCommands.BoundWindow.Focus();
            }
            catch (Exception ex)
            {
                interfaceNameTextEditBox.Visibility = Visibility.Hidden;
                interfaceNameTextEditBox.Text = networkInterface.FriendlyName;
                RoutedCommands.BoundWindow.Focus();
                Error.DisplaySetException("friendly name",ex);                
            }
        }

        #region Page Level
        /// <summary>
        /// Page entry point, run on each load. Without the RT-TCP/IP stack the page hides itself
        /// and navigates Home. With zero Windows processors it warns once per instance and requests
        /// Home, but it keeps building the lists. It then registers its help topics, binds
        /// DataContext for the flag bindings and builds one row per configured interface.
        /// </summary>
        private void ManageInterfacesandFiltersPageLoaded(object sender, RoutedEventArgs e)
        {

            if (!Security.IsRttcpIpInstalled)
            {
                Visibility = Visibility.Hidden;
                Error.DisplayError("The RT-TCP/IP stack is not installed!");
                RoutedCommands.BoundWindow.PageFrame.Navigate(new Uri("/Rtx64ControlPanel;component/Home.xaml", UriKind.Relative));
                RoutedCommands.BoundWindow.Focus(); 
                return;
            }

            if (RoutedCommands.ConfigSubsystem.WindowsProcessors == 0 && !_errorWinCoreHit)
            {
                Error.DisplayError("No Window's cores configured.  Please configure the subsytem with the activation utility.");
                RoutedCommands.NavigateToPageCmd.Execute(@"/Rtx64ControlPanel;component/Home.xaml", RoutedCommands.BoundWindow);
                _errorWinCoreHit = true;                
            }

            RoutedCommands.CurrentPage = this;
            RoutedCommands.HelpPage = "/PROJECTS/Control%20Panel/ManageInterfacesAndFilters.htm";
            RoutedCommands.Html5HelpPage = "1013";

            // DataContext = this lets the bindings to NumConfigsLessThanMax, NumConfigsMoreThanOne
            // and ExpandMenuItemHeader resolve on this page. The property list stays disabled and
            // the properties panel hidden until an interface is selected.
            DataContext = this;
            PropertyList.IsEnabled = false;
            PopertiesStackPanel.Visibility = Visibility.Hidden;

            // The device combo is filled before any interface is selected, because the DeviceItem
            // display looks devices up through _deviceDict.
            UpDateDeviceList();
            // The handler is attached only after the combo is filled, and once however often the
            // page loads.
            DeviceComboBoxItem.SelectionChanged -= DeviceComboBoxSelectionChanged;
            DeviceComboBoxItem.SelectionChanged += DeviceComboBoxSelectionChanged;


            // Rows are rebuilt from ConfigRtxNetwork on every load, so each load shows the
            // interfaces as currently configured.
            InterfaceListBox.Items.Clear();

            int i = 0;
            try
            {
                foreach (IConfigNetworkInterface networkInterface in RoutedCommands.ConfigRtxNetwork.GetAllNetworkInterfaces())
                {

                    // Odd rows (i = 1, 3, ...) get the highlighted style, which gives alternating
                    // row colours.
                    var itemStyle = i % 2 == 1 ? RoutedCommands.ControlPanelResourceDict["HilightedListStackPanel"] as Style : RoutedCommands.ControlPanelResourceDict["ListStackPanel"] as Style;
                    var listItem = new ListBoxItem() { Style = itemStyle, Tag = networkInterface };
                    ++i;
                    try
                    {                                               
                        StackPanel newStackPanel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Top };

                        listItem.Content = newStackPanel;
                        
                        // Without a friendly name, the row shows "driver PCI location" instead.
                        newStackPanel.Children.Add(new TextBlock() { Width = 150, Text = string.IsNullOrEmpty(networkInterface.FriendlyName) ? string.Format("{0} {1}", networkInterface.Driver, networkInterface.PciBusLocation) : networkInterface.FriendlyName, ToolTip = "Right Click to Edit" });

                        // The rename TextBox covers the 150-wide name TextBlock through a -153
                        // left margin at width 153, and stays hidden until
                        // RenameInterfaceMenuItemClick shows it. MaxLength limits new names to 13
                        // characters. Its Tag links back to the row for RenameInterface.
                        var interfaceNameTextEditBox = new TextBox() { Margin = new Thickness(-153, 0, 0, 0), Width = 153, MaxLength = 13, Visibility = Visibility.Hidden, Tag = listItem };
                        // Leaving the box commits the rename; pressing Return commits too and
                        // marks the key handled.
                        interfaceNameTextEditBox.LostFocus += (o, args) => { RenameInterface(o as TextBox); };

                        interfaceNameTextEditBox.PreviewKeyDown += (o, args) =>
                        {
                            if (args.Key != Key.Return && args.Key != Key.Return)
                                return;

                            RenameInterface(o);
                            args.Handled = true;
                        };
                        newStackPanel.Children.Add(interfaceNameTextEditBox);



                        // Fills the rest of the row: the list width minus the 150 name column and
                        // 6 more. Index 0 means Enabled and 1 means Disabled, matching the Enabled
                        // flag below.
                        ComboBox cmbBox =
                            new ComboBox() { Width = InterfaceListBox.ActualWidth - 150 - 6, Tag = networkInterface };
                        cmbBox.Items.Add(new ComboBoxItem() { Content = "Enabled" });
                        cmbBox.Items.Add(new ComboBoxItem() { Content = "Disabled" });

                        cmbBox.SelectedIndex = networkInterface.Enabled ? 0 : 1;
                        // Writes Enabled straight to the interface object. If that throws, the
                        // error names the interface by its edit box text and the frame is
                        // refreshed.
                        cmbBox.SelectionChanged += (o, args) =>
                        {
                            IConfigNetworkInterface nic = cmbBox.Tag as IConfigNetworkInterface;
                            if (nic == null)
                                return;

                            try
                            {
                                nic.Enabled = cmbBox.SelectedIndex == 0;
                            }
                            catch (Exception ex)
                            {
                                Error.DisplayException(string.Format("Error {0} interface {1}!", cmbBox.SelectedIndex == 0 ? "enabling" : "disabling", interfaceNameTextEditBox.Text), ex);
                                RoutedCommands.BoundWindow.PageFrame.Refresh();                                
                            }
                        };
                        newStackPanel.Children.Add(cmbBox);
                        InterfaceListBox.Items.Add(listItem);
                    }
                    catch (Exception ex)
                    {
                        // A failure while building one row reports the error and shuts the
                        // application down. A failure while enumerating the interfaces is caught
                        // by the outer handler, which only returns to Home.
                        Error.DisplayException("Error iterating network interfaces", ex);
                        Application.Current.Shutdown();
                    }

                }
            }
            catch (Exception)
            {
                RoutedCommands.BoundWindow.PageFrame.Navigate(new Uri("/Rtx64ControlPanel;component/Home.xaml", UriKind.Relative));
                RoutedCommands.BoundWindow.Focus(); 
            }

            // After the Clear above no row is selected, so this normally falls through. When it
            // does return, the shading and EnableDisableControls below are skipped.
            if (InterfaceListBox.SelectedItem != null)
                return;

            // Selecting row 0 raises the list's SelectionChanged event, so the first interface's
            // properties are shown without a click.
            if (InterfaceListBox.Items.Count > 0)
                InterfaceListBox.SelectedIndex = 0;
            else
            {
                InterfaceListBox.SelectedIndex = -1;
            }

            //Set background
            for (int j = 0; j < PropertyList.Items.Count; j += 2)
            {
                (PropertyList.Items[j] as ListBoxItem).Background = new SolidColorBrush(Color.FromArgb(255, 245, 245, 245));                
            }

            this.EnableDisableControls();
        }

        /// <summary>
        /// Switches PropertyList to the newly selected interface. The collapse step runs first
        /// because UpdateNumConfigs and ToggleExpandClick still see the previous CurrentInterface,
        /// so exactly that interface's extra IPv4 rows are removed. If the event adds nothing or
        /// the row carries no interface, the previous interface is restored.
        /// </summary>
        private void InterfaceListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IConfigNetworkInterface oldNetworkInterface = this.CurrentInterface;
           
            UpdateNumConfigs();
            if (this.NumConfigsMoreThanOne)
            {
                bool expanded;
                // Expand.Tag holds "True" while the extra rows are absent and "False" while they
                // are shown; a Tag that does not parse counts as false. So false here means the
                // rows are shown, and one toggle removes them.
                bool.TryParse(Expand.Tag.ToString(), out expanded);
                if (!expanded)
                {
                    this.ToggleExpandClick(this.Expand, new RoutedEventArgs());                   
                }
            }

            // With CurrentInterface cleared, SetInterruptProcessor, SetReceiveThreadIdealProcessor
            // and SetLinkStatusThreadIdealProcessor return at their null checks. Selection changes
            // raised while the combos below are rebuilt therefore write nothing back to the
            // interface.
            CurrentInterface = null;
            PropertyList.UnselectAll();

            // An event with no added item, such as a plain deselection, keeps the previous
            // interface.
            if (e.AddedItems.Count < 1)
            {
                CurrentInterface = oldNetworkInterface;
                return;
            }

            var stack = e.AddedItems[0] as ListBoxItem;
            if (stack == null)
                return;

            PropertyList.IsEnabled = true;
            IConfigNetworkInterface networkInterface = stack.Tag as IConfigNetworkInterface;
            if (networkInterface == null)
            {
                CurrentInterface = oldNetworkInterface;
                return;
            }

            //Set Interface name in titlebar
            PropertiesHeader.Text = networkInterface.FriendlyName;
            PopertiesStackPanel.Visibility = Visibility.Visible;            
            
            //Populate interrupt and receive combo boxes
            BuildInteruptProcessorComboBox(InteruptProcessorCombox, networkInterface.InterruptIdealProcessor);            
            BuildInteruptProcessorComboBox(ReceiveProcessorCombobox, networkInterface.ReceiveIdealProcessor);            
            BuildInteruptProcessorComboBox(LinkStatusThreadIdealProcessorComboBox, networkInterface.LinkStatusIdealProcessor);            
                        
            // All nine rows are re-enabled on every selection; the virtual NIC check at the end of
            // this method disables them again when needed.
            var itemsToDisable = new ListBoxItem[] { LocationItem, InteruptProcessorItem, IPv6AddressItem, IPv6PrefixItem, InteruptTypeItem, LinkStatusItem, LinkStatusThreadPriorityItem, LinkStatusThreadIdealProcessorItem, ReceiveThreadIdealProcessorItem };
            foreach (var item in itemsToDisable)
                item.IsEnabled = true;

            // From here on, the Set methods act on the new interface.
            CurrentInterface = networkInterface;
            try
            {
                // The first configuration lives in the fixed Ipv4ConfigFirst control;
                // configurations 1 and up appear only as the rows ToggleExpandClick inserts.
                // Detaching before attaching keeps a single Remove handler however many times
                // interfaces are selected. An interface with no configurations throws here and
                // ends in the catch below.
                Ipv4ConfigFirst.Ipv4Configuration = networkInterface.IPv4Configurations[0];
                Ipv4ConfigFirst.RemoveIPV4Button.Click -= RemoveIPV4Button_Click;
                Ipv4ConfigFirst.RemoveIPV4Button.Click += RemoveIPV4Button_Click;

                UpdateNumConfigs();
                
                // Context menu for the IPv4 label. It has Add, enabled while fewer than 12
                // configurations exist, and an Expand/Collapse item whose header follows
                // ExpandMenuItemHeader and which is enabled only with more than one configuration.
                // It is rebuilt on each selection and replaces the previous menu.
                ContextMenu IpV4ControlContextMenu = new ContextMenu();
                MenuItem IpV4AddMenuItem = new MenuItem() { Header = "Add", DataContext = this };
                IpV4AddMenuItem.Click += AddConfigurationMenuItemClick;                
                Binding menuItemAddBinding = new Binding("NumConfigsLessThanMax") { Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                BindingOperations.SetBinding(IpV4AddMenuItem, MenuItem.IsEnabledProperty, menuItemAddBinding);

                IpV4ControlContextMenu.Items.Add(IpV4AddMenuItem);
                Binding iPV4Binding = new Binding("NumConfigsLessThanMax") { Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                BindingOperations.SetBinding(AddIPV4Button, Button.IsEnabledProperty, iPV4Binding);

                // The first configuration's Remove button gets this page as DataContext so its
                // binding finds NumConfigsMoreThanOne; while only one configuration is left, the
                // button is disabled.
                Binding RemoveButtonBinding = new Binding("NumConfigsMoreThanOne") { Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                Ipv4ConfigFirst.RemoveIPV4Button.DataContext = this;
                BindingOperations.SetBinding(Ipv4ConfigFirst.RemoveIPV4Button, Button.IsEnabledProperty, RemoveButtonBinding);

                MenuItem IpV4ExpandMenuItem = new MenuItem() { Header = ExpandMenuItemHeader, DataContext = this };
                IpV4ExpandMenuItem.Click += (s, ex) => { ToggleExpandClick(Expand, new RoutedEventArgs()); };
                Binding headerBinding = new Binding("ExpandMenuItemHeader") { Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };                
                Binding expandMenuItemEnableBinding = new Binding("NumConfigsMoreThanOne") { Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                BindingOperations.SetBinding(IpV4ExpandMenuItem, HeaderedItemsControl.HeaderProperty, headerBinding);
                BindingOperations.SetBinding(IpV4ExpandMenuItem, UIElement.IsEnabledProperty, expandMenuItemEnableBinding);
                IpV4ControlContextMenu.Items.Add(IpV4ExpandMenuItem);

                    IPV4TextBlock.ContextMenu = IpV4ControlContextMenu;
                    // The first-configuration label gets its own Add/Remove menu, whose Remove
                    // item is tied to configuration [0] as it is at this moment.
                    this.CreateIpV4UserControlContextMenu(IPV4FirstLable, Ipv4ConfigFirst);
            }
            catch(Exception ex)
            {
                Error.DisplayException("Error getting IpConfiguration", ex);
            }

            //Insert actual interface properties            
            try
            {
                // Pushes each property into its row. An ideal processor value of 0 is shown as
                // Default, which SetPropertyListboxItemText maps back to combo index 0. Interrupt
                // type and link status go through the display dictionaries; an unmapped value
                // leaves null, which SetPropertyListboxItemText ignores.
                SetPropertyListboxItemText(DriverNameItem, networkInterface.Driver);
                SetPropertyListboxItemText(IPv4AddressItem, networkInterface.Ipv4Address);
                SetPropertyListboxItemText(GatewayItem, networkInterface.Gateway);
                SetPropertyListboxItemText(LocationItem, networkInterface.PciBusLocation);
                SetPropertyListboxItemText(InteruptthreadPriorityItem, networkInterface.InterruptPriority.ToString());

                var proc = networkInterface.InterruptIdealProcessor == 0 ? "Default" : networkInterface.InterruptIdealProcessor.ToString();                
                SetPropertyListboxItemText(InteruptProcessorItem, proc);

                SetPropertyListboxItemText(MTUItem, networkInterface.Mtu.ToString());
                SetPropertyListboxItemText(IPv6AddressItem, networkInterface.Ipv6Address);
                SetPropertyListboxItemText(IPv6PrefixItem, networkInterface.Ipv6Prefix.ToString());
                SetPropertyListboxItemText(ReceiveThreadPriorityItem, networkInterface.ReceivePriority.ToString());

                var rcvproc = networkInterface.ReceiveIdealProcessor == 0 ? "Default" : networkInterface.ReceiveIdealProcessor.ToString();                                
                SetPropertyListboxItemText(ReceiveThreadIdealProcessorItem, rcvproc);

                SetPropertyListboxItemText(NumberofReceiveBuffersItem, networkInterface.NumReceiveBuffers.ToString());
                SetPropertyListboxItemText(NumberofTransmitBuffersItem, networkInterface.NumTransmitBuffers.ToString());

                InterruptTypeIDict.TryGetValue(networkInterface.Interrupt, out string interruptype);
                SetPropertyListboxItemText(InteruptTypeItem, interruptype);

                EnabledDict.TryGetValue(networkInterface.LinkStatus, out string linkstatus);
                SetPropertyListboxItemText(LinkStatusItem, linkstatus);

                SetPropertyListboxItemText(LinkStatusThreadPriorityItem, networkInterface.LinkStatusPriority.ToString());

                var linkstatusproc = networkInterface.LinkStatusIdealProcessor == 0 ? "Default" : networkInterface.LinkStatusIdealProcessor.ToString();                
                SetPropertyListboxItemText(LinkStatusThreadIdealProcessorItem, linkstatusproc);

                // Only the first filter is shown and edited. FilterItem.Tag holds it for
                // FilterEnabledComboBoxSelectionChanged and is cleared first, so no filter from
                // the previous interface remains. Without filters the name is blank and the status
                // reads Disabled.
                FilterItem.Tag = null;
                var filters = networkInterface.GetAllNetworkFilters();

                if (filters.Length != 0)
                {
                    FilterItem.Tag = filters[0];
                    SetPropertyListboxItemText(FilterItem, filters[0].FilterDriver);

                    EnabledDict.TryGetValue(filters[0].FilterEnabled, out string filterenabled);
                    SetPropertyListboxItemText(FilterStatusItem, filterenabled);
                }
                else
                {
                    SetPropertyListboxItemText(FilterItem, string.Empty);
                    SetPropertyListboxItemText(FilterStatusItem, "Disabled");
                }
            }
            catch (Exception ex)
            {
                Error.DisplayException("Error getting Interface", ex);
            }

            // Sits outside the try, so the device row is set even when reading the other
            // properties failed. The loop after it uses a predicate that does not depend on the
            // item, so all nine rows are disabled when the device id equals
            // RTX64VitualNicDeviceIdent, ignoring case, and none are disabled otherwise.
            SetPropertyListboxItemText(DeviceItem, networkInterface.DeviceInstanceID);

            //Disable specifc items for vail driver
            foreach (var listBoxItem in itemsToDisable.Where(listBoxItem => string.Compare(networkInterface.DeviceInstanceID, RTX64VitualNicDeviceIdent, StringComparison.CurrentCultureIgnoreCase) == 0)) listBoxItem.IsEnabled = false;



            // This final refresh leaves NumConfigs, and with it the Add, Remove and Expand
            // controls, matching the new interface.
            UpdateNumConfigs();
        }

        /// <summary>
        /// Handler for the Remove button inside any IPv4ConfigUserControl. It climbs the Parent
        /// chain from the button to the enclosing control and removes that control's configuration.
        /// Marking the event handled stops it from bubbling further.
        /// </summary>
        private void RemoveIPV4Button_Click(object sender, RoutedEventArgs e)
        {

            Button btn = sender as Button;
            if (btn == null)
                return;
            
            FrameworkElement parent = (FrameworkElement)btn.Parent;
            while ((parent as IPv4ConfigUserControl) == null)
                parent = (FrameworkElement)parent.Parent;

            IPv4ConfigUserControl Ipv4Control = (IPv4ConfigUserControl)parent;
            this.RemoveConfiguration(Ipv4Control.Ipv4Configuration);
            e.Handled = true;
        }

        /// <summary>
        /// Remove item of a menu built by CreateIpV4UserControlContextMenu; its Tag carries the
        /// configuration captured when the menu was built.
        /// </summary>
        private void RemoveConfigurationMenuItemClick(object s, RoutedEventArgs ev)
        {
            var ctxItem = s as MenuItem;
            if (ctxItem == null)
                return;

            IConfigIPv4Configuration config = ctxItem.Tag as IConfigIPv4Configuration;
            this.RemoveConfiguration(config);
            ev.Handled = true;
        }
        

        /// <summary>
        /// Removes one IPv4 configuration of CurrentInterface by address through
        /// RemoveIpv4ConfigurationCmd, then repairs the display. The count is read before and after
        /// the command. Only when it dropped is Ipv4ConfigFirst rebound to the new first
        /// configuration and its menu rebuilt, because that menu's Remove item still refers to the
        /// old one. A failing command is reported and nothing changes.
        /// </summary>
        private void RemoveConfiguration(IConfigIPv4Configuration ipconfig)
        {
            this.UpdateNumConfigs();
            int i = NumConfigs;
            try
            {
                RoutedCommands.RemoveIpv4ConfigurationCmd.Execute(string.Join(",", new string[] { CurrentInterface.FriendlyName, ipconfig.IPv4Address }), RoutedCommands.BoundWindow);                
            }
            catch (Exception exception)
            {
                Error.DisplayException("Error deleting IPv4Configuration.", exception);
                return;
            }

            UpdateNumConfigs();
            if (NumConfigs < i)
            {
                var NextConfig = CurrentInterface.IPv4Configurations[0];
                this.Ipv4ConfigFirst.Ipv4Configuration = NextConfig;
                CreateIpV4UserControlContextMenu(IPV4FirstLable, Ipv4ConfigFirst);

                bool expanded;
                bool.TryParse(Expand.Tag.ToString(), out expanded);
                // True means the extra rows are not shown, so there are none to trim.
                if (expanded) return;
                // With the rows shown, there is one row too many for the new count. Example: 3
                // configurations showed extra rows at 4 and 5. After removal NumConfigs is 2, so
                // one row is dropped here. The first toggle then removes NumConfigs - 1 = 1 more,
                // and the second rebuilds one row from configuration [1]. With one configuration
                // left there is nothing to show, so the rows stay collapsed, as for a new one.
                PropertyList.Items.RemoveAt(4);
                ToggleExpandClick(Expand, new RoutedEventArgs());
                if (NumConfigsMoreThanOne)
                    ToggleExpandClick(Expand, new RoutedEventArgs());
            }

        }

        /// <summary>
        /// Adds an IPv4 configuration to CurrentInterface, deriving the address from the last
        /// configuration and reusing its netmask. The last configuration is read at NumConfigs - 1,
        /// so NumConfigs must already be current.
        /// </summary>
        private void AddConfigurationMenuItemClick(object s, RoutedEventArgs ev)
        {
            IConfigNetworkInterface networkInterface = CurrentInterface;
            string lastMask = networkInterface.IPv4Configurations[NumConfigs - 1].Netmask;
            string lastIP = networkInterface.IPv4Configurations[NumConfigs - 1].IPv4Address;
            string[] ips = lastIP.Split('.');

            int lastInt;
            int.TryParse(ips[3], out lastInt);            
            // One flag for each possible fourth octet, 0 to 255, set for addresses that share the
            // last address's first three octets.
            var ipv4Inuse = new bool[256];
            
            foreach (var IPv4Config in networkInterface.IPv4Configurations)
            {
                var configips = IPv4Config.IPv4Address.Split('.');
                bool match = true;
                // Octets are compared as text, so "010" and "10" count as different.
                for (int j = 0; match && j < 3; ++j)
                {
                    if (string.Compare(configips[j], ips[j], StringComparison.CurrentCulture) != 0)
                        match = false;                    
                }

                if (match && configips.Length > 1)
                {
                    int configint;
                    int.TryParse(configips[3], out configint);
                    ipv4Inuse[configint] = true;
                }
            }

            string nextIp = lastIP;
            
            {
                string nextMask = lastMask;
                if (lastInt < MaxIpValue && !ipv4Inuse[lastInt + 1])
                    nextIp = string.Format("{0}.{1}.{2}.{3}", ips[0], ips[1], ips[2], (++lastInt).ToString());                
                else
                {
                    nextIp = string.Format("{0}.{1}.{2}.0", ips[0], ips[1], ips[2]);
                    for (int k = MaxIpValue - 1; k > 0; --k)
                    {
                        if (ipv4Inuse[k] || !ipv4Inuse[k - 1])
                            continue;                        
                        nextIp = string.Format("{0}.{1}.{2}.{3}", ips[0], ips[1], ips[2], k.ToString());
                        break;
                    }
                }

                // Collapses any shown rows before the add, because collapsing removes NumConfigs -
                // 1 rows and must run while the count still matches them. After the command the
                // count is refreshed and one toggle inserts rows for the new total, so the list
                // ends expanded.
                this.UpdateNumConfigs();
                if (this.NumConfigsMoreThanOne)
                {
                    bool expanded;
                    bool.TryParse(Expand.Tag.ToString(), out expanded);
                    if (!expanded)
                    {
                        this.ToggleExpandClick(Expand, new RoutedEventArgs());
                    }
                }

                // The command argument is "name,address,netmask".
                RoutedCommands.AddIpv4ConfigurationCmd.Execute(string.Join(",", new[] { CurrentInterface.FriendlyName, nextIp, nextMask }), RoutedCommands.BoundWindow);
                
                this.UpdateNumConfigs();
                this.ToggleExpandClick(Expand, new RoutedEventArgs());
            }
        }

        /// <summary>
        /// Opens inline rename for the selected interface row: the hidden TextBox at child 1 is
        /// refilled with the current name, shown over the name and focused. Only the first selected
        /// row is handled, and any unexpected row layout ends the method.
        /// </summary>
        private void RenameInterfaceMenuItemClick(object sender, RoutedEventArgs e)
        {
            foreach (var interfaceItem in InterfaceListBox.Items.Cast<object>().Select(item => item as ListBoxItem).Where(interfaceItem => interfaceItem != null && interfaceItem.IsSelected))
            {
                StackPanel interfaceStackPanel = interfaceItem.Content as StackPanel;
                if (interfaceStackPanel == null) 
                    return;
                
                if (interfaceStackPanel.Children.Count < 2) 
                    return;
                
                TextBox interfaceTextEditBox = interfaceStackPanel.Children[1] as TextBox;
                if (interfaceTextEditBox == null)
                    return;

                //Get the actual interface from the tag;
                IConfigNetworkInterface networkInterface = interfaceItem.Tag as IConfigNetworkInterface;
                if (networkInterface == null)
                    return;

                interfaceTextEditBox.Text = networkInterface.FriendlyName;
                interfaceTextEditBox.Visibility = Visibility.Visible;                
                interfaceTextEditBox.Focus();
                return;
            }
        }

        /// <summary>
        /// Shows the AddInterface dialog modally. When it returns true with an interface, a row
        /// built like the page loader's rows is appended and selected. Cancel or a null interface
        /// leaves the page unchanged. The device combo and _deviceDict are rebuilt before the new
        /// interface is selected, so its device lookup sees the current devices.
        /// </summary>
        private void AddNetworkInterfaceMouseDown(object sender, MouseButtonEventArgs e)
        {           
            AddInterface addInterfaceDialog = new AddInterface
            {
                Owner = RoutedCommands.BoundWindow
            };

            bool? result = addInterfaceDialog.ShowDialog();

            if ((!result.HasValue || result.Value == false) || addInterfaceDialog.NetworkInterface == null)
            {
                return;
            }

            this.UpDateDeviceList();

            IConfigNetworkInterface networkInterface = addInterfaceDialog.NetworkInterface;

            var newStackPanel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Top };
            var listItem = new ListBoxItem { Tag = networkInterface };

            try
            {
                listItem.Content = newStackPanel;

                newStackPanel.Children.Add(new TextBlock() { Width = 150, Text = string.IsNullOrEmpty(networkInterface.FriendlyName) ? string.Format("{0} {1}", networkInterface.Driver, networkInterface.PciBusLocation) : networkInterface.FriendlyName, });
                var interfaceNameTextEditBox = new TextBox() { Margin = new Thickness(-153, 0, 0, 0), Width = 153, MaxLength = 13, Visibility = Visibility.Hidden, Tag = listItem };

                interfaceNameTextEditBox.LostFocus += (o, args) => { RenameInterface(o as TextBox); };
                interfaceNameTextEditBox.PreviewKeyDown += (o, args) =>
                {
                    if (args.Key != Key.Return && args.Key != Key.Return)
                        return;

                    RenameInterface(o);
                    args.Handled = true;
                };
                
                newStackPanel.Children.Add(interfaceNameTextEditBox);
                ComboBox cmbBox = new ComboBox() { Width = InterfaceListBox.ActualWidth - 150 - 6, Tag = networkInterface };

                cmbBox.Items.Add(new ComboBoxItem() { Content = "Enabled" });
                cmbBox.Items.Add(new ComboBoxItem() { Content = "Disabled" });

                cmbBox.SelectedIndex = networkInterface.Enabled ? 0 : 1;
                cmbBox.SelectionChanged += (o, args) =>
                {
                    IConfigNetworkInterface nic = cmbBox.Tag as IConfigNetworkInterface;
                    if (nic == null)
                        return;

                    try
                    {
                        nic.Enabled = cmbBox.SelectedIndex == 0;
                    }
                    catch (Exception ex)
                    {
                        Error.DisplayException(string.Format("Error {0} interface!", cmbBox.SelectedIndex == 0 ? "enabling" : "disabling"), ex);
                        RoutedCommands.BoundWindow.PageFrame.Refresh();                        
                    }
                };

                newStackPanel.Children.Add(cmbBox);
                InterfaceListBox.Items.Add(listItem);
            }
            catch (Exception ex)
            {
                Error.DisplayException("Error creating network interfaces!",ex);
                Application.Current.Shutdown();
            }

            // Selecting the last row raises SelectionChanged, so the new interface's properties
            // are shown.
            InterfaceListBox.SelectedIndex = InterfaceListBox.Items.Count - 1;
            InterfaceListBox.InvalidateVisual();

        }

        /// <summary>
        /// Shows text in a property row whose content is a StackPanel with the label at child 0 and
        /// value elements after it. Children are visited from the last down to 1, so every editor
        /// and display element in the row receives the value. A null text, or a row without value
        /// children, is ignored. Combo boxes are handled by row name: text becomes an index, and
        /// some rows also enable or disable dependent rows.
        /// </summary>
        private void SetPropertyListboxItemText(ContentControl item, string text)
        {
            var stackPanel = item.Content as StackPanel;
            if (stackPanel == null || stackPanel.Children.Count <= 1 || text == null)
                return;

            for (int i = stackPanel.Children.Count - 1; i >= 1; --i)
            {
                var element = stackPanel.Children[i];
                if (element == null)
                    continue;

                //IPV4 element
                var userControl = element as IPv4ConfigUserControl;
                // IPv4 rows hold their own configuration, so only a redraw is needed and the
                // remaining children are skipped.
                if (userControl != null)
                {
                    userControl.InvalidateVisual();
                    break; //done with ipv4.
                }

                //try combobox
                var comboBox = element as ComboBox;
                if (comboBox != null)
                {                    
                    var enabled = false;

                    //Disable filter name if status is disabled.
                    if (string.Compare(item.Name, "FilterStatusItem", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        // The filter name row is enabled only while the status reads Enabled. The
                        // status combo then falls through to the Enabled/Disabled selection below.
                        EnabledDictReverse.TryGetValue(text, out enabled);
                        FilterItem.IsEnabled = enabled;
                        FilterItem.InvalidateVisual();
                    }
                    
                    else if (string.Compare(item.Name, "InteruptTypeItem", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        // Maps the display text back to the enum, then finds the combo item whose
                        // Tag string parses to the same number. Unknown text gives the enum's
                        // default value; if no item matches, the selection is left unchanged.
                        InterruptTypeIDictReverse.TryGetValue(text, out NetworkInterface.InterruptType IType);
                        var interuptType = (int)IType;

                        var index = 0;
                        foreach (var item1 in InteruptTypeCombo.Items)
                        {
                            if (int.TryParse((item1 as ComboBoxItem).Tag as string, out int combotype) && combotype == interuptType)
                            {
                                comboBox.SelectedIndex = index;
                                break;
                            }
                            ++index;
                        }
                        comboBox.InvalidateVisual();
                        continue;
                    }

                    else if (string.Compare(item.Name, "DeviceItem", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        // Selects the device by the index _deviceDict recorded; an id that is not
                        // in the combo leaves the selection unchanged.
                        if (!_deviceDict.TryGetValue(text, out string guid) || !int.TryParse(guid, out int deviceIndex))
                            continue;
                        comboBox.SelectedIndex = deviceIndex;
                        comboBox.InvalidateVisual();
                        continue;                        
                    }
                    else if (string.Compare(item.Name, "LinkStatusItem", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        // Link status also switches the two link-status thread rows on or off,
                        // then falls through to select Enabled or Disabled.
                        EnabledDictReverse.TryGetValue(text, out enabled);
                        LinkStatusThreadPriorityItem.IsEnabled = enabled;
                        LinkStatusThreadIdealProcessorItem.IsEnabled = enabled;
                    }

                    else if (string.Compare(item.Name, "InteruptProcessorItem", StringComparison.CurrentCultureIgnoreCase) == 0 || 
                             string.Compare(item.Name, "LinkStatusThreadIdealProcessorItem", StringComparison.CurrentCultureIgnoreCase) == 0 ||
                             string.Compare(item.Name, "ReceiveThreadIdealProcessorItem", StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                        // Processor combos hold Default at index 0 and then cores from
                        // WindowsProcessors upward, so core n sits at n - WindowsProcessors + 1.
                        // Example: with WindowsProcessors 2, "3" selects index 2. Default, or any
                        // other non-number, selects 0.
                        if (int.TryParse(text, out int proc))
                            comboBox.SelectedIndex = proc - (int)RoutedCommands.ConfigSubsystem.WindowsProcessors + 1;
                        else
                            comboBox.SelectedIndex = 0;
                        comboBox.InvalidateVisual();
                        continue;                        
                    }



                    //select Enabled or Disabled
                    var selection = enabled ? 0 : 1;
                    // Index 0 is Enabled and 1 is Disabled. The index is set only when it differs,
                    // which avoids a SelectionChanged for an unchanged value. A combo row that
                    // matched no branch above keeps enabled false and shows Disabled.
                    if (comboBox.SelectedIndex != selection)
                    {
                        comboBox.SelectedIndex = selection;
                        comboBox.InvalidateVisual();
                    }
                    continue;
                }

                //try textbox
                var textBox = element as TextBox;
                if (textBox != null)
                {
                    textBox.Text = text;
                    continue;
                }

                var textBlock = element as TextBlock;
                if (textBlock == null) continue;
                // The device row's TextBlock shows the device description from the combo item at
                // the recorded index, or nothing for an unknown id, instead of the raw instance
                // id.
                if (item.Equals(DeviceItem))
                {
                    if (!_deviceDict.TryGetValue(text, out string guid))
                    {
                        textBlock.Text = string.Empty;
                    }
                    else
                    {
                        int.TryParse(guid, out int deviceIndex);
                        var comboBoxItem = DeviceComboBoxItem.Items[deviceIndex] as ComboBoxItem;
                        if (comboBoxItem != null) textBlock.Text = (string)comboBoxItem.Content;
                    }
                }
                else
                {
                    textBlock.Text = text;
                }
            }
        }

        /// <summary>
        /// Gives the value elements of a property row a common width. An IPv4 row only resizes and
        /// shows its control. Otherwise the ActualWidth of children from index 3 on is taken off
        /// first. Every value element then gets the resulting width, and those after child 1 get a
        /// negative left margin of the same size so they sit on top of child 1. Example: width 300
        /// with a 40-wide child at index 3 leaves 260 and a -260 margin.
        /// </summary>
        private static void SetPropertyListboxItemWidth(ContentControl item, double width)
        {
            if (item == null || width < 0)
                return;

            var stackPanel = item.Content as StackPanel;
            if (stackPanel == null || stackPanel.Children.Count <= 1)
                return;

            int count = stackPanel.Children.Count;

            var userControl = stackPanel.Children[stackPanel.Children.Count - 1] as IPv4ConfigUserControl;
            if (userControl != null)
            {
                userControl.Width = width;
                userControl.Visibility = Visibility.Visible;
                return;
            }

            if (count > 3)
            {
                for (int i = count - 1; i >= 3; --i)
                {
                    var control = stackPanel.Children[i] as Control;
                    if (control != null)
                        width -= control.ActualWidth;
                }
            }

            Thickness leftThickness = new Thickness(-width, 0, 0, 0);
            for (int i = count - 1; i >= 1; --i)
            {
                var element = stackPanel.Children[i];
                if (element == null)
                    continue;

                var listBox = element as ListBox;
                if (listBox != null)
                {
                    listBox.Width = width;
                    if (i > 1)
                        listBox.Margin = leftThickness;
                    element.InvalidateVisual();
                    continue;
                }

                var comboBox = element as ComboBox;
                if (comboBox != null)
                {
                    comboBox.Width = width;
                    if (i > 1)
                        comboBox.Margin = leftThickness;
                    element.InvalidateVisual();
                    continue;
                }

                var textBox = element as TextBox;
                if (textBox != null)
                {
                    textBox.Width = width;
                    if (i > 1)
                        textBox.Margin = leftThickness;
                    element.InvalidateVisual();
                    continue;
                }

                var textBlock = element as TextBlock;
                if (textBlock == null)
                    continue;

                textBlock.Width = width;
                if (i > 1)
                    textBlock.Margin = leftThickness;
                element.InvalidateVisual();
            }
        }

        #endregion
      
        /// <summary>
        /// Deletes the selected interface by friendly name through ConfigRtxNetwork, showing a wait
        /// cursor meanwhile. Success and failure both restore the arrow cursor and refresh the
        /// frame; failure also shows the error. With no selection the user gets a prompt instead.
        /// </summary>
        private void DeleteInterfaceButtonMouseDown(object sender, MouseButtonEventArgs e)
        {
            //Avoid simultaneous delete requests
            lock (_deleteLock)
            {
                try
                {
                    if (InterfaceListBox.SelectedItem == null)
                    {
                        Error.DisplayError("Please select an interface then click delete.");
                        return;
                    }

                    var lbi = InterfaceListBox.SelectedItem as ListBoxItem;
                    if (lbi == null)
                        return;

                    //Get the actual interface from the tag;
                    IConfigNetworkInterface networkInterface = lbi.Tag as IConfigNetworkInterface;
                    if (networkInterface == null)
                        return;

                    RoutedCommands.BoundWindow.Cursor = Cursors.Wait;
                    RoutedCommands.ConfigRtxNetwork.DeleteNetworkInterface(networkInterface.FriendlyName);

                    this.InvalidateVisual();
                    RoutedCommands.BoundWindow.PageFrame.Focus();
                    RoutedCommands.BoundWindow.PageFrame.Refresh();
                    RoutedCommands.BoundWindow.Cursor = Cursors.Arrow;

                }
                catch (Exception ex)
                {
                    RoutedCommands.BoundWindow.Cursor = Cursors.Arrow;
                    RoutedCommands.BoundWindow.PageFrame.Focus();                        
                    RoutedCommands.BoundWindow.PageFrame.Refresh();
                    Error.DisplayException("Error deleting network interface!", ex);
                }
            }
        }

        /// <summary>
        /// Resizes the value editors when the property list changes size. The available width is
        /// the list width minus the label column, and below 10 the resize is skipped. Example: a
        /// 500-wide list with a 180-wide label gives 320, and each row gets 297.
        /// </summary>
        private void PropertyListSizeChanged(object sender, SizeChangedEventArgs e)
        {
            var listBoxWidth = PropertyList.ActualWidth - ProperyLabel.ActualWidth;
            if (listBoxWidth < 10)
                return;
            ValueTextBox.Width = listBoxWidth;
            ValueTextBox.InvalidateVisual();
            foreach (var o in PropertyList.Items)
                SetPropertyListboxItemWidth(o as ListBoxItem, listBoxWidth - 23);//23 for vertical scroll bar
            PropertyList.InvalidateVisual();
        }

        /// <summary>
        /// Swaps display and editors in property rows as the selection moves. A deselected row
        /// shows its display element (child 1) and hides its editors; a selected row hides child 1
        /// and shows the editors after it. The IPv4 address row instead toggles its Address and
        /// Netmask labels, and IPv4 configuration rows keep their controls visible.
        /// </summary>
        private void PropertyListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            if (e.RemovedItems != null)
            {
                foreach (var item in e.RemovedItems)
                {
                    var removeitem = item as ListBoxItem;
                    if (removeitem == null || removeitem == this.IPv4AddressItem || removeitem == this.IpV4FirstListItem)
                    {
                        if (removeitem == this.IPv4AddressItem)
                        {
                            this.AddressLable.IsEnabled = true;
                            this.NetMaskLable.IsEnabled = true;
                        }
                        continue;
                    }

                    //remove the extra stuff we add for editing
                    var stackPanel = removeitem.Content as StackPanel;
                    if (stackPanel == null || stackPanel.Children.Count <= 1)
                        continue;

                    int count = stackPanel.Children.Count;
                    if (stackPanel.Children[count - 1] as IPv4ConfigUserControl != null)
                        continue;//do nothing for IPV4 configuration

                    for (int i = stackPanel.Children.Count - 1; i >= 1; --i)
                    {
                        var element = stackPanel.Children[i];
                        if (element == null)
                            continue;

                        element.Visibility = i == 1 ? Visibility.Visible : Visibility.Hidden;
                    }
                    (item as ListBoxItem).InvalidateVisual();
                }
            }

            if (e.AddedItems == null)
                return;

            foreach (var item in e.AddedItems)
            {
                var additem = item as ListBoxItem;
                if (additem == null || additem == this.IPv4AddressItem || additem == this.IpV4FirstListItem)
                {
                    if (additem == this.IPv4AddressItem)
                    {
                        this.AddressLable.IsEnabled = false;
                        this.NetMaskLable.IsEnabled = false;
                    }
                    continue;
                }

                //show the extra stuff we add for editing
                var stackPanel = additem.Content as StackPanel;
                if (stackPanel == null || stackPanel.Children.Count <= 1)
                    continue;

                int count = stackPanel.Children.Count;
                var userControl = stackPanel.Children[count - 1] as IPv4ConfigUserControl;
                if (userControl != null)
                {
                    userControl.Visibility = Visibility.Visible;
                    // A selected IPv4 configuration row ends the handler, so items added after it
                    // in the same event are not processed.
                    return;
                }

                for (int i = stackPanel.Children.Count - 1; i >= 1; --i)
                {
                    var element = stackPanel.Children[i];
                    if (element == null)
                        continue;

                    element.Visibility = i > 1 ? Visibility.Visible : Visibility.Hidden;
                }
                (item as ListBoxItem).InvalidateVisual();
            }
        }
        
        #region Driver Name
        /// <summary>
        /// Each editable property has a LostFocus handler and a Return key handler that call the
        /// same setter, so a value commits either when the field loses focus or when Return is
        /// pressed.
        /// </summary>
        private void PropertyDriverNameLostFocus(object sender, RoutedEventArgs e)
        {
            SetDriverName(sender);
        }

        private void PropertyDriverNamePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)            
                SetDriverName(sender);
        }

        /// <summary>
        /// Redisplays the driver name stored on the interface; the UpDate and Update methods below
        /// follow the same pattern for their own property.
        /// </summary>
        public void UpDateDriverName()
        {
            if (CurrentInterface == null)
                return;
            var driverName = CurrentInterface.Driver;
            SetPropertyListboxItemText(DriverNameItem, driverName);
            PropertyList.InvalidateVisual();
        }
        /// <summary>
        /// Sends "friendly name,text" to SetNetworkInterfaceDriverCmd without trimming the text. A
        /// command failure is shown as a set error, and the list is redrawn in either case.
        /// </summary>
        private void SetDriverName(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            if (CurrentInterface == null)
                return;

            try
            {
                RoutedCommands.SetNetworkInterfaceDriverCmd.Execute(string.Join(",", new string[] { CurrentInterface.FriendlyName, textBox.Text }), RoutedCommands.BoundWindow);                
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("driver name", ex);             
            }
            PropertyList.InvalidateVisual();
        }

        #endregion 

        #region IpV4 Address
        public void UpDateIpV4Adress()
        {
            if (CurrentInterface == null)
                return;
            var iP4Address = CurrentInterface.Ipv4Address;
            SetPropertyListboxItemText(IPv4AddressItem, iP4Address);
            PropertyList.InvalidateVisual();
        }

        private void PropertyIpv4LostFocus(object sender, RoutedEventArgs e)
        {
            SetIpv4Address(sender);
        }

        private void PropertyIpv4PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)           
                SetIpv4Address(sender);
        }

        /// <summary>
        /// The address is trimmed before it is joined into the command argument.
        /// </summary>
        private void SetIpv4Address(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            string strIpv4 = textBox.Text.Trim();
            if (CurrentInterface == null)
                return;
            
            try
            {

                RoutedCommands.SetNetworkInterfaceIpV4AddressCmd.Execute(string.Join(",", new string[] { CurrentInterface.FriendlyName, strIpv4 }), RoutedCommands.BoundWindow);
                
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("Ipv4 address", ex);             
            }
            PropertyList.InvalidateVisual();
        }
        #endregion 

        #region Gateway
        private void PropertyGatewayLostFocus(object sender, RoutedEventArgs e)
        {
            SetGateway(sender);
        }

        private void PropertyGatewayPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)            
                SetGateway(sender);
        }
        public void UpDateGateway()
        {
            if (CurrentInterface == null)
                return;
            var gateway = CurrentInterface.Gateway;
            SetPropertyListboxItemText(GatewayItem, gateway);
        }
        /// <summary>
        /// The gateway text is trimmed before it goes to SetNetworkInterfaceGatewayCmd.
        /// </summary>
        private void SetGateway(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            string gatewayStr = textBox.Text.Trim();
         
            try
            {
                RoutedCommands.SetNetworkInterfaceGatewayCmd.Execute(string.Join(",", new string[] { CurrentInterface.FriendlyName, gatewayStr }), RoutedCommands.BoundWindow);
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("network gateway", ex);             
            }
            PropertyList.InvalidateVisual();
        }

        #endregion 

        #region PCI Bus Location
        private void PropertyLocationLostFocus(object sender, RoutedEventArgs e)
        {
            SetPciLocation(sender);
        }

        private void PropertyLocationPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)            
                SetPciLocation(sender);
        }
        public void UpDatePCIBusLocation()
        {
            if (CurrentInterface == null)
                return;
            var pciLocation = CurrentInterface.PciBusLocation;
            this.SetPropertyListboxItemText(LocationItem, pciLocation);
        }
        /// <summary>
        /// Also called from DeviceComboBoxSelectionChanged with LocationMaskedText as sender, which
        /// pushes a derived location through the same command.
        /// </summary>
        private void SetPciLocation(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            string pciLocation = textBox.Text.Trim();

            try
            {
                RoutedCommands.SetNetworkInterfacePciBusLocationCmd.Execute(string.Join(",", new string[] { CurrentInterface.FriendlyName, pciLocation }), RoutedCommands.BoundWindow);
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("pci location", ex);             
            }
            PropertyList.InvalidateVisual();
        }

        #endregion 

        #region Interrupt Thread Priority
        private void PropertyInterruptThreadPriorityLostFocus(object sender, RoutedEventArgs e)
        {
            SetInterruptThreadPriority(sender);
        }

        private void PropertyInterruptThreadPriorityPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)            
                SetInterruptThreadPriority(sender);
        }
        public void UpDateInterruptPriority()
        {
            if (CurrentInterface == null)
                return;
            uint interruptPriority = CurrentInterface.InterruptPriority;
            this.SetPropertyListboxItemText(InteruptthreadPriorityItem, interruptPriority.ToString());
        }
        /// <summary>
        /// Sends the priority text exactly as typed.
        /// </summary>
        private void SetInterruptThreadPriority(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            string priority = textBox.Text;
            
            try
            {
                RoutedCommands.SetNetworkInterfaceInterruptPriorityCmd.Execute(string.Join(",", new string[] { CurrentInterface.FriendlyName, priority }), RoutedCommands.BoundWindow);
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("interrupt thread priority", ex);             
            }
            PropertyList.InvalidateVisual();
        }

        #endregion 

        #region Interrupt Ideal Prcoessor
        /// <summary>
        /// Shows the interrupt ideal processor, with 0 as Default, which SetPropertyListboxItemText
        /// turns into combo index 0.
        /// </summary>
        public void UpdateInteruptProcessor()
        {

            var idealInterruptProcessor = CurrentInterface.InterruptIdealProcessor == 0 ? "Default" : CurrentInterface.InterruptIdealProcessor.ToString();
            
            this.SetPropertyListboxItemText(InteruptProcessorItem, idealInterruptProcessor);
            this.PropertyList.InvalidateVisual();
        }

        /// <summary>
        /// Receives the core number from the selected combo item's Tag, where 0 stands for Default.
        /// </summary>
        private void SetInterruptProcessor(uint val)
        {
            if (CurrentInterface == null)
                return;

            try
            {
                RoutedCommands.SetNetworkInterfaceInteruptIdealProcessorCmd.Execute(string.Join(",", new[] { CurrentInterface.FriendlyName, val.ToString() }), RoutedCommands.BoundWindow);
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("interrupt ideal processor", ex);             
            }
            PropertyList.InvalidateVisual();


        }
        #endregion 

        #region Property MTU 
        private void PropertyMTULostFocus(object sender, RoutedEventArgs e)
        {
            SetMTU(sender);
        }

        private void PropertyMTUPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
                SetMTU(sender);
        }
        public void UpDateMtu()
        {
            if (CurrentInterface == null)
                return;

            this.SetPropertyListboxItemText(MTUItem, CurrentInterface.Mtu.ToString());
        }

        /// <summary>
        /// The MTU text goes to the command without being parsed here.
        /// </summary>
        private void SetMTU(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            string MTU = textBox.Text;

            try
            {

                RoutedCommands.SetNetworkInterfaceMtuCmd.Execute(string.Join(",", new string[] { CurrentInterface.FriendlyName, MTU }), RoutedCommands.BoundWindow);
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("maximum transmission unit (MTU)", ex);            
            }
            PropertyList.InvalidateVisual();
        }
        #endregion 

        #region IPv6 Address
        private void PropertyIPv6AddressLostFocus(object sender, RoutedEventArgs e)
        {
            SetIPv6Address(sender);
        }

        private void PropertyIPv6AddressPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
                SetIPv6Address(sender);
        }
        public void UpDateIpV6Addrress()
        {
            if (CurrentInterface == null)
                return;
            string iP6Address = CurrentInterface.Ipv6Address;
            this.SetPropertyListboxItemText(IPv6AddressItem, iP6Address);         
        }

        /// <summary>
        /// Sets the IPv6 address on the interface object directly instead of through a command. An
        /// unchanged value, ignoring case, does nothing. Otherwise Validate.ValidateIpV6Address
        /// must accept it, and if validation or the assignment throws, the previous address is
        /// written back and redisplayed.
        /// </summary>
        private void SetIPv6Address(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            if (string.Compare(CurrentInterface.Ipv6Address, textBox.Text, StringComparison.CurrentCultureIgnoreCase) == 0)
                return;

            var oldIp = CurrentInterface.Ipv6Address;         

            try
            {
                Validate.ValidateIpV6Address(textBox.Text);
                CurrentInterface.Ipv6Address = textBox.Text;
                this.SetPropertyListboxItemText(IPv6AddressItem, CurrentInterface.Ipv6Address);
                this.PropertyList.InvalidateVisual();
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("IPv6 address", ex);
                //reset the Interface.
                CurrentInterface.Ipv6Address = oldIp;                
                this.SetPropertyListboxItemText(IPv6AddressItem, CurrentInterface.Ipv6Address);
                this.PropertyList.InvalidateVisual();
            }
        }
        #endregion 

        #region IPv6 Prefix
        private void PropertyIPv6PrefixLostFocus(object sender, RoutedEventArgs e)
        {
            SetIPv6Prefix(sender);
        }

        private void PropertyIPv6PrefixPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)            
                SetIPv6Prefix(sender);
        }
        public void UpDateIpV6Prefix()
        {
            if (CurrentInterface == null)
                return;
            string iP6Prefix = CurrentInterface.Ipv6Prefix.ToString();
            this.SetPropertyListboxItemText(IPv6PrefixItem, iP6Prefix);         
        }

        /// <summary>
        /// Unlike the IPv6 address, the prefix goes through SetNetworkInterfaceIpv6PrefixCmd as raw
        /// text.
        /// </summary>
        private void SetIPv6Prefix(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            string ip = textBox.Text;
            try
            {
                RoutedCommands.SetNetworkInterfaceIpv6PrefixCmd.Execute(string.Join(",", new string[] { CurrentInterface.FriendlyName, ip }), RoutedCommands.BoundWindow);
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("IPv6 prefix", ex);
            }
            PropertyList.InvalidateVisual();
        }
        #endregion 

        #region Receive Thread Priority
        private void PropertyReceiveThreadPriorityLostFocus(object sender, RoutedEventArgs e)
        {
            SetThreadPriority(sender);
        }

        private void PropertyReceiveThreadPriorityPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
                SetThreadPriority(sender);
        }
        public void UpdateReceivePriority()
        {
            if (CurrentInterface == null)
                return;
            uint receivePriority = CurrentInterface.ReceivePriority;
            this.SetPropertyListboxItemText(ReceiveThreadPriorityItem, receivePriority.ToString());         
        }

        /// <summary>
        /// The receive thread priority is parsed as uint, so non-numbers and negatives are rejected
        /// and the box is reset to the stored value. An unchanged value does nothing. Otherwise the
        /// value is written directly to the interface, and if that throws, the old value is
        /// restored and shown.
        /// </summary>
        private void SetThreadPriority(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            var textValue = textBox.Text;
            uint newValue;

            var parseSuccess = uint.TryParse(textValue, out newValue);

            if (!parseSuccess)
            {
                Error.DisplayParseError("receive thread priority", textValue);
                textBox.Text = CurrentInterface.ReceivePriority.ToString();
                return;
            }

            if (CurrentInterface.ReceivePriority == newValue)
                return;

            var backup = CurrentInterface.ReceivePriority;
            try
            {
                CurrentInterface.ReceivePriority = newValue;
                this.SetPropertyListboxItemText(ReceiveThreadPriorityItem, CurrentInterface.ReceivePriority.ToString());
                this.PropertyList.InvalidateVisual();
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("receive thread priority", ex);
                CurrentInterface.ReceivePriority = backup;
                this.SetPropertyListboxItemText(ReceiveThreadPriorityItem, CurrentInterface.ReceivePriority.ToString());
                this.PropertyList.InvalidateVisual();
            }
            
        }

        #endregion 

        #region Link Status Thread Priority
        private void PropertyLinkStatusThreadPriorityLostFocus(object sender, RoutedEventArgs e)
        {
            SetLinkStatusThreadPriority(sender);
        }

        private void PropertyLinkStatusThreadPriorityPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
                SetLinkStatusThreadPriority(sender);
        }
        public void UpDateLinkStatusPriority()
        {
            if (CurrentInterface == null)
                return;
            uint linkPriority = CurrentInterface.LinkStatusPriority;
            this.SetPropertyListboxItemText(LinkStatusThreadPriorityItem, linkPriority.ToString());
        }

        private void SetLinkStatusThreadPriority(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            string priority = textBox.Text;
            try
            {
                RoutedCommands.SetNetworkInterfaceLinkStatusPriorityCmd.Execute(string.Join(",", new string[] { CurrentInterface.FriendlyName, priority }), RoutedCommands.BoundWindow);
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("link status thread priority", ex);
            }
            PropertyList.InvalidateVisual();
        }
        #endregion 

        #region Receive Thread Ideal Processor

        
        public void UpdateReceiveThreadIdealProcessor()
        {

            var idealRecieveProcessor = CurrentInterface.ReceiveIdealProcessor == 0 ? "Default" : CurrentInterface.ReceiveIdealProcessor.ToString();
            
            this.SetPropertyListboxItemText(ReceiveThreadIdealProcessorItem, idealRecieveProcessor);
            this.PropertyList.InvalidateVisual();
        }

        private void SetReceiveThreadIdealProcessor(uint val)
        {
            if (CurrentInterface == null)
                return;

            try
            {
                RoutedCommands.SetNetworkInterfaceReceiveIdealProcessorCmd.Execute(string.Join(",", new string[] { CurrentInterface.FriendlyName, val.ToString() }), RoutedCommands.BoundWindow);
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("receive thread ideal processor", ex);
            }
            PropertyList.InvalidateVisual();


        }

        #endregion 

        #region Link Status Ideal Prcoessor 

        public void UpdateLinkProcessor()
        {

            var linkideal = CurrentInterface.LinkStatusIdealProcessor == 0 ? "Default" : CurrentInterface.LinkStatusIdealProcessor.ToString();

            this.SetPropertyListboxItemText(LinkStatusThreadIdealProcessorItem, linkideal);
            this.PropertyList.InvalidateVisual();
        }

        private void SetLinkStatusThreadIdealProcessor(uint val)
        {
            if (CurrentInterface == null)
                return;

            try
            {
                RoutedCommands.SetNetworkInterfaceLinkStatusIdealProcessorCmd.Execute(string.Join(",", new string[] { CurrentInterface.FriendlyName, val.ToString() }), RoutedCommands.BoundWindow);
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("receive thread ideal processor", ex);                
            }
            PropertyList.InvalidateVisual();


        }

        #endregion 

        #region Receive Number of Buffers
        private void PropertyReceiveNumbuffersLostFocus(object sender, RoutedEventArgs e)
        {
            SetReceiveNumbuffers(sender);
        }

        private void PropertyReceiveNumbuffersPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)            
                SetReceiveNumbuffers(sender);
        }
        public void UpdateNumReceiveBuffers()
        {
            if (CurrentInterface == null)
                return;
            uint numReceiveBuffers = CurrentInterface.NumReceiveBuffers;
            this.SetPropertyListboxItemText(NumberofReceiveBuffersItem, numReceiveBuffers.ToString());         
        }

        /// <summary>
        /// The receive buffer count goes through a command as text, whereas the transmit buffer
        /// count below is parsed and set directly.
        /// </summary>
        private void SetReceiveNumbuffers(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            var receiveBufferStr = textBox.Text;

            try
            {           
                RoutedCommands.SetNetworkInterfaceNumReceiveBuffersCmd.Execute(string.Join(",", new[] { CurrentInterface.FriendlyName, receiveBufferStr }), RoutedCommands.BoundWindow);


            }
            catch (Exception ex)
            {
                Error.DisplaySetException("receive buffers", ex);
            }
            PropertyList.InvalidateVisual();
        }
        #endregion 

        #region Transmit Number of Buffers
        private void PropertyTransmitNumbuffersLostFocus(object sender, RoutedEventArgs e)
        {
            SetTransmitNumbuffers(sender);
        }

        private void PropertyTransmitNumbufferPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)           
                SetTransmitNumbuffers(sender);
        }
        public void UpdateNumTransmitBuffers()
        {
            if (CurrentInterface == null)
                return;
            uint transmitBuffers = CurrentInterface.NumTransmitBuffers;
            this.SetPropertyListboxItemText(NumberofTransmitBuffersItem, transmitBuffers.ToString());         
        }

        /// <summary>
        /// Follows the same parse, unchanged-value and rollback steps as SetThreadPriority, for
        /// NumTransmitBuffers. Example: "-1" fails uint parsing, and the box returns to the stored
        /// count.
        /// </summary>
        private void SetTransmitNumbuffers(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            string textValue = textBox.Text;
            uint newValue;
            bool parseSucess = uint.TryParse(textValue,out newValue);

            if (!parseSucess)
            {
                Error.DisplayParseError("transmit buffers", textValue);
                textBox.Text = CurrentInterface.NumTransmitBuffers.ToString();
                return;
            }

            if (CurrentInterface.NumTransmitBuffers == newValue)
                return;

            var backup = CurrentInterface.NumTransmitBuffers;

            try
            {
                CurrentInterface.NumTransmitBuffers = newValue;
                this.SetPropertyListboxItemText(NumberofTransmitBuffersItem, CurrentInterface.NumTransmitBuffers.ToString());
                this.PropertyList.InvalidateVisual();
            }
            catch (Exception ex)
            { 
                Error.DisplaySetException("transmit buffers", ex);              
                CurrentInterface.NumTransmitBuffers = backup;
                this.SetPropertyListboxItemText(NumberofTransmitBuffersItem, CurrentInterface.NumTransmitBuffers.ToString());
                this.PropertyList.InvalidateVisual();
            }          
        }
        #endregion 

        #region Filter Name
        private void PropertyFilternameLostFocus(object sender, RoutedEventArgs e)
        {
            SetFiltername(sender);
        }

        /// <summary>
        /// Return commits the name and is marked handled, so the key goes no further.
        /// </summary>
        private void PropertyFilternamePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Return && e.Key != Key.Return)
                return;

            SetFiltername(sender);
            e.Handled = true;
        }

        /// <summary>
        /// Raised by OnNotifyPropertyChanged; the one-way bindings created in code, with this page
        /// as DataContext, listen to it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Edits the interface's first filter from the filter name box. If a filter exists, empty
        /// text deletes it (when it has a driver) under DeletLockObject, clears the name and status
        /// rows and refreshes the frame; other text replaces its driver path. If no filter exists,
        /// non-empty text creates an enabled one and shows its status. Any non-empty text is
        /// finally shown as the filter name.
        /// </summary>
        private void SetFiltername(object sender)
        {
            var textBox = sender as TextBox;
            if (textBox == null)
                return;

            var filters = CurrentInterface.GetAllNetworkFilters();
            if (filters.Length != 0)
            {
                if (string.IsNullOrEmpty(textBox.Text))
                {
                    lock (DeletLockObject)
                    {
                        if (!string.IsNullOrEmpty(filters[0].FilterDriver))
                            CurrentInterface.DeleteNetworkFilter(filters[0].FilterDriver);
                        SetPropertyListboxItemText(FilterItem, string.Empty);
                        SetPropertyListboxItemText(FilterStatusItem, string.Empty);
                        RoutedCommands.BoundWindow.PageFrame.Focus();                        
                        RoutedCommands.BoundWindow.PageFrame.Refresh();
                    }                    
                }
                else
                {
                    filters[0].FilterDriver = textBox.Text;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(textBox.Text))
                {
                    var newFilter = CurrentInterface.CreateNetworkFilter(textBox.Text, true, 0);
                    EnabledDict.TryGetValue(newFilter.FilterEnabled, out string filterenabled);
                    SetPropertyListboxItemText(FilterStatusItem, filterenabled);
                }
            }

            if (string.IsNullOrEmpty(textBox.Text))
                return;

            SetPropertyListboxItemText(FilterItem, textBox.Text);
            this.FilterItem.InvalidateVisual();
            this.FilterStatusItem.InvalidateVisual();
        }
        #endregion 

        #region Property Interrupt Type 
        public void UpdateInterruptType()
        {
            if (CurrentInterface == null)
                return;
            InterruptTypeIDict.TryGetValue(CurrentInterface.Interrupt, out string interrupttype);
            SetPropertyListboxItemText(InteruptTypeItem, interrupttype);
        }

        /// <summary>
        /// Receives the display text, such as "MSI-X", not the enum value.
        /// </summary>
        private void SetInteruptType(string newval)
        {
            try
            {
                RoutedCommands.SetNetworkInterfaceInterrupTypeCmd.Execute(string.Join(",", new string[] { CurrentInterface.FriendlyName, newval }), RoutedCommands.BoundWindow);
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("interrupt type", ex);
            }
            PropertyList.InvalidateVisual();
        }

        /// <summary>
        /// Passes the selected item's text content to SetInteruptType; items without string content
        /// are ignored.
        /// </summary>
        private void InterruptTypeComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo == null)
                return;

            var comboItem = combo.SelectedItem as ComboBoxItem;
            if (comboItem == null)
                return;

            var content = comboItem.Content as string;
            if (content == null)
                return;

            SetInteruptType(content);
        }
        #endregion 

        #region Filter Enabled 
        /// <summary>
        /// Applies the Enabled/Disabled choice to the filter held in FilterItem.Tag, and unknown
        /// text counts as disabled. If the assignment throws, the previous state is restored and
        /// shown. With no filter, only the status row changes.
        /// </summary>
        private void FilterEnabledComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox == null)
                return;
       
            var comboItem = comboBox.SelectedItem as ComboBoxItem;
            if (comboItem == null)
                return;

            var content = comboItem.Content as string;
            if (content == null)
                return;

            EnabledDictReverse.TryGetValue(content, out bool enabled);
            var filter = FilterItem.Tag as IConfigNetworkFilter;

            if (filter != null)
            {
                var lastState = filter.FilterEnabled;
                try
                {
                    filter.FilterEnabled = enabled;
                }
                catch (Exception ex)
                {
                    Error.DisplaySetException("filter enabled", ex);
                    filter.FilterEnabled = lastState;
                    EnabledDict.TryGetValue(filter.FilterEnabled, out var filterenabled);
                    SetPropertyListboxItemText(FilterStatusItem, filterenabled);
                    PropertyList.InvalidateVisual();
                    return;
                }
            }

            SetPropertyListboxItemText(FilterStatusItem, content);
            PropertyList.InvalidateVisual();
        }
        #endregion 

        #region Property Link Status

        public void UpDateLinkStatus()
        {
            if (CurrentInterface == null)
                return;
            EnabledDict.TryGetValue(CurrentInterface.LinkStatus, out string linkstatus);
            SetPropertyListboxItemText(LinkStatusItem, linkstatus);
        }

        /// <summary>
        /// Sends "name,Enabled" or "name,Disabled", as chosen in the link status combo.
        /// </summary>
        private void SetLinkStatus(string newVal)
        {

            try
            {
                RoutedCommands.SetNetworkInterfaceLinkStatusCmd.Execute(string.Join(",", new[] { CurrentInterface.FriendlyName, newVal }), RoutedCommands.BoundWindow);
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("link status", ex);
            }
            PropertyList.InvalidateVisual();
        }
        private void LinkEnabledComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var combo = sender as ComboBox;
            if (combo == null)
                return;

            var comboItem = combo.SelectedItem as ComboBoxItem;
            if (comboItem == null)
                return;

            var content = comboItem.Content as string;
            if (content == null)
                return;
            SetLinkStatus(content);
        }
        #endregion 

        #region Select Driver
        /// <summary>
        /// Lets the user pick a driver file, starting in BasePath, and sends its full path through
        /// SetNetworkInterfaceDriverCmd. The stored driver name is redisplayed afterwards in every
        /// case, so a rejected path does not stay on screen.
        /// </summary>
        private void SelectDriverButtonClicked(object sender, RoutedEventArgs e)
        {
            var openDialog = new OpenFileDialog
            {
                Title = "Select Driver",
                InitialDirectory = RoutedCommands.BasePath,
                Filter = "rtdll files (*.rtdll)|*.rtdll|All files (*.*)|*.*",
                RestoreDirectory = true
            };

            bool? result = openDialog.ShowDialog();
            if (!result.HasValue || !result.Value)
                return;

            try
            {
                RoutedCommands.SetNetworkInterfaceDriverCmd.Execute(string.Join(",", new string[] { CurrentInterface.FriendlyName, openDialog.FileName }), RoutedCommands.BoundWindow);
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("driver name", ex);             
            }
            this.UpDateDriverName();            
        }
        #endregion 

        #region Device GUID
        /// <summary>
        /// Handles a device choice for the selected interface, and acts only when the
        /// DeviceInstanceId differs. The new id is set on the interface, a PCI location is derived
        /// and committed through the location setter, and the driver is looked up in
        /// DriverList.xml. A found driver is set and shown, and the virtual NIC rows are updated;
        /// if none is found the method returns before those steps.
        /// </summary>
        private void DeviceComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var device = sender as ComboBox;
            if (device == null)
                return;

            if (e.AddedItems.Count == 0)
                return;

            var comboItem = e.AddedItems[0] as ComboBoxItem;
            if (comboItem == null)
                return;

            IConfigRtx64Device selectedDevice = comboItem.Tag as IConfigRtx64Device;           
            if (selectedDevice == null)
                return;
            
            if (this.CurrentInterface != null && this.CurrentInterface.DeviceInstanceID != ((IConfigDevice)selectedDevice).DeviceInstanceId)
            {
                this.CurrentInterface.DeviceInstanceID = ((IConfigDevice)selectedDevice).DeviceInstanceId;
                SetPropertyListboxItemText(DeviceItem, ((IConfigDevice)selectedDevice).DeviceInstanceId);
                // Default location, used when the device reports none or does not give exactly
                // three non-empty parts. Example: "2;0;1" is kept, while "2;0" gives 0;0;0.
                var PciBusLocation = string.Format("{0};{1};{2}", "0", "0", "0");

                if (!string.IsNullOrEmpty(((IConfigDevice)selectedDevice).PCIBusLocation))
                {
                    var loc = ((IConfigDevice)selectedDevice).PCIBusLocation.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                    if (loc.Length == 3)
                        PciBusLocation = string.Format("{0};{1};{2}", loc[0], loc[1], loc[2]);
                }
                LocationMaskedText.Text = PciBusLocation;
                // Calls the LostFocus handler directly, so the location is committed as if the
                // field had lost focus.
                PropertyLocationLostFocus(LocationMaskedText, null);
 

                var driverName = GetDriverForDevice(((IConfigDevice)selectedDevice).DeviceInstanceId);
                if (string.IsNullOrEmpty(driverName)) 
                    return;
              
                CurrentInterface.Driver = driverName;
                DriverNameTextBox.Text = driverName;
                SetPropertyListboxItemText(DriverNameItem, driverName);
             
                //Disable specifc items for vail driver
                var itemsToDisable = new ListBoxItem[] { LocationItem, InteruptProcessorItem, IPv6AddressItem, IPv6PrefixItem, InteruptTypeItem };
                // These five rows are enabled unless the new device id equals
                // RTX64VitualNicDeviceIdent, ignoring case.
                foreach (var listBoxItem in itemsToDisable) listBoxItem.IsEnabled = string.Compare(CurrentInterface.DeviceInstanceID, RTX64VitualNicDeviceIdent, StringComparison.CurrentCultureIgnoreCase) != 0;                                
            }
            this.PropertyList.InvalidateVisual();         
        }

        #endregion 

        #region Select Filter GUID
        /// <summary>
        /// Chooses a filter file. An existing first filter gets the new path; otherwise a new
        /// enabled filter is created and its status shown. The path is shown as the filter name in
        /// both cases.
        /// </summary>
        private void SelectFilterButtonClicked(object sender, RoutedEventArgs e)
        {
            var openDialog = new OpenFileDialog
            {
                Title = "Select Interface Filter",
                InitialDirectory = RoutedCommands.BasePath,
                Filter = "rtdll files (*.rtdll)|*.rtdll|All files (*.*)|*.*",
                RestoreDirectory = true
            };

            bool? result = openDialog.ShowDialog();

            if (!result.HasValue || !result.Value)
                return;

            var filters = CurrentInterface.GetAllNetworkFilters();
            if (filters.Length != 0)
            {
                filters[0].FilterDriver = openDialog.FileName;
            }
            else
            {
                var filter = CurrentInterface.CreateNetworkFilter(openDialog.FileName, true, 0);
                EnabledDict.TryGetValue(filter.FilterEnabled, out string filterenabled);
                SetPropertyListboxItemText(FilterStatusItem, filterenabled);
            }

            SetPropertyListboxItemText(FilterItem, openDialog.FileName);
        }

        #endregion

        #region Find Driver for GUID
        /// <summary>
        /// Finds the driver for a device in BasePath\RTX64ControlPanelItems\DriverList.xml. Ids
        /// that start with pci\ in any case are matched by vendor and device id, and all others by
        /// exact LegacyID. Empty input and no match both give an empty string. A missing or
        /// malformed file makes XDocument.Load throw out of this method.
        /// </summary>
        public static string GetDriverForDevice(string deviceInstanceId)
        {
            if (string.IsNullOrEmpty(deviceInstanceId))
                return string.Empty;

            return 
                !deviceInstanceId.ToLower().StartsWith("pci\\") ? GetDriverforLegacyDevice(deviceInstanceId) :
                GetDriverforPciDevice(deviceInstanceId);           
        }

        /// <summary>
        /// A legacy id must equal a Device element's LegacyID text, ignoring case. Device elements
        /// that lack DriverName or LegacyID are skipped, and the first match wins.
        /// </summary>
        private static string GetDriverforLegacyDevice(string deviceInstanceId)
        {
            string path = Path.Combine(RoutedCommands.BasePath, "RTX64ControlPanelItems\\", "DriverList.xml");
            XDocument xmlDoc = XDocument.Load(path);

            var drivers = xmlDoc.Descendants("Device").Select(device => new
            {
                DriverName = device.Element("DriverName"),
                LegacyID = device.Element("LegacyID")
            });

            foreach (var driver in drivers)
            {
                if (driver.DriverName == null || driver.LegacyID == null)
                    continue;

                string driverName = driver.DriverName.Value;
                string legacyId = driver.LegacyID.Value;
                try
                {
                    if (string.Compare(deviceInstanceId, legacyId, StringComparison.CurrentCultureIgnoreCase) == 0)
                        return driverName;
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// The XML holds hex ids with a 0x prefix; replacing it with dev_ and ven_ turns them into
        /// tokens found in PCI instance ids, compared in lower case by substring. Example: DeviceID
        /// 0x1A2B and VenderID 0xABCD match any id containing dev_1a2b and ven_abcd. The first
        /// Device element that matches both wins.
        /// </summary>
        private static string GetDriverforPciDevice(string deviceInstanceId)
        {
            string deviceIdLower = deviceInstanceId.ToLower();
            string path = Path.Combine(RoutedCommands.BasePath, "RTX64ControlPanelItems\\", "DriverList.xml");
            XDocument xmlDoc = XDocument.Load(path);

            var drivers = xmlDoc.Descendants("Device").Select(device => new
            {
                DriverName = device.Element("DriverName"),
                DeviceID = device.Element("DeviceID"),
                VenderID = device.Element("VenderID"),
            });

            foreach (var driver in drivers)
            {
                if (driver.DriverName == null || driver.DeviceID == null || driver.VenderID == null)
                    continue;

                string driverName = driver.DriverName.Value;
                string deviceId = driver.DeviceID.Value;
                string venderId = driver.VenderID.Value;
                try
                {
                    if (deviceIdLower.Contains(deviceId.ToLower().Replace("0x", "dev_")) && deviceIdLower.Contains(venderId.ToLower().Replace("0x", "ven_")))
                        return driverName;
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
            return string.Empty;
        }
        #endregion   
   
        #region populate combobox with CPU options
        /// <summary>
        /// Fills a processor combo with Default (Tag 0), then one item per real-time core numbered
        /// from WindowsProcessors up to WindowsProcessors + RtssProcessorsRequested - 1, and
        /// selects selectedCore. Example: 2 Windows and 3 RT cores give Default, 2, 3, 4;
        /// selectedCore 3 selects index 2, while 0 or any core outside that range selects Default.
        /// The Tags are boxed uint, which the selection handlers unbox.
        /// </summary>
        private void BuildInteruptProcessorComboBox(ComboBox comboBox, uint selectedCore)
        {
            comboBox.Items.Clear();
            
            // Once the missing-Windows-cores warning has been shown, the combos are left empty.
            if (_errorWinCoreHit)
                return;

            var rtCores = RoutedCommands.ConfigSubsystem.RtssProcessorsRequested;
            var winProcStart = RoutedCommands.ConfigSubsystem.WindowsProcessors;
            var selectedIndex = 0;

            // Zero RT cores gives a warning and a request for the stack configuration page, but
            // the combo is still filled, holding Default only.
            if (rtCores < 1)
            {
                Error.DisplayError("The Subsystem's cores are not configured");
                RoutedCommands.NavigateToPageCmd.Execute(@"/Rtx64ControlPanel;component/ConfigureStack.xaml", RoutedCommands.BoundWindow);
            }
            
            if (winProcStart == 0 && !_errorWinCoreHit)
            {
                Error.DisplayError("No Window's cores configured.  Please configure the subsytem with the activation utility.");                   
                RoutedCommands.NavigateToPageCmd.Execute(@"/Rtx64ControlPanel;component/Home.xaml", RoutedCommands.BoundWindow);
                _errorWinCoreHit = true;                
            }


            var itemDefault = new ComboBoxItem() { Content = "Default", Tag = (uint)0 };
            comboBox.Items.Add(itemDefault);            

            for (uint i = winProcStart; i < winProcStart + rtCores; ++i)
            {
                var item = new ComboBoxItem() { Content = i.ToString(), Tag = i };
                comboBox.Items.Add(item);
                if (i == selectedCore)
                    selectedIndex = (int)(i - winProcStart) + 1;
            }

            comboBox.SelectedIndex = selectedIndex;
        }
        #endregion 

        #region Page Size
        /// <summary>
        /// Keeps the property list within the page: its maximum height is the page height less 325,
        /// never below 0. Example: a 700-high page gives 375.
        /// </summary>
        private void ManageInterfacesandFiltersPageSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.PropertyList.MaxHeight = Math.Max(0, e.NewSize.Height - 325);
        }
        #endregion 

        #region launch devmgmt
        /// <summary>
        /// Opens the Windows Device Manager console (DEVMGMT.MSC) through the shared shell command.
        /// </summary>
        private void ConfigureDevicesMouseDown(object sender, MouseButtonEventArgs e)
        {
            RoutedCommands.LaunchShellCmd.Execute("DEVMGMT.MSC", RoutedCommands.BoundWindow);
        }
        #endregion 

        #region Restart Button
        private void RestartStackMouseUp(object sender, MouseButtonEventArgs e)
        {
            RoutedCommands.RestartStackCmd.Execute(null, RoutedCommands.BoundWindow);
        }
        #endregion

        #region interupt processor selection
        /// <summary>
        /// Handles an interrupt processor choice: it shows the item's text, then sends its uint
        /// Tag, with 0 for Default. The two handlers below do the same for the receive and link
        /// status threads.
        /// </summary>
        private void InteruptProcessorComboSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            var comboItem = e.AddedItems[0] as ComboBoxItem;
            if (comboItem == null)
                return;

            SetPropertyListboxItemText(InteruptProcessorItem, comboItem.Content.ToString());

            var newProc = (uint)comboItem.Tag;
            SetInterruptProcessor(newProc);
        }

        private void ReceiveProcessorComboboxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            var comboItem = e.AddedItems[0] as ComboBoxItem;
            if (comboItem == null)
                return;

            this.SetPropertyListboxItemText(ReceiveThreadIdealProcessorItem, comboItem.Content.ToString());

            var newRcvProc = (uint)comboItem.Tag;
            this.SetReceiveThreadIdealProcessor(newRcvProc);
        }

        private void LinkStatusThreadIdealProcessorComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            var comboItem = e.AddedItems[0] as ComboBoxItem;
            if (comboItem == null)
                return;

            this.SetPropertyListboxItemText(LinkStatusThreadIdealProcessorItem, comboItem.Content.ToString());

            var newLnkProc = (uint)comboItem.Tag;
            this.SetLinkStatusThreadIdealProcessor(newLnkProc);
        }
        #endregion 

        private void PropertyListLostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Replaces parent's context menu with Add and Remove items, bound to NumConfigsLessThanMax
        /// and NumConfigsMoreThanOne. The Remove item's Tag is the configuration that config holds
        /// now, so the menu must be rebuilt whenever that control is given another configuration.
        /// </summary>
        private void CreateIpV4UserControlContextMenu(FrameworkElement parent, IPv4ConfigUserControl config)
        {
            ContextMenu IpV4ControlContextMenu = new ContextMenu();
            
            MenuItem IpV4AddMenuItem = new MenuItem() { Header = "Add", DataContext = this };
            IpV4AddMenuItem.Click += AddConfigurationMenuItemClick;
            Binding menuItemAddBinding = new Binding("NumConfigsLessThanMax") { Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            BindingOperations.SetBinding(IpV4AddMenuItem, MenuItem.IsEnabledProperty, menuItemAddBinding);                            
            IpV4ControlContextMenu.Items.Add(IpV4AddMenuItem);

            MenuItem IpV4RemoveMenuItem = new MenuItem() { Header = "Remove", DataContext = this, Tag = config.Ipv4Configuration };
            IpV4RemoveMenuItem.Click += RemoveConfigurationMenuItemClick;
            Binding menuItemRemoveBinding = new Binding("NumConfigsMoreThanOne") { Mode = BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            BindingOperations.SetBinding(IpV4RemoveMenuItem, MenuItem.IsEnabledProperty, menuItemRemoveBinding);
            IpV4ControlContextMenu.Items.Add(IpV4RemoveMenuItem);

            parent.ContextMenu = IpV4ControlContextMenu;
        }

        /// <summary>
        /// Shows or hides the IPv4 rows for configurations 1 and up, starting at IpV4ItemIndex. Tag
        /// "True" means the rows are absent, so the toggle flips the Tag, sets the menu header and
        /// inserts NumConfigs - 1 rows. Tag "False" means they are shown, so the toggle removes
        /// NumConfigs - 1 rows. Removal counts from the current NumConfigs, so that count must
        /// match the rows inserted. Row shading is redone at the end.
        /// </summary>
        private void ToggleExpandClick(object sender, RoutedEventArgs e)
        {
            var expandButton = sender as Button;
            if (expandButton == null)
                return;

            bool expanded;
            bool.TryParse(expandButton.Tag.ToString(), out expanded);
            expandButton.Tag = (!expanded).ToString();
            this.ExpandMenuItemHeader = expanded ? "Collapse" : "Expand";
            this.UpdateNumConfigs();

            // Expanding sets aside every row from IpV4ItemIndex on, appends one row per extra
            // configuration, then puts the saved rows back. Example: with 3 configurations the new
            // rows land at 4 and 5, and the old row 4 moves to 6.
            if (expanded && this.NumConfigs > 1)
            {
                //save the items following the ipv4 configurations
                var itemCount = PropertyList.Items.Count;
                List<ListBoxItem> items = new List<ListBoxItem>();                                

                for (int i = IpV4ItemIndex; i < itemCount; ++i)
                {
                    items.Add(PropertyList.Items[i] as ListBoxItem);
                }

              
                while (PropertyList.Items.Count > IpV4ItemIndex)
                {
                    PropertyList.Items.RemoveAt(IpV4ItemIndex);
                }



                for (int c = 0; c < this.NumConfigs - 1; ++c)
                {
                    // Each extra row pairs a 205-wide label, which carries the Add/Remove menu,
                    // with an IPv4ConfigUserControl wired to the shared Remove handler.
                    var iPV4AdapterTextBlock = new TextBlock() { Width = 205, VerticalAlignment = VerticalAlignment.Center, ToolTip = "Right click to add or delete IPv4 configurations" };


                    var iPV4Configuration = this.CurrentInterface.IPv4Configurations[c + 1];

                    var configUserControl = new IPv4ConfigUserControl()
                    {
                        Ipv4Configuration = iPV4Configuration,
                        HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Center
                    };

                    configUserControl.RemoveIPV4Button.Click += this.RemoveIPV4Button_Click;

                    StackPanel newStackPanel = new StackPanel { Orientation = Orientation.Horizontal };
                    newStackPanel.Children.Add(iPV4AdapterTextBlock);
                    newStackPanel.Children.Add(configUserControl);
                 
                    ListBoxItem newItem = new ListBoxItem
                    {
                        Content = newStackPanel
                    };

                    this.CreateIpV4UserControlContextMenu(iPV4AdapterTextBlock, configUserControl);

                    PropertyList.Items.Add(newItem);
                }

                foreach (var listBoxItem in items)
                {
                    PropertyList.Items.Add(listBoxItem);
                }

            }
            else if (!expanded && this.NumConfigs > 0)
            {
                // Collapsing removes rows at IpV4ItemIndex one at a time; with only one
                // configuration nothing is removed.
                for (int i = 0; i < this.NumConfigs - 1; ++i)
                {
                    PropertyList.Items.RemoveAt(IpV4ItemIndex);
                }
            }

            // Reshades every row after the change: odd indexes light grey, even indexes
            // transparent.
            for (int i = 0; i < PropertyList.Items.Count; ++i)
            {
                (PropertyList.Items[i] as ListBoxItem).Background = i % 2 != 0 ? new SolidColorBrush(Color.FromArgb(255, 245, 245, 245)) : new SolidColorBrush(Colors.Transparent);
            }
        }
        #region Data Conversion 

        /// <summary>
        /// Display labels for the interrupt types. InterruptTypeIDictReverse holds the same pairs
        /// the other way round, so both must change together for shown labels to map back.
        /// </summary>
        private static readonly Dictionary<NetworkInterface.InterruptType, string> InterruptTypeIDict = new Dictionary<NetworkInterface.InterruptType, string>
        {
            {NetworkInterface.InterruptType.LineBased, "Line-Based"},
            {NetworkInterface.InterruptType.Msi, "MSI"},
            {NetworkInterface.InterruptType.MsiX, "MSI-X"}
        };

        public static readonly Dictionary<string, NetworkInterface.InterruptType> InterruptTypeIDictReverse = new Dictionary<string, NetworkInterface.InterruptType>
        {
            {"Line-Based", NetworkInterface.InterruptType.LineBased},
            {"MSI", NetworkInterface.InterruptType.Msi},
            {"MSI-X", NetworkInterface.InterruptType.MsiX}
        };

        /// <summary>
        /// Text shown in Enabled/Disabled rows and combos, where Enabled sits at index 0.
        /// EnabledDictReverse maps the text back to the flag.
        /// </summary>
        private static readonly Dictionary<bool, string> EnabledDict = new Dictionary<bool, string>
        {
            {true, "Enabled"},
            {false, "Disabled"}
        };
        public static readonly Dictionary<string, bool> EnabledDictReverse = new Dictionary<string, bool>
        {
            {"Enabled", true},
            {"Disabled", false}
        };

        /// <summary>
        /// Static, so filter deletions are serialized across all page instances.
        /// </summary>
        private static readonly object DeletLockObject = new object();
        #endregion 

        /// <summary>
        /// Callers pass the property name explicitly; when it is omitted, CallerMemberName supplies
        /// the calling member's name.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string name = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }        

        #region Gui Members
        public const string RTX64VirtualNicGUID = "{642CCE47-AC56-4EBF-94F4-FF6FDCB0026E}";
        /// <summary>
        /// Device instance id of the virtual NIC, compared ignoring case. Interfaces on it get the
        /// location, interrupt and IPv6 rows disabled, and on selection the link-status and
        /// receive-processor rows as well.
        /// </summary>
        private const string RTX64VitualNicDeviceIdent = @"root\RtxMini6_a";
        /// <summary>
        /// Position in PropertyList where the extra IPv4 configuration rows are inserted and
        /// removed.
        /// </summary>
        private const int IpV4ItemIndex = 4;
        /// <summary>
        /// Upper bound for the fourth octet when AddConfigurationMenuItemClick picks an address.
        /// </summary>
        private const int MaxIpValue = 255;
        private const int NumbersPerIpV4 = 4;

        private int _numConfigs;
        private bool _numConfigsLessThanMax;        
        private bool _numConfigsMoreThanOne;
        /// <summary>
        /// Set once the missing-Windows-cores warning has been shown; it stops the warning from
        /// repeating and leaves the processor combos empty.
        /// </summary>
        private bool _errorWinCoreHit;
        #endregion
    }
}
