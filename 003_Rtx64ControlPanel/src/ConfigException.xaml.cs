/*
 * A settings page for how the real-time subsystem reacts to an exception. The options are
 * structured exception handling, halting and dumping memory, freezing the faulting process, or
 * terminating it. Each handler reads the current value from RoutedCommands.ConfigSubsystem and
 * runs a routed command only when the stored value differs. It then calls UpdateGUI, which redraws
 * every control from the config, so the controls show the stored settings rather than the click.
 */
using System.Windows;
using System.Windows.Controls;
using IntervalZero.RTX64;
using IntervalZero.RTX64.Config;
using Microsoft.Win32;

namespace Rtx64ControlPanel
{
    public partial class ConfigException : Page
    {
        public ConfigException()
        {
            InitializeComponent();
        }

        // Executes when the page is loaded.
        private void ConfigExceptionPageLoaded(object sender, RoutedEventArgs e)
        {
            // The page registers itself and its help topics with RoutedCommands before drawing, so
            // shared commands and help act on this page.
            RoutedCommands.CurrentPage = this;
            RoutedCommands.HelpPage = "/PROJECTS/Control%20Panel/ConfigureExceptionSupport.htm";
            RoutedCommands.Html5HelpPage = "1007";
            UpdateGUI();
            EnableDisableControls();
        }

        public void EnableDisableControls()
        {
            // The update is queued on the dispatcher instead of run inline. All three controls
            // follow one test: whether StopatFirstExceptionBehaviorCmd can execute for this page.
            Dispatcher.InvokeAsync(() =>
            {
                UseStructuredExceptionHandling.IsEnabled = RoutedCommands.StopatFirstExceptionBehaviorCmd.CanExecute(null, this);
                ConfigureExceptionRadioStackPanel.IsEnabled = RoutedCommands.StopatFirstExceptionBehaviorCmd.CanExecute(null, this);
                ConfigureExceptionBehaviorLabel.IsEnabled = RoutedCommands.StopatFirstExceptionBehaviorCmd.CanExecute(null, this);
            });
        }
        
        private void UpdateGUI()
        {
            UseStructuredExceptionHandling.IsChecked = RoutedCommands.ConfigSubsystem.UseStructuredExceptionHandling;
            // Halting is offered only while structured exception handling is off.
            HaltSystemandDumpMemory.IsEnabled = !UseStructuredExceptionHandling.IsChecked.Value;
            
            // Halt is shown checked only when it is enabled and ExceptionBehavior is set. For
            // example, with structured handling on and ExceptionBehavior true, halt is unchecked
            // and disabled, and freeze or terminate follows FreezeFaultingProcessOnException.
            if (HaltSystemandDumpMemory.IsEnabled && RoutedCommands.ConfigSubsystem.ExceptionBehavior)
            {
                HaltSystemandDumpMemory.IsChecked = true;
                FreezeFaultingProcess.IsChecked = false;
                TerminiateFaultingProcess.IsChecked = false;
            }
            else
            {
                HaltSystemandDumpMemory.IsChecked = false;
                FreezeFaultingProcess.IsChecked = RoutedCommands.ConfigSubsystem.FreezeFaultingProcessOnException;
                // Freeze and terminate always show opposite states, so exactly one of them is
                // checked in this branch.
                TerminiateFaultingProcess.IsChecked = !FreezeFaultingProcess.IsChecked;
            }
        }
        
        private void TerminiateFaultingProcessChecked(object sender, RoutedEventArgs e)
        {
            // Choosing terminate first clears the halt setting if it is set, since halt takes
            // precedence in UpdateGUI.
            if (RoutedCommands.ConfigSubsystem.ExceptionBehavior)
            {
                RoutedCommands.StopatFirstExceptionBehaviorCmd.Execute(false, RoutedCommands.BoundWindow);
            }
            if (RoutedCommands.ConfigSubsystem.FreezeFaultingProcessOnException)
            {
                // The terminate command is sent true only while freezing is on, so a click that
                // changes nothing sends no command.
                RoutedCommands.TerminateFaultingProcessOnExceptionCmd.Execute(true, RoutedCommands.BoundWindow);
            }
            UpdateGUI();
        }

        private void FreezeFaultingProcessChecked(object sender, RoutedEventArgs e)
        {
            if (RoutedCommands.ConfigSubsystem.ExceptionBehavior)
            {
                RoutedCommands.StopatFirstExceptionBehaviorCmd.Execute(false, RoutedCommands.BoundWindow);
            }
            if (!RoutedCommands.ConfigSubsystem.FreezeFaultingProcessOnException)
            {
                // Mirrors the terminate handler: false goes out only when freezing is currently
                // off.
                RoutedCommands.TerminateFaultingProcessOnExceptionCmd.Execute(false, RoutedCommands.BoundWindow);
            }
            UpdateGUI();
        }

        private void HaltSystemandDumpMemoryChecked(object sender, RoutedEventArgs e)
        {
            // Only sets the halt setting. Freeze and terminate keep their stored values and simply
            // show unchecked while halt is on.
            if (!RoutedCommands.ConfigSubsystem.ExceptionBehavior)
            {
                RoutedCommands.StopatFirstExceptionBehaviorCmd.Execute(true, RoutedCommands.BoundWindow);
            }
            UpdateGUI();
        }
        
        private void UseStructuredExceptionHandlingChecked(object sender, RoutedEventArgs e)
        {
            // Checked and unchecked each execute the same command with opposite values, and only
            // on a real change.
            if (!RoutedCommands.ConfigSubsystem.UseStructuredExceptionHandling)
            {
               RoutedCommands.UseStructuredExceptionHandlingCmd.Execute(true, RoutedCommands.BoundWindow);
            }
            UpdateGUI();
        }
        
        private void UseStructuredExceptionHandlingUnchecked(object sender, RoutedEventArgs e)
        {
            if (RoutedCommands.ConfigSubsystem.UseStructuredExceptionHandling)
            {
                RoutedCommands.UseStructuredExceptionHandlingCmd.Execute(false, RoutedCommands.BoundWindow);
            }
            UpdateGUI();
        }
        
    }
}
