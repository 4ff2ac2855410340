/*
 * Represents one row of the custom-event list: a checkbox plus an ID shown either as read-only
 * text or as an edit box, swapped by moving them between grid columns. Clicking the text starts
 * editing, and Return or losing focus ends it. On ending, the ID must be a number in range that no
 * other row in the list held in the edit box's Tag uses. A valid ID is moved in
 * TriggerEventsPage's shared set and in the shown-events setting. An invalid one shows a message
 * and keeps editing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IntervalZero.RTX64.Monitor;
using static IntervalZero.RTX64.Monitor.Subsystem;
using RTX64Monitor.Properties;
using TriggerKinds = IntervalZero.RTX64.Monitor.Subsystem.TriggerKinds;
using UserControl = System.Windows.Controls.UserControl;
using TextBox = System.Windows.Controls.TextBox;
using KeyEventArgs = System.Windows.Input.KeyEventArgs;
using Key = System.Windows.Input.Key;

namespace Rtx64Monitor
{
    /// <summary>
    ///     Interaction logic for CustomEvent.xaml
    /// </summary>
    public partial class CustomEvent : UserControl
    {
        /// <summary>
        /// Inclusive bounds used both by ValidateTextEdit and by the error message text.
        /// </summary>
        public const int MaxCustomEventNumber = 999;
        public const int MinCustomEventNumber = 0;

        private string _customText;
        private bool _isEditable;
        /// <summary>
        /// True while the error message is open, so the LostFocus that the message box causes does
        /// not re-enter IsEditable.
        /// </summary>
        private bool _inMessagebox;


        public CustomEvent()
        {
            InitializeComponent();

            CustomTextBlock.PreviewMouseUp += CustomTextBlockOnPreviewMouseUp;
            CustomTextEdit.PreviewKeyUp += CustomTextEditOnPreviewKeyUp;
            CustomTextEdit.LostFocus += CustomTextEditOnLostFocus;
            _inMessagebox = false;
        }

        public string CustomText
        {
            get { return _customText; }
            set
            {
                // On the first set there is no old text, so only the displayed text changes.
                if (!string.IsNullOrEmpty(_customText))
                {
                    int customTextInt;
                    // On later sets, the old ID is dropped from the shared set and its trigger
                    // cleared.
                    if (int.TryParse(_customText, out customTextInt))
                    {
                        if (TriggerEventsPage.CustomEventCheckBoxes.Contains(customTextInt))
                        {
                            TriggerEventsPage.CustomEventCheckBoxes.Remove(customTextInt);
                        }
                        TriggerEventsPage.MfCustomEventTriggers[customTextInt] = TriggerKinds.None;
                    }

                    if (int.TryParse(value, out customTextInt))
                    {
                        if (!TriggerEventsPage.CustomEventCheckBoxes.Contains(customTextInt))
                        {
                            TriggerEventsPage.CustomEventCheckBoxes.Add(customTextInt);
                        }
                        // The new ID's trigger is set to Enable only if the row is checked;
                        // otherwise it is left unwritten here.
                        if (IsChecked ?? false)
                        {
                            TriggerEventsPage.MfCustomEventTriggers[customTextInt] = TriggerKinds.Enable;
                        }
                    }
                }

                _customText = value;
                CustomTextBlock.Text = value;
                CustomTextEdit.Text = value;
                InvalidateVisual();
            }
        }

        public bool IsEditable
        {
            get { return _isEditable; }
            private set
            {
                var boolVal = value;

                // Leaving edit mode with invalid text shows the message, puts the last accepted ID
                // back into the edit box, and keeps editing by forcing the value to true.
                if (_isEditable && !boolVal && !ValidateTextEdit())
                {
                     _inMessagebox=true;
                    MessageBox.Show(MainWindow.WindowInstance,
                        string.Format("Invalid custom event number entered.\n\nValue must be a unique value {0} - {1}.",
                            MinCustomEventNumber, MaxCustomEventNumber), MainWindow.WindowInstance.Title);
                    CustomTextEdit.Text = CustomText;
                    _inMessagebox = false;
                    boolVal = true;
                }

                _isEditable = boolVal;

                // The edit box takes column 1 while editing, and the text block takes it
                // otherwise.
                Grid.SetColumn(CustomTextEdit, _isEditable ? 1 : 2);
                Grid.SetColumn(CustomTextBlock, _isEditable ? 2 : 1);

                if (_isEditable)
                {
                    CustomTextEdit.Focus();
                }
            }
        }

        public bool? IsChecked
        {
            get { return CustomCheckBox.IsChecked; }
            set { CustomCheckBox.IsChecked = value; }
        }

        private void CustomTextEditOnPreviewKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            switch (keyEventArgs.Key)
            {
                case Key.Return:
                    // After invalid text IsEditable is still true, so the settings flush below
                    // runs only for an accepted ID.
                    IsEditable = false;
                    keyEventArgs.Handled = true;

                    // Flush the updated ID to settings
                    if (!IsEditable)
                    {
                        // The old ID is replaced by the new one in the shown list, so editing 4 to
                        // 7 swaps "4" for "7".
                        Settings.Default.ShownCustomEvents.Remove(CustomText.Trim());
                        CustomText = CustomTextEdit.Text;
                        Settings.Default.ShownCustomEvents.Add(CustomText.Trim());
                        InvalidateVisual();
                    }
                    break;
            }
        }

        private void CustomTextEditOnLostFocus(object sender, RoutedEventArgs routedEventArgs)
        {
            // Skipped while the error message is open, so validation does not run twice.
            if (_inMessagebox) return;
            IsEditable = false;

            // Flush the updated ID to settings
            if (!IsEditable)
            {
                Settings.Default.ShownCustomEvents.Remove(CustomText.Trim());
                CustomText = CustomTextEdit.Text;
                Settings.Default.ShownCustomEvents.Add(CustomText.Trim());
                InvalidateVisual();
            }
        }

        /// <summary>
        /// ValidateTextEdit reads the other rows' IDs through this.
        /// </summary>
        public override string ToString()
        {
            return CustomText;
        }

        /// <summary>
        /// Returns false for text that is not a number, a value outside 0 to 999, or a value
        /// another row already uses. When the Tag holds no list, only the number and range checks
        /// apply.
        /// </summary>
        private bool ValidateTextEdit()
        {
            int textToTest;
            if (!int.TryParse(CustomTextEdit.Text, out textToTest)) return false;

            if (textToTest < MinCustomEventNumber || textToTest > MaxCustomEventNumber) return false;

            var listBox = CustomTextEdit.Tag as ListBox;
            if (listBox == null) return true;

            foreach (
                var item in
                    listBox.Items.Cast<ListBoxItem>().Select(listItem => listItem.Content as CustomEvent)
                        .Where(
                            customItem =>
                                customItem != null &&
                                !ReferenceEquals(customItem, this)))
            {
                int existingInt;
                // A row whose text fails to parse compares as 0, so it blocks the ID 0.
                int.TryParse(item.ToString(), out existingInt);

                if (existingInt == textToTest)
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
    }
}
