/*
 * Dialog that creates an RTX64 network interface. The constructor lists devices that no enabled
 * interface uses yet. Picking one fills the location, driver, friendly name and address fields,
 * and Browse fills the driver and name from a chosen file. Confirm validates the address, netmask
 * and location, then creates the interface through RoutedCommands.ConfigRtxNetwork, stores it in
 * NetworkInterface and closes the dialog with a true result.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using IntervalZero.RTX64.Config;
using Microsoft.Win32;
using NetworkInterface = IntervalZero.RTX64.Config.NetworkInterface;

namespace Rtx64ControlPanel
{
    public partial class AddInterface
    {
        /// <summary>
        /// Longest friendly name this dialog proposes; names filled in from a device or from Browse
        /// are cut to this many characters.
        /// </summary>
        private const int MaxFriendlyNameLength = 13;
        /// <summary>
        /// Compared, ignoring case, with each device's ClassGuid: a match locks the location box,
        /// presets the address and netmask, and clears the flag passed to CreateNetworkInterface.
        /// </summary>
        private const string RtxComponentClassId = "{642CCE47-AC56-4EBF-94F4-FF6FDCB0026E}";

        /// <summary>
        /// Set only by a successful Confirm, and null after load or Cancel, so the caller can read
        /// it together with DialogResult.
        /// </summary>
        public IConfigNetworkInterface NetworkInterface { get; set; }

        public AddInterface()
        {
            InitializeComponent();

            // Initialize the Devices
            RTX64Device[] devices = RoutedCommands.ConfigDevice.RTX64NetworkDevices;
            // With no devices the combo box stays empty.
            if (devices.Length == 0)
                return;

            // Enable the Devices that are available and disable the ones that are already added

            var devicesAvailable = from configRtxDevice in devices where !IsDeviceConfigured(configRtxDevice) select configRtxDevice;
            foreach (var device in devicesAvailable)
            {
                DeviceComboBox.Items.Add(new ComboBoxItem()
                {
                    Tag = device,
                    Content = device.Description,
                    IsEnabled = !IsDeviceConfigured(device),
                    Visibility = IsEnabled ? Visibility.Visible : Visibility.Hidden,
                    ToolTip = device.Description
                });
                DeviceComboBox.ToolTip = "Please select an interface.";
            }
        }

        private void DeviceListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // AddedItems is empty when the selection is cleared, and no field changes then.
            if (e.AddedItems.Count <= 0)
                return;

            var selectedItem = e.AddedItems[0] as ComboBoxItem;
            if (selectedItem == null)
                return;

            var device = selectedItem.Tag as IConfigRtx64Device;
            if ((device == null) || (String.IsNullOrEmpty(device.Description)))
                return;

            if (String.IsNullOrEmpty(device.PCIBusLocation))
                return;

            // The location must split on ';' into exactly three non-empty parts, or nothing is
            // filled in; ";0;3;0;" gives three parts and is rebuilt as "0;3;0".
            var locationParts = device.PCIBusLocation.Split(new[] {";"}, StringSplitOptions.RemoveEmptyEntries);
            if (locationParts.Length != 3)
                return;

            string locationString = String.Format("{0};{1};{2}", locationParts[0], locationParts[1], locationParts[2]);
            LocationTextBox.Text = locationString;
            LocationTextBox.InvalidateVisual();

            // If no driver is found, only the location has been updated; the driver, name and
            // address fields keep their old values.
            string driverName = ManageInterfacesandFilters.GetDriverForDevice(device.DeviceInstanceId);
            if (String.IsNullOrEmpty(driverName))
                return;

            DriverNameTextBox.Text = driverName;
            DriverNameTextBox.Focus();
            // Caret at the end keeps the file name at the tail of a long path in view.
            DriverNameTextBox.CaretIndex = DriverNameTextBox.Text.Length;
            DriverNameTextBox.InvalidateVisual();

            // A suffixed default is already at most 13 characters, its tail kept; an unsuffixed
            // long name is cut here, keeping its first 13 characters.
            FriendlyNameTextBox.Text = GetDefaultFriendlyName(DriverNameTextBox.Text);
            if (FriendlyNameTextBox.Text.Length > MaxFriendlyNameLength)
                FriendlyNameTextBox.Text = FriendlyNameTextBox.Text.Substring(0, MaxFriendlyNameLength);

            LocationTextBox.IsEnabled = String.Compare(device.ClassGuid, RtxComponentClassId, StringComparison.CurrentCultureIgnoreCase) != 0;

            // Only a match, ignoring case as above, gets the preset address and netmask. Any other
            // device has both cleared.
            if (String.Compare(device.ClassGuid, RtxComponentClassId, StringComparison.CurrentCultureIgnoreCase) != 0)
            {
                Ipv4AddressTextBox.Text = "";
                NetMaskTextBox.Text = "";
            }
            else
            {
                Ipv4AddressTextBox.Text = "192.168.100.50";
                NetMaskTextBox.Text = "255.255.255.0";
            }
        }

        /// <summary>
        /// Strips the extension from the file name and returns it if no configured interface has
        /// that friendly name, ignoring case; otherwise tries name-2, name-3 and so on until one is
        /// free. "C:\drv\Rt1000.rtdll" gives "Rt1000", or "Rt1000-2" if "Rt1000" is taken.
        /// </summary>
        private static string GetDefaultFriendlyName(string driverName)
        {
            var fileInfo = new FileInfo(driverName);
            string workName = String.IsNullOrEmpty(fileInfo.Extension) ? fileInfo.Name : fileInfo.Name.Replace(fileInfo.Extension, "");
            IConfigNetworkInterface[] interfaces = RoutedCommands.ConfigRtxNetwork.GetAllNetworkInterfaces();
            bool bFindInterface = interfaces.Any(configNetworkInterface => String.Compare(workName, configNetworkInterface.FriendlyName, StringComparison.CurrentCultureIgnoreCase) == 0);
            if (!bFindInterface)
                return workName;
            
            string newName;
            int counter = 2;
            do
            {
                newName = String.Format("{0}-{1}", workName, counter);
                bFindInterface = interfaces.Any(configNetworkInterface => String.Compare(newName, configNetworkInterface.FriendlyName, StringComparison.CurrentCultureIgnoreCase) == 0);
                counter++;
            } while (bFindInterface);

            workName = newName;

            if (workName.Length > MaxFriendlyNameLength)
                workName = newName.Substring(workName.Length - MaxFriendlyNameLength);

            return workName;
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            // An empty friendly name falls back to the whole driver text, which is not cut to 13
            // characters.
            if (String.IsNullOrEmpty(FriendlyNameTextBox.Text))
                FriendlyNameTextBox.Text = DriverNameTextBox.Text;

            try
            {
                // With no device selected, an empty instance id is passed and isPCIBridge stays
                // false.
                IConfigRtx64Device device = null;
                var deviceInstanceId = String.Empty;

                var selectedItem = DeviceComboBox.SelectedItem as ComboBoxItem;
                if (selectedItem != null)
                {
                    device = selectedItem.Tag as IConfigRtx64Device;
                    if (device != null)
                        deviceInstanceId = device.DeviceInstanceId;
                }

                string ipv4Address = Ipv4AddressTextBox.Text.Trim();
                // An exception from these checks or from the creation call skips setting
                // DialogResult, so the error is shown and the dialog stays open for correction.
                Validate.ValidateIpV4Address(ipv4Address);

                string netmask = NetMaskTextBox.Text.Trim();
                Validate.ValidateNetMask(netmask);

                string location = LocationTextBox.Text.Trim();
                Validate.ValidatePciLocation(location);

                // True on a GUID match, ignoring case. Its negation goes to CreateNetworkInterface.
                bool isPCIBridge = (device != null) && String.Compare(device.ClassGuid, RtxComponentClassId, StringComparison.CurrentCultureIgnoreCase) == 0;

                NetworkInterface = RoutedCommands.ConfigRtxNetwork.CreateNetworkInterface(FriendlyNameTextBox.Text, DriverNameTextBox.Text,
                     ipv4Address, netmask, deviceInstanceId, 0, 0, !isPCIBridge, 0, 0, "0.0.0.0", location, 64,
                     1500, "Auto", 64, 63,
                     IntervalZero.RTX64.Config.NetworkInterface.InterruptType.AtDPCLevel, 256, 256);

                this.DialogResult = true;
            }
            catch (Exception ex1)
            {
                Error.DisplayException("Error creating network interface!", ex1);
            }
        }

        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = RoutedCommands.BasePath,
                Filter = "rtdll files (*.rtdll)|*.rtdll|All files (*.*)|*.*",
                RestoreDirectory = true
            };

            bool? val = openFileDialog.ShowDialog();

            // A cancelled or closed file dialog leaves every field unchanged.
            if ((!val.HasValue) || (!val.Value))
                return;

            this.DriverNameTextBox.Text = openFileDialog.FileName;
            this.DriverNameTextBox.Focus();
            this.DriverNameTextBox.CaretIndex = DriverNameTextBox.Text.Length;
            this.DriverNameTextBox.InvalidateVisual();

            var fileInfo = new FileInfo(DriverNameTextBox.Text);
            // Unlike device selection, this name is not checked against existing interfaces and
            // keeps its first 13 characters.
            this.FriendlyNameTextBox.Text = String.IsNullOrEmpty(fileInfo.Extension) ? fileInfo.Name : fileInfo.Name.Replace(fileInfo.Extension, "");
            if (FriendlyNameTextBox.Text.Length > MaxFriendlyNameLength)
                FriendlyNameTextBox.Text = FriendlyNameTextBox.Text.Substring(0, MaxFriendlyNameLength);
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            // Cleared so the caller never sees an interface from an earlier Confirm.
            this.NetworkInterface = null;
            this.DialogResult = false;
        }

        private void AddInterfacePageLoaded(object sender, RoutedEventArgs e)
        {
            NetworkInterface = null;
        }

        private void Ipv4AddressTextBoxTextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {

        }

        private static bool IsDeviceConfigured(IConfigDevice device)
        {
            // Instance ids are compared exactly, with case, and disabled interfaces are ignored.
            return RoutedCommands.ConfigRtxNetwork.GetAllNetworkInterfaces().Any(networkinterface => networkinterface.Enabled && device.DeviceInstanceId == networkinterface.DeviceInstanceID);
        }
    }
}
