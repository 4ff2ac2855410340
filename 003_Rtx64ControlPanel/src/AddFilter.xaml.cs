/*
 * Dialog that builds a network filter for the interface the caller stores in NetworkInterface
 * beforehand. The user types or browses to a driver file, and Confirm asks that interface to
 * create the filter, storing it in NetworkFilter and closing the dialog with a true result.
 */
using System;
using System.Windows;
using Microsoft.Win32;
using IntervalZero.RTX64.Config;

namespace Rtx64ControlPanel
{
    public partial class AddFilter
    {
        public IConfigNetworkFilter NetworkFilter { get; set; }
        public IConfigNetworkInterface NetworkInterface { get; set; }

        public AddFilter()
        {
            InitializeComponent();
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty driver name makes Confirm do nothing, and the dialog stays open.
                if (!String.IsNullOrEmpty(DriverNameTextBox.Text))
                {
                    this.NetworkFilter = NetworkInterface.CreateNetworkFilter(DriverNameTextBox.Text, true, 0);
                    this.DialogResult = true;
                }
            }
            catch (Exception )
            {
                // Any failure, including a NetworkInterface left null, closes the dialog with
                // false and leaves NetworkFilter unchanged.
                this.DialogResult = false;
            }
        }

        private void BrowseClick(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog()
            {
                InitialDirectory = RoutedCommands.BasePath,
                Filter = "rtdll files (*.rtdll)|*.rtdll|All files (*.*)|*.*",
                RestoreDirectory = true
            };

            bool? val = openFileDialog.ShowDialog();

            if (!val.Value)
                return;

            this.DriverNameTextBox.Text = openFileDialog.FileName;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void AddFilterPageLoaded(object sender, RoutedEventArgs e)
        {

        }

    }
}
