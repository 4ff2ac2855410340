/*
 * Loads the subsystem's configuration into this page's controls and sends each user edit back as a
 * string argument to a routed command executed against RoutedCommands.BoundWindow. On load the
 * page registers itself as the current page and help target, fills the startup type, HAL timer,
 * checkbox and time quantum controls, and then the RDT section, which is skipped when the machine
 * is not RDT capable. Panels are enabled from each command's CanExecute. Typed values are
 * committed either on lost focus or on the Return key. Several handlers compare against the stored
 * configuration first, so that filling the controls from it does not re-issue the same command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IntervalZero.RTX64.Config;

namespace Rtx64ControlPanel
{
   /// <summary>
   /// Systembehavior.xaml
   /// </summary>
   public partial class Systembehavior
   {
      public Systembehavior()
      {
         InitializeComponent();
      }

      public bool RdtCapable
      {
         // Read from Security on every access; nothing is cached here.
         get { return Security.IsRdtCapable; }
      }

      public void RefreshHalTimerGui()
      {
         var value = RoutedCommands.ConfigSubsystem.HALTimerPeriod;
         // currentIndex advances only for items whose content parses as an integer. Example:
         // stored period 500 and items "100", "500" select index 1.
         var currentIndex = 0;
         var found = false;
         foreach (var item in HalTimerComboBox.Items)
         {
            int v;
            if (int.TryParse((((ComboBoxItem)item).Content).ToString(), out v))
            {
               // The configured period is cast to long so that it compares numerically with the
               // parsed item.
               if (v == (long) (value))
               {
                  found = true;
                  HalTimerComboBox.SelectedIndex = currentIndex;
                  break;
               }
               currentIndex++;
            }
         }
         if (!found)
         {
            // With no matching item, the period is written as the combo box text so that a value
            // not in the list still shows.
            HalTimerComboBox.Text = value.ToString();
         }  } 

      public void EnableDisableControls()
      {
         // InvokeAsync queues the update on the page's dispatcher, so it runs after the current
         // handler returns rather than inline.
         Dispatcher.InvokeAsync(() =>
         {
            ChangeStartupTypeStackPanel.IsEnabled = RoutedCommands.SubsystemStartupTypeCmd.CanExecute(null, this);
            HalTimerStackPanel.IsEnabled = RoutedCommands.HalTimerPeriodCmd.CanExecute(null, this);
            TimeQuantumStackPanel.IsEnabled = RoutedCommands.DefaultTimeQuantumCmd.CanExecute(null, this);
            FreeStackOnTerminateStackPanel.IsEnabled = RoutedCommands.FreeStackOnTerminateThreadCmd.
               CanExecute(null, this);
            UsePriorityStackPanel.IsEnabled = RoutedCommands.PriorityInversionEnabledCmd.CanExecute(null, this);
            // The RDT grid needs both hardware capability and the command's permission. The other
            // panels need only the command.
            RtdGrid.IsEnabled = Security.IsRdtCapable && RoutedCommands.RdtEnableCommand.CanExecute(null, this);
         });
      }

      private void SystemBehaviorLoaded(object sender, RoutedEventArgs e)
      {
         // GUI set-up
         RoutedCommands.CurrentPage = this;
         // These help targets are stored on RoutedCommands for use outside this page.
         RoutedCommands.HelpPage = "/PROJECTS/Control%20Panel/ChangeInternalSystemBehavior.htm";
         RoutedCommands.Html5HelpPage = "1003";
         // Index 0 means Auto and 1 means Manual. StartupTypeComboBoxSelectionChanged relies on
         // the same mapping. Any other mode leaves the selection unchanged.
         switch (RoutedCommands.ConfigSubsystem.StartMode)
         {
            case SubsystemStartMode.Auto:
               StartupTypeComboBox.SelectedIndex = 0;
               break;
            case SubsystemStartMode.Manual:
               StartupTypeComboBox.SelectedIndex = 1;
               break;
         }
         RefreshHalTimerGui();
         EnableDisableControls();
         FreeStackOnTerminateThreadCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.FreeStackOnTerminateThread;
         UsePriorityInversionCheckBox.IsChecked = RoutedCommands.ConfigSubsystem.PriorityInversionEnabled;
         TimequantumTextBlock.Text = RoutedCommands.ConfigSubsystem.DefaultTimeQuantum.ToString();

         // Rtd section
         RtdGrid.IsEnabled = RdtCapable;
         if (!RdtCapable)
            return;

         var rdtState = RoutedCommands.ConfigSubsystem.RDT;
         var catMode = RoutedCommands.ConfigSubsystem.CATMode;
         var mbaMode = RoutedCommands.ConfigSubsystem.MBAMode;

         UseRtdCheckBox.IsChecked = (rdtState == RDTState.Enabled);
         // The cast cannot fail because IsChecked was just assigned a non-null bool.
         RdtGrid.IsEnabled = (bool)UseRtdCheckBox.IsChecked;

         // cat
         CatStackPanel.IsEnabled = Security.IsRdtCatCapable;
         // A NotSupported mode leaves both radio buttons unchecked.
         if (catMode != RDTFeatureMode.NotSupported)
         {
            RdtCatFlatPerformance.IsChecked = (catMode == RDTFeatureMode.PlatformQoS);
            RdtCatClosPerformance.IsChecked = (catMode == RDTFeatureMode.CoS);
         }

         //mba
         MbaStackPanel.IsEnabled = Security.IsRdtMbaCapable;
         if (mbaMode != RDTFeatureMode.NotSupported)
         {
            RdtMbaFlatPerformance.IsChecked = (mbaMode == RDTFeatureMode.PlatformQoS);
            RdtMbaClosPerformance.IsChecked = (mbaMode == RDTFeatureMode.CoS);
         }
      }

      private void FreeStackOnTerminateThreadCheckBoxChecked(object sender, RoutedEventArgs e)
      {
         // Booleans are passed to the commands as the strings "true" or "false".
         RoutedCommands.FreeStackOnTerminateThreadCmd.Execute("true", RoutedCommands.BoundWindow);
      }

      private void FreeStackOnTerminateThreadCheckBoxUnchecked(object sender, RoutedEventArgs e)
      {
         RoutedCommands.FreeStackOnTerminateThreadCmd.Execute("false", RoutedCommands.BoundWindow);
      }

      private void UsePriorityInversionCheckBoxChecked(object sender, RoutedEventArgs e)
      {
         // Skips the command when the stored value already matches, so checking the box from
         // configuration during load sends nothing.
         if (RoutedCommands.ConfigSubsystem.PriorityInversionEnabled)
            return;

         RoutedCommands.PriorityInversionEnabledCmd.Execute("true", RoutedCommands.BoundWindow);
      }

      private void UsePriorityInversionCheckBoxUnchecked(object sender, RoutedEventArgs e)
      {
         if (!RoutedCommands.ConfigSubsystem.PriorityInversionEnabled)
            return;

         RoutedCommands.PriorityInversionEnabledCmd.Execute("false", RoutedCommands.BoundWindow);
      }

      private void StartupTypeComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         var senderAsComboBox = sender as ComboBox;
         var startupTypeComboBoxItem = senderAsComboBox?.SelectedItem as ComboBoxItem;

         // A cleared selection or a non-ComboBoxItem selection yields null and is ignored.
         if (startupTypeComboBoxItem == null) return;

         var startupTypeNew = startupTypeComboBoxItem.Content as string;
         var startType = RoutedCommands.ConfigSubsystem.StartMode;

         // No command is sent when the chosen index already matches the stored start mode. The
         // item's content text becomes the command argument.
         if ((startType == SubsystemStartMode.Auto) && (senderAsComboBox.SelectedIndex == 0))
            return;

         if ((startType == SubsystemStartMode.Manual) && (senderAsComboBox.SelectedIndex == 1))
            return;

         RoutedCommands.SubsystemStartupTypeCmd.Execute(startupTypeNew, RoutedCommands.BoundWindow);
      }

      private void HalTimerComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         // AddedItems is empty when the selection is cleared. Typed text is handled by SetHalTimer
         // instead.
         if (e.AddedItems.Count <= 0) 
            return;

         var comboBoxItem = e.AddedItems[0] as ComboBoxItem;
         if (comboBoxItem == null)
            return;

         var newValue = comboBoxItem.Content.ToString();

         RoutedCommands.HalTimerPeriodCmd.Execute(newValue, RoutedCommands.BoundWindow);
         // Marks the event handled so it does not bubble further after the command has run.
         e.Handled = true;

      }

      private void HalTimerComboBoxLostFocus(object sender, RoutedEventArgs e)
      {
         // Focus changes before the page has loaded are ignored.
         if (!IsLoaded)
            return;

         SetHalTimer(sender);
      }

      private void HalTimerComboBoxPreviewKeyDown(object sender, KeyEventArgs e)
      {
         if ((e.Key != Key.Return) && (e.Key != Key.Return))
            return;

         // Focus is moved on, and the Return key is marked handled, before the typed value is
         // sent.
         MainWindow.AdvanceFocus();
         e.Handled = true;

         SetHalTimer(sender);
      }

      private static void SetHalTimer(object sender)
      {
         var senderAsComboBox = sender as ComboBox;
         if (senderAsComboBox == null) return;

         // The raw text is sent unparsed, so a period not in the list can be entered. Checking the
         // value is left to the command.
         var val = senderAsComboBox.Text;

         RoutedCommands.HalTimerPeriodCmd.Execute(val, RoutedCommands.BoundWindow);
      }

      private void TimequantumTextBoxLostFocus(object sender, RoutedEventArgs e)
      {
         if (!IsLoaded)
            return;

         SetTimeQuantum(sender);
      }

      private void TimequantumTextBlockPreviewKeyDown(object sender, KeyEventArgs e)
      {
         if (e.Key != Key.Return)
            return;

         MainWindow.AdvanceFocus();
         SetTimeQuantum(sender);

         e.Handled = true;
      }

      private static void SetTimeQuantum(object sender)
      {
         // Only a TextBox sender is handled. Anything else returns without sending a command.
         var senderAsTextBox = sender as TextBox;
         if (senderAsTextBox == null) 
            return;

         RoutedCommands.DefaultTimeQuantumCmd.Execute(senderAsTextBox.Text, RoutedCommands.BoundWindow);
      }

      private void UseRtd_OnChecked(object sender, RoutedEventArgs e)
      {
         RdtGrid.IsEnabled = true;
         // The argument comes from bool.ToString, giving "True" or "False", unlike the lowercase
         // literals used by the other handlers.
         RoutedCommands.RdtEnableCommand.Execute(RdtGrid.IsEnabled.ToString(), RoutedCommands.BoundWindow);
      }

      private void UseRtd_OnUnChecked(object sender, RoutedEventArgs e)
      {
         RdtGrid.IsEnabled = false;
         RoutedCommands.RdtEnableCommand.Execute(RdtGrid.IsEnabled.ToString(), RoutedCommands.BoundWindow);
      }

      private void RdtCatFlatPerformance_OnChecked(object sender, RoutedEventArgs e)
      {
         // Only the checked events send commands: the flat button sends "false" and the CoS button
         // sends "true".
         RoutedCommands.CatPriorityCmd.Execute("false", RoutedCommands.BoundWindow);
      }

      private void RdtCatClosPerformance_OnChecked(object sender, RoutedEventArgs e)
      {
         RoutedCommands.CatPriorityCmd.Execute("true", RoutedCommands.BoundWindow);
      }

      private void RdtMbaFlatPerformance_OnChecked(object sender, RoutedEventArgs e)
      {
         RoutedCommands.MbaPriorityCmd.Execute("false", RoutedCommands.BoundWindow);
      }

      private void RdtMbaClosPerformance_OnChecked(object sender, RoutedEventArgs e)
      {
         RoutedCommands.MbaPriorityCmd.Execute("true", RoutedCommands.BoundWindow);
      }
   }

}
