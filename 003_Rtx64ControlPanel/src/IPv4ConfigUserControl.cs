using System.Windows;
using System.Windows.Controls;
using IntervalZero.RTX64.Config;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// One IPv4 configuration of a network interface: its address and netmask, and a button that
    /// removes it.
    /// </summary>
    public class IPv4ConfigUserControl : UserControl
    {
        private readonly TextBlock _text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 5, 0) };
        private IConfigIPv4Configuration _ipv4Configuration;

        public IPv4ConfigUserControl()
        {
            RemoveIPV4Button = new Button { Content = "Remove", Padding = new Thickness(5, 0, 5, 0) };
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_text);
            panel.Children.Add(RemoveIPV4Button);
            Content = panel;
        }

        public Button RemoveIPV4Button { get; }

        public IConfigIPv4Configuration Ipv4Configuration
        {
            get => _ipv4Configuration;
            set
            {
                _ipv4Configuration = value;
                _text.Text = value == null ? string.Empty : $"{value.IPv4Address} / {value.Netmask}";
            }
        }
    }
}
