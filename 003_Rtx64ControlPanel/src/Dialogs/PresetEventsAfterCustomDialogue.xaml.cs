/*
 * Modal confirmation window that binds to itself. Confirm and Cancel set DialogResult to true or
 * false, and DontAskAgain holds a yes/no choice the caller can read.
 */
using System.Windows;

namespace Rtx64ControlPanel.Dialogs
{
    /// <summary>
    /// Interaction logic for PresetEventsAfterCustomDialogue.xaml
    /// </summary>
    public partial class PresetEventsAfterCustomDialogue : Window
    {
        public bool? DontAskAgain { get; set; } = false;

        public PresetEventsAfterCustomDialogue()
        {
            InitializeComponent();

            this.DataContext = this;
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog and makes ShowDialog
            // return this value.
            DialogResult = true;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
