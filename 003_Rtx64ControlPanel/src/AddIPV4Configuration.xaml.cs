/*
 * Collects an IPv4 address and netmask for one network interface, named by its friendly name, and
 * asks for that configuration to be added. Confirm checks that both fields are filled and
 * validates them. It then sends a single comma-joined string through a routed command and
 * refreshes the main window's restart status. Failures are reported in a dialog and close the
 * window with a false result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Rtx64ControlPanel
{
    public partial class AddIPV4Configuration : Window
    {
        /// <summary>
        /// Set by the constructor. It is the first field of the command argument and is also used
        /// to look up the interface when a duplicate address is reported.
        /// </summary>
        private readonly string currentFriendlyName = "";

        public AddIPV4Configuration(string friendlyName)
        {
            InitializeComponent();
            currentFriendlyName = friendlyName;
        }

        private void AddIPV4ConfigurationLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            // These empty-field checks return without setting DialogResult, so the dialog stays
            // open for the user to correct the input.
            if (string.IsNullOrEmpty(IPV4AddressTextBox.Text))
            {
                Error.DisplayDialog("Must provide an IPV4Address.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (string.IsNullOrEmpty(NetmaskTextBox.Text))
            {
                Error.DisplayDialog("Must provide a Netmask.", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            try
            {
                Validate.ValidateIpV4Address(IPV4AddressTextBox.Text);
                Validate.ValidateNetMask(NetmaskTextBox.Text);
                RoutedCommands.AddIpv4ConfigurationCmd.Execute(string.Join(",", new string[] {
                    currentFriendlyName,
                    IPV4AddressTextBox.Text,
                    NetmaskTextBox.Text
                }), RoutedCommands.BoundWindow);
                // Reached only when validation and the command both complete without throwing.
                MainWindow.This.UpdateRestartStatus();
            }
            // if add ipv4 configuration fails, resulting in having duplicate ip addresses,print specific error message in acknowledge box
            catch (IntervalZero.RTX64.RTX64Win32Exception RtxError)
            {
                if (RtxError.ErrorCode == 0x200000A3) // duplicate IP address
                {
                    // The out parameter receives the name of the interface that already holds the
                    // address, and that name is shown in the error.
                    string friendlyNameWithDuplicateIP;
                    ((IntervalZero.RTX64.Config.NetworkInterface)RoutedCommands.ConfigRtxNetwork.GetNetworkInterfaceByName(currentFriendlyName)).CheckForDuplicateIPV4s(IPV4AddressTextBox.Text, out friendlyNameWithDuplicateIP);
                    Error.DisplayError("Failed to add IPv4 configuration.\nDuplicate IP detected in Interface " + friendlyNameWithDuplicateIP);
                    // Setting DialogResult closes a window shown with ShowDialog and reports
                    // failure to the caller.
                    this.DialogResult = false;
                    return;
                }
                else
                {
                    Error.DisplayException("Failed to add IPv4 configuration.", RtxError);
                    this.DialogResult = false;
                    return;
                }
            }
            catch (Exception ex)
            {
                Error.DisplayException("Failed to add IPv4 configuration.", ex);
                this.DialogResult = false;
                return;
            }
            this.DialogResult = true;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void RestrictToIPV4_PreviewIpAdressInput(object sender, TextCompositionEventArgs e)
        {
            // Key filtering is handled by the shared utility so that every IPv4 field behaves
            // alike.
            RTX64WPFUtility.RtxUtil_PreviewTextInputLimitKeyToIPV4(sender, e);
        }

        private void ProhibitSpace_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            RTX64WPFUtility.RtxUtil_PreviewKeyDownDiscardSpacebar(sender, e);
        }
    }
}
