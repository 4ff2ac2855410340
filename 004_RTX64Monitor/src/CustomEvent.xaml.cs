/*
 * Shows one custom event number as a checkbox plus a text that can be switched into an edit box.
 * Clicking the text sets IsEditable. Pressing Enter or leaving the box clears it, which validates
 * the entry and, if it is valid, swaps the number in the saved ShownCustomEvents setting. Setting
 * CustomText keeps TriggerEventsPage.CustomEventCheckBoxes and MfCustomEventTriggers in step with
 * the number being replaced.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IntervalZero.RTX64.Monitor.Subsystem;
using RTX64Monitor.Properties;

namespace Rtx64Monitor
{
    /// <summary>
    ///   Interaction logic for CustomEvent.xaml
    /// </summary>
    public partial class CustomEvent : UserControl
    {
        private string _customText;
        private bool _isEditable;
        /// <summary>
        /// True while the validation message box is open.
        /// </summary>
        private bool _inMessagebox;
        /// <summary>
        /// Valid numbers run from 0 to 999 inclusive, and the list sizes its per-number trigger
        /// arrays from this value.
        /// </summary>
        public const int MaxCustomEventNumber = 999;
        public const int MinCustomEventNumber = 0;

        public CustomEvent()
        {
            InitializeComponent();
            CustomTextBlock.PreviewMouseUp += CustomTextBlockOnPreviewMouseUp;
            CustomTextEdit.PreviewKeyUp += CustomTextEditOnPreviewKeyUp;
            CustomTextEdit.LostFocus += CustomTextEditOnLostFocus;
            _inMessagebox = false;
        }

        /// <summary>
        /// Enter ends editing. Setting IsEditable to false runs validation, and an invalid number
        /// leaves it true, so the method returns without touching the settings. Otherwise the old
        /// text is replaced by the new one in ShownCustomEvents.
        /// </summary>
        private void CustomTextEditOnPreviewKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            switch(keyEventArgs.Key)
            {
                case Key.Return:
                    IsEditable = false;
                    keyEventArgs.Handled = true;
                    if (IsEditable)
                    {
                        return;
                    }
                    Settings.Default.ShownCustomEvents.Remove(CustomText.Trim());
                    CustomText = CustomTextEdit.Text;
                    Settings.Default.ShownCustomEvents.Add(CustomText.Trim());
                    InvalidateVisual();
                    break;
            }
        }

        /// <summary>
        /// Same commit as Enter. The message box shown during validation takes focus, which raises
        /// this event again, and the flag turns that call into a no-op.
        /// </summary>
        private void CustomTextEditOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            if (_inMessagebox)
            {
                return;
            }
            IsEditable = false;
            if (IsEditable)
            {
                return;
            }
            Settings.Default.ShownCustomEvents.Remove(CustomText.Trim());
            CustomText = CustomTextEdit.Text;
            Settings.Default.ShownCustomEvents.Add(CustomText.Trim());
            InvalidateVisual();
        }

        /// <summary>
        /// Before replacing a non-empty number, the setter drops the old id from
        /// CustomEventCheckBoxes and clears its trigger. It then adds the new id and sets Poll for
        /// it if the row is checked. The first assignment, from AddItem, finds the field empty and
        /// only stores the text. Changing 5 to 7 on a checked row removes the entry and trigger for
        /// 5 and gives both to 7.
        /// </summary>
        public string CustomText
        {
            get { return _customText; }
            set
            {
                if (!string.IsNullOrEmpty(_customText))
                {
                    int result;
                    if (int.TryParse(_customText, out result))
                    {
                        if (TriggerEventsPage.CustomEventCheckBoxes.Contains(result))
                        {
                            TriggerEventsPage.CustomEventCheckBoxes.Remove(result);
                        }
                        TriggerEventsPage.MfCustomEventTriggers[result] = TriggerKinds.None;
                    }
                    if (int.TryParse(value, out result))
                    {
                        if (!TriggerEventsPage.CustomEventCheckBoxes.Contains(result))
                        {
                            TriggerEventsPage.CustomEventCheckBoxes.Add(result);
                        }
                        if (IsChecked == true)
                        {
                            TriggerEventsPage.MfCustomEventTriggers[result] = TriggerKinds.Poll;
                        }
                    }
                }
                _customText = value;
                // The display text and the edit box always hold the same text.
                CustomTextBlock.Text = value;
                CustomTextEdit.Text = value;
                InvalidateVisual();
            }
        }

        public override string ToString()
        {
            return CustomText;
        }

        /// <summary>
        /// Accepts the edit box text only if it parses as an integer from 0 to 999 and no other row
        /// in the list held in the edit box's Tag has the same number. The row itself is excluded,
        /// so keeping its current number passes. Without a list in Tag, any number in range passes.
        /// </summary>
        private bool ValidateTextEdit()
        {
            int inputValue;
            if (!int.TryParse(CustomTextEdit.Text, out inputValue))
            {
                return false;
            }
            if (inputValue < MinCustomEventNumber || inputValue > MaxCustomEventNumber)
            {
                return false;
            }
            var list = CustomTextEdit.Tag as ListBox;
            if (list == null)
            {
                return true;
            }
            var customEvents = list.Items.Cast<ListBoxItem>()
                                        .Select(listItem => listItem.Content as CustomEvent)
                                        .Where(customItem => customItem != null && !customItem.Equals(this));
            foreach (var customEvent in customEvents)
            {
                int custId;
                int.TryParse(customEvent.ToString(), out custId);
                if (custId == inputValue)
                {
                    return false;
                }
            }
            return true;
        }

        private void CustomTextBlockOnPreviewMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            IsEditable = true;
        }

        /// <summary>
        /// Leaving edit mode with invalid text shows a message, restores the last accepted text and
        /// stays in edit mode. The edit box and the text block swap grid columns 1 and 2, and the
        /// edit box takes focus when editing starts.
        /// </summary>
        public bool IsEditable
        {
            get { return _isEditable; }
            set
            {
                var tempEditable = value;
                if (_isEditable && !tempEditable && !ValidateTextEdit())
                {
                    _inMessagebox = true;
                    MessageBox.Show(MainWindow.WindowInstance, $"Invalid custom event number entered.\n\nValue must be a unique value {MinCustomEventNumber} - {MaxCustomEventNumber}.", MainWindow.WindowInstance.Title);
                    CustomTextEdit.Text = CustomText;
                    _inMessagebox = false;
                    tempEditable = true;
                }
                _isEditable = tempEditable;
                Grid.SetColumn(CustomTextEdit, _isEditable ? 1 : 2);
                Grid.SetColumn(CustomTextBlock, _isEditable ? 2 : 1);
                if (_isEditable)
                {
                    CustomTextEdit.Focus();
                }
            }
        }

        /// <summary>
        /// Forwards to the row's checkbox, so setting it raises the Checked and Unchecked handlers
        /// that the list wired.
        /// </summary>
        public bool? IsChecked
        {
            get { return CustomCheckBox.IsChecked; }
            set { CustomCheckBox.IsChecked = value; }
        }
    }
}
