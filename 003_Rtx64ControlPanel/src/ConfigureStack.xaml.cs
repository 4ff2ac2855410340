using System.Windows;
using System.Windows.Controls;

namespace Rtx64ControlPanel
{
    public partial class ConfigureStack : Page
    {
        public ConfigureStack()
        {
            InitializeComponent();
        }

        private void ConfigureStackLoaded(object sender, RoutedEventArgs e)
        {
            RoutedCommands.CurrentPage = this;
            RoutedCommands.Html5HelpPage = "1002";
        }
    }
}
