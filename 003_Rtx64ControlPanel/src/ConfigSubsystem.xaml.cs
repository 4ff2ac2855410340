using System.Windows;
using System.Windows.Controls;

namespace Rtx64ControlPanel
{
    public partial class ConfigSubsystem : Page
    {
        public ConfigSubsystem()
        {
            InitializeComponent();
        }

        // Executes when this page is loaded.
        // Set page help and common screens.
        private void ConfigureSubSystemLoaded(object sender, RoutedEventArgs e)
        {
            // Marks this page as current so the shared help commands use the help paths set below.
            RoutedCommands.CurrentPage = this;

            RoutedCommands.HelpPage = "/PROJECTS/Control%20Panel/ConfiguringRTSSSubsystem.htm";
            RoutedCommands.Html5HelpPage = "1002";
        }
    }
}
