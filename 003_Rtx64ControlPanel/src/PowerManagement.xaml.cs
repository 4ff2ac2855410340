/*
 * Lets the user turn SpeedStep on or off and set the Windows energy performance bias, through
 * routed commands. When the page loads it copies the current settings into the controls with
 * _loading set, so the change events raised by that copy are not sent back as commands. After
 * loading, each user change executes its command against BoundWindow.
 */
using System.Windows;
using System.Windows.Controls;
using Rtx64ControlPanel.Properties;

namespace Rtx64ControlPanel
{
    public partial class PowerManagement : Page
    {
        /// <summary>
        /// True only while PowerManagementLoaded writes the stored values into the controls.
        /// </summary>
        private bool _loading;

        public PowerManagement()
        {
            InitializeComponent();
        }

        private void PowerManagementLoaded(object sender, RoutedEventArgs e)
        {
            RoutedCommands.CurrentPage = this;
            RoutedCommands.Html5HelpPage = "1002";

            _loading = true;
            // The check box shows the inverse of DisableSpeedStep.
            EnbleSpeedStep.IsChecked = !RoutedCommands.ConfigSubsystem.DisableSpeedStep;
            EnbleSpeedStep.IsEnabled = RoutedCommands.EnableSpeedStepCmd.CanExecute(null, this);
            // Setting Value raises ValueChanged; the handler sees _loading and ignores it.
            EnergyPerformanceBiasSlider.Value = RoutedCommands.ConfigSubsystem.WindowsEnergyPerformanceBias;
            EnergyPerformanceBiasStackPanel.IsEnabled = RoutedCommands.WindowsEnergyPerformanceBiasCmd.CanExecute(null, this);
            _loading = false;
        }

        private void EnbleSpeedStepChanged(object sender, RoutedEventArgs e)
        {
            if (!_loading)
            {
                // The parameter is "True" or "False"; an unset (null) IsChecked counts as false.
                RoutedCommands.EnableSpeedStepCmd.Execute((EnbleSpeedStep.IsChecked == true).ToString(), RoutedCommands.BoundWindow);
            }
        }

        /// <summary>
        /// The slider's position is kept, and its value set as the bias.
        /// </summary>
        private void EnergyPerformanceBiasSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (_loading)
            {
                return;
            }
            // The cast truncates the slider's double, so 6.7 is stored and sent as 6. The value is
            // saved in the user settings before the command runs.
            Settings.Default.WindowsEnergyPerformanceBiasSliderValue = (int)e.NewValue;
            Settings.Default.Save();
            RoutedCommands.WindowsEnergyPerformanceBiasCmd.Execute(((int)e.NewValue).ToString(), RoutedCommands.BoundWindow);
        }
    }
}
