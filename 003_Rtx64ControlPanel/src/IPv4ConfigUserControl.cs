/*
 * Edits one IPv4 address and netmask of a network interface in a control built entirely in code:
 * two text boxes and a Remove button. Setting Ipv4Configuration fills the boxes. Pressing Enter,
 * or leaving either box, calls Modify, which sends the old address, the new address and the
 * netmask to ModifyIpv4ConfigurationCmd and then binds the control to the configuration that was
 * stored. The control does not handle the Remove button; its owner attaches to RemoveIPV4Button.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IntervalZero.RTX64.Config;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// One IPv4 configuration of a network interface: its address and netmask, which change on
    /// Enter or when they lose focus, and a button that removes it.
    /// </summary>
    public class IPv4ConfigUserControl : UserControl
    {
        private readonly TextBox _address = new TextBox { Width = 120, Margin = new Thickness(4, 0, 0, 0) };
        private readonly TextBox _netmask = new TextBox { Width = 120, Margin = new Thickness(0, 0, 5, 0) };
        /// <summary>
        /// The configuration shown; its IPv4Address is the old address that Modify sends to
        /// identify which entry to change.
        /// </summary>
        private IConfigIPv4Configuration _ipv4Configuration;

        public IPv4ConfigUserControl()
        {
            RemoveIPV4Button = new Button { Content = "Remove", Padding = new Thickness(5, 0, 5, 0) };
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            foreach (var textBox in new[] { _address, _netmask })
            {
                // Both boxes share the same handlers, so a commit from either box sends both
                // values.
                textBox.LostFocus += (sender, e) => Modify();
                textBox.PreviewKeyDown += (sender, e) =>
                {
                    // Enter followed by a loss of focus calls Modify twice; the second call
                    // returns early because the boxes then match the stored values.
                    if (e.Key == Key.Return)
                        Modify();
                };
                panel.Children.Add(textBox);
            }
            panel.Children.Add(RemoveIPV4Button);
            Content = panel;
        }

        public Button RemoveIPV4Button { get; }

        public IConfigIPv4Configuration Ipv4Configuration
        {
            get => _ipv4Configuration;
            set
            {
                // A null configuration clears both boxes.
                _ipv4Configuration = value;
                _address.Text = value?.IPv4Address ?? string.Empty;
                _netmask.Text = value?.Netmask ?? string.Empty;
            }
        }

        /// <summary>
        /// Changes the configuration of the page's current interface to the address and netmask
        /// shown, and shows the stored values again.
        /// </summary>
        private void Modify()
        {
            // The interface comes from the current page, so nothing is changed unless a
            // ManageInterfacesandFilters page is current.
            var networkInterface = (RoutedCommands.CurrentPage as ManageInterfacesandFilters)?.CurrentInterface;
            string address = _address.Text.Trim();
            string netmask = _netmask.Text.Trim();
            // Returns when there is no change, so unchanged text sends no command.
            if (networkInterface == null || _ipv4Configuration == null ||
                (address == _ipv4Configuration.IPv4Address && netmask == _ipv4Configuration.Netmask))
                return;
            try
            {
                // The parameter is "interface,old address,new address,netmask", for example
                // "NIC,A,B,M" for interface NIC changing address A to B with netmask M.
                RoutedCommands.ModifyIpv4ConfigurationCmd.Execute(string.Join(",", networkInterface.FriendlyName, _ipv4Configuration.IPv4Address, address, netmask), RoutedCommands.BoundWindow);
                // The control is bound again to the entry stored under the new address. If none is
                // found, it keeps the old object, and the setter rewrites the boxes with its
                // values.
                Ipv4Configuration = networkInterface.IPv4Configurations.FirstOrDefault(c => c.IPv4Address == address) ?? _ipv4Configuration;
            }
            catch (Exception ex)
            {
                Error.DisplaySetException("IPv4 configuration", ex);
                // Setting the property again puts the stored address and netmask back into the
                // boxes, which discards the rejected text.
                Ipv4Configuration = _ipv4Configuration;
            }
        }
    }
}
