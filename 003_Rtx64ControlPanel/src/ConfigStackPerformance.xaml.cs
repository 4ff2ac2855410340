using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Rtx64ControlPanel
{
    public partial class ConfigStackPerformance : Page
    {
        public ConfigStackPerformance()
        {
            InitializeComponent();
        }

        // Executes when this page is loaded.
        // Set page help and common screens.
        private void ConfigStackPerformancePageLoaded(object sender, RoutedEventArgs e)
        {
            // Both guards hide the page and return before CurrentPage is set, so a refused page
            // never becomes the current page or sets help.
            if (!Security.IsRttcpIpInstalled)
            {
                // Rt-Tcp/IP is not installed, this page can not be accessed.
                Visibility = Visibility.Hidden;
                Error.DisplayError("The RT-TCP/IP stack is not installed!");
                RoutedCommands.BoundWindow.PageFrame.Navigate(new Uri("/Rtx64ControlPanel;component/Home.xaml", UriKind.Relative));
                RoutedCommands.BoundWindow.Focus();
                return;
            }

            if (!Security.IsSubSystemConfigured)
            {
                Visibility = Visibility.Hidden;
                Error.DisplayError("The Subsystem is not configured.  This page cannot be accessed until the subsystem is configured.");
                RoutedCommands.BoundWindow.PageFrame.Navigate(new Uri("/Rtx64ControlPanel;component/Home.xaml", UriKind.Relative));
                RoutedCommands.BoundWindow.Focus();
                return;
            }

            // Set only after both guards pass. SetTimerPriority compares CurrentPage with this
            // page to decide between showing an error and navigating back here.
            RoutedCommands.CurrentPage = this;

            RoutedCommands.HelpPage = "/PROJECTS/Control%20Panel/ConfigureStackPerformance.htm";
            RoutedCommands.Html5HelpPage = "1012";

            // Adding items and setting SelectedIndex raise SelectionChanged. The setters then send
            // a command only when the selected tag differs from the stored value.
            BuildTimerIdealProcessorComboBox();
            BuildStackIdealProcessorComboBox();

            string timerPriority = RoutedCommands.ConfigRtxNetwork.TimerPriority.ToString();

            // The text is replaced only when it differs, ignoring case, from the stored priority.
            if (string.Compare(TimerPriorityTextBox.Text, timerPriority, StringComparison.CurrentCultureIgnoreCase) != 0)
            {
                TimerPriorityTextBox.Text = timerPriority;
            }


            EnableDisableControls();
        }

        /// <summary>
        /// Enables or disables the controls based on whether the commands are able to execute.
        /// </summary>
        public void EnableDisableControls()
        {
            // The CanExecute queries run later on the dispatcher queue, so the enabled states are
            // applied after the current handler, such as Loaded, has finished.
            Dispatcher.InvokeAsync((() =>
            {
                // The heading stays enabled while any one of the three settings can still be
                // changed.
                StackPerformanceTextBlock.IsEnabled = RoutedCommands.StackIdealProcessorCmd.CanExecute(null, this) ||
                    RoutedCommands.StackTimerIdealProcessorCmd.CanExecute(null, this) ||
                    RoutedCommands.StackPriorityCmd.CanExecute(null, this);

                StackTimerIdealProcessorStackPanel.IsEnabled = RoutedCommands.StackTimerIdealProcessorCmd.CanExecute(null, this);
                StackTimerIdealProcessorTextBlock.IsEnabled = RoutedCommands.StackTimerIdealProcessorCmd.CanExecute(null, this);

                StackIdealProcessorStackPanel.IsEnabled = RoutedCommands.StackIdealProcessorCmd.CanExecute(null, this);

                StackPriorityStackPanel.IsEnabled = RoutedCommands.StackPriorityCmd.CanExecute(null, this);
            }));
        }
        #region Timer priority functions

        private void TimerPriorityTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            SetTimerPriority();
        }

        /// <summary>
        /// Enter applies the value and then moves focus on. The LostFocus that follows applies it
        /// again, which sends nothing once the stored priority matches the text.
        /// </summary>
        private void TimerPriorityTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                SetTimerPriority();
                MainWindow.AdvanceFocus();
            }
        }

        /// <summary>
        /// Checks the values and issue the command to apply the timer priority.
        /// </summary>
        private void SetTimerPriority()
        {
            var newValue = TimerPriorityTextBox.Text;

            uint uintNewValue;
            // Empty text, "-5", "abc" or a value above uint.MaxValue fail here. A parsed number
            // goes on without a range check in this method.
            if (!uint.TryParse(newValue, out uintNewValue))
            {
                // LostFocus can fire after another page has become current. In that case the user
                // is brought back here instead of getting an error over the other page.
                if (Equals(RoutedCommands.CurrentPage, this))
                {
                    Error.DisplayRangeError("stack timer priority", 1, 127);
                }
                else
                {
                    RoutedCommands.NavigateToPageCmd.Execute("/Rtx64ControlPanel;component/ConfigStackPerformance.xaml", RoutedCommands.BoundWindow);
                }
                // Invalid text is reverted to the stored priority.
                TimerPriorityTextBox.Text = RoutedCommands.ConfigRtxNetwork.TimerPriority.ToString();
            }
            else if (RoutedCommands.ConfigRtxNetwork.TimerPriority != uintNewValue)
            {
                // The command receives the original text, not the parsed number.
                RoutedCommands.StackPriorityCmd.Execute(newValue, RoutedCommands.BoundWindow);
            }
        }

        #endregion Timer priority functions

        #region Stack Ideal Processor functions

        /// <summary>
        /// Checks the values and issues the command to set the RTSS Stack ideal processor.
        /// </summary>
        private static void SetStackIdealProcessor(uint idealProc)
        {
            // Skipping an unchanged value keeps the selection events raised while the list is
            // built from re-sending the current setting.
            if (RoutedCommands.ConfigRtxNetwork.IdealProcessor != (uint) idealProc)
            {
                RoutedCommands.StackIdealProcessorCmd.Execute(idealProc.ToString(), RoutedCommands.BoundWindow);
            }
        }

        /// <summary>
        /// Applies the processor selected in the Stack Processor combo box
        /// </summary>
        private void StackIdealProcComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // there must be an item added
            if (e.AddedItems.Count == 0)
            {
                // The event also fires when the selection is only cleared.
                return;
            }

            // the combo box must be enabled
            if (!StackIdealProcComboBox.IsEnabled)
            {
                // Changes made while the box is disabled are ignored.
                return;
            }

            // get the selected value
            var selectedItem = StackIdealProcComboBox.SelectedValue as ComboBoxItem;
            if (selectedItem == null)
            {
                return;
            }

            // attempt to set the value
            SetStackIdealProcessor(Convert.ToUInt32(selectedItem.Tag));
        }

        private void BuildStackIdealProcessorComboBox()
        {
            uint
                numRtssCores = RoutedCommands.ConfigSubsystem.RtssProcessorsRequested,
                numWindowsCores = RoutedCommands.ConfigSubsystem.WindowsProcessors;

            // Stays 0 ("Default") unless the stored ideal processor is one of the listed cores.
            int index = 0;

            // verify that the Windows cores are configured
            if (numWindowsCores == 0)
            {
                Error.DisplayError("No Window's cores configured.  Please configure the subsytem with the activation utility.");
                // Display the Home page
                RoutedCommands.NavigateToPageCmd.Execute("/Rtx64ControlPanel;component/Home.xaml", RoutedCommands.BoundWindow);
            }
            // verify that the subsystem is configured
            if (numRtssCores < 1)
            {
                Error.DisplayError("The Subsystem's cores are not configured");
                RoutedCommands.NavigateToPageCmd.Execute("/Rtx64ControlPanel;component/ConfigureStack.xaml", RoutedCommands.BoundWindow);
            }

            // Create the first index for default
            var item = new ComboBoxItem { Content = "Default", Tag = 0u };
            StackIdealProcComboBox.Items.Add(item);

            // Add strings to to the combo box.
            for (uint core = numWindowsCores; core < numWindowsCores + numRtssCores; core++)
            {
                // Lists the RTSS cores, which follow the Windows cores. With 4 Windows and 2 RTSS
                // cores the items are Default(tag 0), 4, 5.
                item = new ComboBoxItem { Content = core.ToString(), Tag = core };
                StackIdealProcComboBox.Items.Add(item);

                if (core == RoutedCommands.ConfigRtxNetwork.IdealProcessor)
                {
                    // Offset by one for "Default". In the example above, core 5 gives index 2.
                    index = (int)(core - numWindowsCores) + 1;
                }
            }

            // Set selected index to the current 
            StackIdealProcComboBox.SelectedIndex = index;
        }
        #endregion Stack Ideal Processor functions

        #region Timer Ideal Processor functions

        /// <summary>
        /// Set the value of the timer ideal processor.
        /// </summary>
        private static void SetTimerIdealProcessor(uint idealProc)
        {
            if (RoutedCommands.ConfigRtxNetwork.TimerIdealProcessor != (uint) idealProc)
            {
                RoutedCommands.StackTimerIdealProcessorCmd.Execute(idealProc.ToString(), RoutedCommands.BoundWindow);
            }
        }

        private void TimerIdealProcComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // there must be an item added
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            // the combo box must be enabled
            if (!TimerIdealProcComboBox.IsEnabled)
            {
                return;
            }

            // get the selected value
            var selectedItem = TimerIdealProcComboBox.SelectedValue as ComboBoxItem;
            if (selectedItem == null)
            {
                return;
            }

            // attempt to set the value
            SetTimerIdealProcessor(Convert.ToUInt32(selectedItem.Tag));
        }


        /// <summary>
        /// Initializes the value of the stack timer ideal processor combo box.
        /// </summary>
        private void BuildTimerIdealProcessorComboBox()
        {
            uint
                numRtssCores = RoutedCommands.ConfigSubsystem.RtssProcessorsRequested,
                numWindowsCores = RoutedCommands.ConfigSubsystem.WindowsProcessors;
            // Same mapping as the stack list. A stored timer ideal processor of 0 or one outside
            // the RTSS cores selects "Default".
            int index = 0;

            // verify that the Windows cores are configured
            if (numWindowsCores == 0)
            {
                Error.DisplayError("No Window's cores configured.  Please configure the subsytem with the activation utility.");
                // Display the Home page
                RoutedCommands.NavigateToPageCmd.Execute("/Rtx64ControlPanel;component/Home.xaml", RoutedCommands.BoundWindow);
            }
            // verify that the subsystem is configured
            if (numRtssCores < 1)
            {
                Error.DisplayError("The Subsystem's cores are not configured");
                RoutedCommands.NavigateToPageCmd.Execute("/Rtx64ControlPanel;component/ConfigureStack.xaml", RoutedCommands.BoundWindow);
            }

            // Create the first index for default
            var item = new ComboBoxItem { Content = "Default", Tag = 0u };
            TimerIdealProcComboBox.Items.Add(item);

            // Add strings to to the comboBox
            for (uint core = numWindowsCores; core < numWindowsCores + numRtssCores; core++)
            {
                item = new ComboBoxItem { Content = core.ToString(), Tag = core };
                TimerIdealProcComboBox.Items.Add(item);

                // Remember the index of the current processor
                if (core == RoutedCommands.ConfigRtxNetwork.TimerIdealProcessor)
                {
                    index = (int)(core - numWindowsCores) + 1;
                }
            }

            // Set selected index to the current 
            TimerIdealProcComboBox.SelectedIndex = index;
        }

        #endregion Timer Ideal Processor functions
    }
}
