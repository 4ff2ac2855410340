using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Rtx64ControlPanel
{
   /// <summary>
   /// This interface is the code behind for the page which selects where the subsystem's
   /// memory comes from and how the local memory pool is sized.
   /// </summary>
   public partial class MemoryBehavior : Page
   {
      /// <summary>
      /// The usable RAM of this machine, divided by 1024.
      /// </summary>
      public static readonly ulong UsableRam = (UInt64)IntervalZero.RTX64.Utility.Utility.UseableRam()/1024;

      /// <summary>
      /// 
      /// The constructor.
      /// 
      /// Parameters
      /// 
      /// Return Value
      /// 
      /// </summary>
      public MemoryBehavior()
      {
         InitializeComponent();
      }

      /// <summary>
      /// 
      /// MemoryBehavior Page Loaded executes even the FIRST time the user navigates to us.  There
      /// actually is no other good event handler to accomplish this.
      /// 
      /// Parameters
      /// 
      /// sender -
      /// 
      /// Return Value
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void MemoryBehaviorPageLoaded(object sender, RoutedEventArgs e)
      {
         // Commands later check CanExecute against this page, so it must be registered as current
         // before any control below is touched.
         RoutedCommands.CurrentPage = this;
			RoutedCommands.HelpPage = "/PROJECTS/Control%20Panel/ChangeMemoryAllocation.htm";
			RoutedCommands.Html5HelpPage = "1004";

         MaxRamLabel.Content = UsableRam.ToString();
         MaxExpandLabel.Content = UsableRam.ToString();

			// These run before the slider maxima are set, so a configured size above the slider's
			// current maximum is coerced down to it; setting Maximum afterwards does not restore
			// the value.
			UpDateExpandMemory();
         UpDateLocalMemory();

			// Pool sizes are in the same units as UsableRam: configuration values divided by 1024,
			// using integer division, so a value of 1536 shows as 1.
			LocalMemorySlider.Maximum = UsableRam;
			ExpandSlider.Maximum = UsableRam;
		
			// If the configuration cannot be read, the page falls back to Windows memory. Setting
			// IsChecked here raises the Checked handlers, which only execute a command when the
			// radio disagrees with the configuration.
			try
			{
            if (RoutedCommands.ConfigSubsystem.UseLocalMemory)
            {
               UseLocalMemoryRadio.IsChecked = true;
               UseWindowsMemoryRadio.IsChecked = false;
            }
            else
            {
               UseLocalMemoryRadio.IsChecked = false;
               UseWindowsMemoryRadio.IsChecked = true;
            }
        }
			catch (Exception) 
			{
            UseLocalMemoryRadio.IsChecked = false;
            UseWindowsMemoryRadio.IsChecked = true;
			}

		   bool dle;
		   try
		   {
		      // The configuration stores "disable" flags while the check boxes show "enable", so
		      // each flag is inverted. An unreadable flag counts as not disabled, which leaves the
		      // box checked.
		      dle = RoutedCommands.ConfigSubsystem.DisableLocalMemoryExpansion;
		   }
		   catch (Exception)
		   {
		      dle = false;
		   }
		   // Checking or unchecking raises the matching handler, which executes the command with
		   // the value just read.
		   AutoExpandCheckBox.IsChecked = !dle;

		   bool dls;
		   try
		   {
		      dls = RoutedCommands.ConfigSubsystem.DisableLocalMemoryShrink;
		   }
		   catch (Exception)
		   {
		      dls = false;
		   }
		   AutoShrinkCheckBox.IsChecked = !dls;

         // Runs last so the enabled state reflects the radio and check box values set above.
         EnableDisableControls();
        }

      /// <summary>
      /// 
      /// UpDateLocalMemory - This updates the controls for the local memory.
      /// 
      /// Parameters
      ///
      /// Return Value
      /// 
      /// </summary>
      public void UpDateLocalMemory()
      {
         // Integer division happens before the conversion to double, so any remainder below 1024
         // is dropped; 5000 gives 4.
         double value = Convert.ToDouble(RoutedCommands.ConfigSubsystem.LocalMemoryPoolInitialSize/1024);
         // Writing the slider only when the whole-number value differs avoids a ValueChanged that
         // would execute the size command again.
         if ((UInt64)value != (UInt64) LocalMemorySlider.Value)
         {
				// Should not cause a commit valid, just changes the picture.
				LocalMemorySlider.Value = value;
			}
			// Skipping an unchanged text leaves the caret and any selection in the box alone.
			if (String.Compare(LocalPoolSizeLabel.Text, value.ToString(), StringComparison.CurrentCultureIgnoreCase) != 0)
			{
				LocalPoolSizeLabel.Text = value.ToString();
			}
		}

      /// <summary>
      /// 
      /// UpDateExpandMemory - Update the expanded memory controls.
      /// 
      /// Parameters
      ///
      /// Return Value
      /// 
      /// </summary>
      public void UpDateExpandMemory()
      {
         double value = Convert.ToDouble(RoutedCommands.ConfigSubsystem.LocalMemoryPoolExpansionSize/1024);
			if ((UInt64)value != (UInt64)ExpandSlider.Value)
			{
				// Should not cause a commit valid, just changes the picture.
				ExpandSlider.Value = value;
			}
			if (String.Compare(ExpandlableRamLabel.Text, value.ToString(), StringComparison.CurrentCultureIgnoreCase) != 0)
			{
				ExpandlableRamLabel.Text = value.ToString();
			}
		}

      // This method is called when the user needs to cause the UI to be
      // updated after we do a new load into the settings file.
      /// <summary>
      /// EnableDisableControls - enables or disables the memory controls.
      /// </summary>
      public void EnableDisableControls()
      {
         // Set both of our canvases' IsEnabled to match
         // whether their commands can execute.
         Dispatcher.InvokeAsync
         (
            (Action)(() =>
            {
               MemoryAllocationCanvas.IsEnabled = RoutedCommands.RequestLocalMemoryCmd.CanExecute(null, this);
               ExpandShrinkLocalMemoryCanvas.IsEnabled = RoutedCommands.LocalMemoryPoolExpandSizeCmd.CanExecute(null, this);
            })
         );
      }

      /// <summary>
      /// 
      /// The user is moving this silder to set a new value. We don't have to commit that
      /// at the end of the motion.  The command will check for size validity and
      /// if correct commit the value, if not it leavs the previous value in place.
      /// 
      /// Parameters
      /// 
      /// sender - slider that raised this event.
      /// e - args, not used.
      /// 
      /// Return Value
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void SliderValueChanged(object sender, 
                                      RoutedPropertyChangedEventArgs<double> e)
      {
         // Ignores the ValueChanged events raised while the page is built and loaded, before the
         // user can move the slider.
         if (!IsLoaded) return;

         Slider slider = sender as Slider;
         if (slider == null) return;

         UInt32 tmp;
         // If the text box is empty, 0 or not a number, TryParse leaves 0 and the slider move is
         // ignored. The box is read because the slider has no empty state of its own.
         UInt32.TryParse(LocalPoolSizeLabel.Text, out tmp);
			if (tmp == 0)
			{
				return;
			}

         // The slider snaps to whole ticks, so rounding here only drops floating-point noise.
         // Validation and the commit are left to the command.
         UInt32 size = Convert.ToUInt32(slider.Value);
			RoutedCommands.LocalMemoryPoolInitialSizeCmd.Execute(size.ToString(), RoutedCommands.BoundWindow);
      }

      /// <summary>
      /// 
      /// Handler for the expand memory value that the user has changed.
      /// 
      /// Parameters
      /// 
      /// sender - slider that raised the event.
      /// e - 
      /// 
      /// Return Value
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void ExpandSliderValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
      {
         if (!IsLoaded) return;

         Slider slider = sender as Slider;
         if (slider == null) return;

         UInt32 tmp;
         // Same guard as the initial-size slider: a blank or zero expansion box stops the slider
         // from committing.
         UInt32.TryParse(ExpandlableRamLabel.Text, out tmp);
			if (tmp == 0)
			{
				return;
			}

			UInt32 size = Convert.ToUInt32(slider.Value);
			RoutedCommands.LocalMemoryPoolExpandSizeCmd.Execute(size.ToString(), RoutedCommands.BoundWindow);
      }

      /// <summary>
      /// 
      /// This is the event for the request from windows radio button.  It is our sole
      /// interface for requests not from the slider - we are in place so there is one
      /// code path only for committing the memory source.
      /// 
      /// Parameters
      /// 
      /// sender - the RadioButton that was checked
      /// e - Not used.
      /// 
      /// Return Value
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void RequestFromWindowsRadioButtonChecked(object sender, RoutedEventArgs e)
      {
         // If we are using local memory and we're NOW choosing to
         // use Windows memory, the choice from local memory is being
         // undone.
         if (RoutedCommands.ConfigSubsystem.UseLocalMemory)
         {
				// Executes only when the configuration still says local memory, so checking this
				// radio during page load, when the configuration already matches, commits nothing.
				RoutedCommands.RequestLocalMemoryCmd.Execute("false", RoutedCommands.BoundWindow);
			}
		}

      /// <summary>
      /// 
      /// This is the event for the Use Local Memory radio button.  Since this is the only
      /// other place where the Executes are issued, this method is our sole interface to
      /// commit the memory source.
      /// 
      /// Parameters
      ///
      /// sender - The radio button that was checked.
      /// e - Not used.
      /// 
      /// Return Value
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void UseLocalMemoryRadioChecked(object sender, RoutedEventArgs e)
      {
         // If we are using Windows memory and we're NOW choosing to use
         // local memory, the choice from windows memory is being undone.
         if (!RoutedCommands.ConfigSubsystem.UseLocalMemory)
         {
            // Only commits a change of source. The Loaded handler checks this radio when the
            // configuration already uses local memory, and that must not commit anything.
            RoutedCommands.RequestLocalMemoryCmd.Execute("true", RoutedCommands.BoundWindow);
         }
      }

      /// <summary>
      /// 
      /// Enable auto shrink local memory command.  See user guide for detailed explanation of
      /// what this command does.
      /// 
      /// Parameters
      /// 
      /// sender - 
      /// e -
      /// 
      /// Return Value
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void AutoShrinkCheckBoxChecked(object sender, RoutedEventArgs e)
      {
			// The command takes its argument as a string, so the state is passed as "True" or
			// "False".
			RoutedCommands.MemoryAutoShrinkCmd.Execute("True", RoutedCommands.BoundWindow);
		}

      /// <summary>
      /// 
      /// This enables the command for disabling autoshrink of local memory.  You should
      /// consult the user guide for a complete explanation.
      /// 
      /// Parameters
      /// 
      /// sender - 
      /// e -
      /// 
      /// Return Value
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void AutoShrinkCheckBoxUnchecked(object sender, RoutedEventArgs e)
      {
			RoutedCommands.MemoryAutoShrinkCmd.Execute("False", RoutedCommands.BoundWindow);
		}

      /// <summary>
      /// 
      /// This enables the command for auto expand of local memory.  See the user guide for
      /// a complete explanation.
      /// 
      /// Parameters
      /// 
      /// sender - 
      /// e -
      /// 
      /// Return Value
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void AutoExpandCheckBoxChecked(object sender, RoutedEventArgs e)
      {
			RoutedCommands.MemoryAutoExpandCmd.Execute("True", RoutedCommands.BoundWindow);
		}

      /// <summary>
      /// 
      /// Disable the command that enables auto expand of local memory.  See the user guide
      /// for a complete explanation.
      /// 
      /// Parameters
      /// 
      /// sender - 
      /// e -
      /// 
      /// Return Value
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void AutoExpandCheckBoxUnchecked(object sender, RoutedEventArgs e)
      {
         RoutedCommands.MemoryAutoExpandCmd.Execute("False", RoutedCommands.BoundWindow);
      }

      /// <summary>
      /// 
      /// This adjusts the memory allocated for use by local memory pool widget.
      /// 
      /// Parameters
      /// 
      /// sender - 
      /// e -
      /// 
      /// Return Value
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void LocalPoolSizeLabelLostFocus(object sender, RoutedEventArgs e)
      {
			SetLocalSize(LocalPoolSizeLabel);
		}

      private void LocalPoolSizeLabelPreviewKeyUp(object sender, KeyEventArgs e)
      {
         if (e.Key != Key.Return) return;

         // Moving focus first raises LostFocus, which already commits the text; the explicit call
         // below commits again so Return works even when focus cannot move.
         MainWindow.AdvanceFocus();
         SetLocalSize(sender);

         // Marks Return as handled so it does not trigger a default button or other key handling
         // further along.
         e.Handled = true;
      }

      private static void SetLocalSize(object sender)
      {
         var box = sender as TextBox;
         if (box == null) return;

         // The raw text goes to the command unparsed; the command decides whether it is a valid
         // size.
         RoutedCommands.LocalMemoryPoolInitialSizeCmd.Execute(box.Text, RoutedCommands.BoundWindow);
      }

      /// <summary>
      /// 
      /// This adjusts the memory allocated for use by expand pool widget.
      /// 
      /// Parameters
      /// 
      /// sender - 
      /// e -
      /// 
      /// Return Value
      /// 
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void ExpandlableRamLabelLostFocus(object sender, RoutedEventArgs e)
      {
			SetExpanderSize(ExpandlableRamLabel);
		}

      private void ExpandlableRamLabelPreviewKeyUp(object sender, KeyEventArgs e)
      {
         if (e.Key != Key.Return) return;

         // Same order as the initial-size box: moving focus first, then committing, may commit the
         // same text twice.
         MainWindow.AdvanceFocus();
         SetExpanderSize(sender);

         e.Handled = true;
      }

      private static void SetExpanderSize(object sender)
      {
         var box = sender as TextBox;
         if (box == null) return;

         RoutedCommands.LocalMemoryPoolExpandSizeCmd.Execute(box.Text, RoutedCommands.BoundWindow);
      }
   }
}
