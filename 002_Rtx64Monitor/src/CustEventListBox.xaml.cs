/*
 * Shows an editable list of numbered custom events with two radio choices (all user events or
 * selected ones), and keeps it in step with the static sets and trigger arrays on
 * TriggerEventsPage, the static CustomTriggers array and the Settings.Default lists. AddItem
 * builds each row and wires its checkbox to the Checked and Unchecked handlers. Those handlers
 * write the per-ID trigger kind and a "true" or "false" entry in settings, then recount the group
 * state. UpdateUserInterface reads the group state and radio choice back from settings to set the
 * buttons and the parent tree header checkbox.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IntervalZero.RTX64.Monitor;
using static IntervalZero.RTX64.Monitor.Subsystem;
using RTX64Monitor.Properties;
using TriggerKinds = IntervalZero.RTX64.Monitor.Subsystem.TriggerKinds;
using UserControl = System.Windows.Controls.UserControl;

namespace Rtx64Monitor
{
    /// <summary>
    ///     Interaction logic for CustEventListBox.xaml
    /// </summary>
    public partial class CustEventListBox : UserControl, IMonitorPage
    {
        public CustEventListBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds one row for the given ID and records the ID in
        /// TriggerEventsPage.CustomEventCheckBoxes if it is absent.
        /// Settings.Default.ShownCustomEvents is not touched here, so a caller adding a new ID must
        /// add it there too, as AddPreviewMouseUp does.
        /// </summary>
        public CustomEvent AddItem(int idToAdd, bool isChecked)
        {
            // The edit box's Tag points at this list so CustomEvent.ValidateTextEdit can compare
            // the typed ID against the other rows.
            var item = new CustomEvent
            {
                CustomText = idToAdd.ToString(),
                Cursor = Cursors.Hand,
                Margin = new Thickness(0, 0, 0, 0),
                MinWidth = MinWidth,
                CustomTextEdit = { Tag = CustomEventList }
            };

            // The checkbox's Tag carries its row, so the shared handlers can tell which ID
            // changed.
            item.CustomCheckBox.Tag = item;
            item.CustomCheckBox.Checked += CustomCheckBoxOnChecked;
            item.CustomCheckBox.Unchecked += CustomCheckBoxOnUnchecked;
            // Handlers are attached before IsChecked is set, so passing true runs
            // CustomCheckBoxOnChecked for the new ID. Passing false to a fresh checkbox changes
            // nothing and raises no event.
            item.CustomCheckBox.IsChecked = isChecked;

            CustomEventList.Items.Add(new ListBoxItem {Content = item});
            CustomEventList.Visibility = CustomEventList.Items.Count > 0 ? Visibility.Visible : Visibility.Hidden;

            AddButton.BringIntoView();

            // The ID goes into the shared list only once, and the add is made under the page's
            // lock object.
            if (!TriggerEventsPage.CustomEventCheckBoxes.Contains(idToAdd))
            {
                lock (TriggerEventsPage.CustomEventCheckBoxesLockObject)
                {
                    TriggerEventsPage.CustomEventCheckBoxes.Add(idToAdd);
                }
            }

            UpdateUserInterface();
            return item;
        }

        /// <summary>
        /// Picks the lowest non-negative ID that no row uses. For example, rows 0, 1 and 3 give 2.
        /// Rows whose text is not a number are left out of the count.
        /// </summary>
        private void AddPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var intList = new List<int>();

            foreach (
                var listBoxItem in
                    CustomEventList.Items.Cast<ListBoxItem>().Select(listBoxItem => listBoxItem.Content)
                        .OfType<CustomEvent>())
            {
                int idInt;

                if (int.TryParse(listBoxItem.CustomText, out idInt))
                {
                    intList.Add(idInt);
                }
            }

            // Auto-add new item with checkbox clear and add to settings list
            var idToAdd = 0;
            while (intList.Contains(idToAdd))
            {
                idToAdd++;
            }
            AddItem(idToAdd, false);
            // Unlike AddItem alone, this path also records the new ID in the shown-events setting.
            Settings.Default.ShownCustomEvents.Add(idToAdd.ToString());
            // The new row is always the last item, so it becomes the selection.
            CustomEventList.SelectedItem = CustomEventList.Items[CustomEventList.Items.Count - 1];
        }

        /// <summary>
        /// Shared by all instances and indexed directly by the parsed ID, so IDs must stay below
        /// TriggerEventsPage.MaxCustomEventId.
        /// </summary>
        public static TriggerKinds[] CustomTriggers = new TriggerKinds[TriggerEventsPage.MaxCustomEventId];

        /// <summary>
        /// Clears this row's trigger in both arrays and marks it "false" in settings. Text that
        /// fails to parse leaves the ID at 0, so slot 0 is written. While
        /// TriggerEventsPage._ignoreCheck is set, only these stored values change.
        /// </summary>
        private void CustomCheckBoxOnUnchecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var checkBox = sender as CheckBox;
            var customEvent = checkBox?.Tag as CustomEvent;

            if (customEvent != null)
            {
                int customEventId;
                int.TryParse(customEvent.CustomText, out customEventId);
                TriggerEventsPage.MfCustomEventTriggers[customEventId] = TriggerKinds.None;
                CustomTriggers[customEventId] = TriggerKinds.None;
                Settings.Default.CustumEventDataList[customEventId] = "false";

                //If ignore flag raised, just return               
                if (TriggerEventsPage._ignoreCheck) return;

                // UpdateCustomGroup must run before UpdateUserInterface, because the latter reads
                // the group value it writes.
                TriggerEventsPage.TreeViewChanged = true;
                CommandManager.InvalidateRequerySuggested();
                UpdateCustomGroup();
                UpdateUserInterface();
                (MainWindow.CurrentPage as TriggerEventsPage).UpdateEventStatus();
            }
        }

        /// <summary>
        /// Mirrors CustomCheckBoxOnUnchecked but writes Enable and "true", with the same early
        /// return and the same update order.
        /// </summary>
        private void CustomCheckBoxOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var checkBox = sender as CheckBox;
            var customEvent = checkBox?.Tag as CustomEvent;

            if (customEvent != null)
            {
                int customEventId;
                int.TryParse(customEvent.CustomText, out customEventId);
                TriggerEventsPage.MfCustomEventTriggers[customEventId] = TriggerKinds.Enable;
                CustomTriggers[customEventId] = TriggerKinds.Enable;
                Settings.Default.CustumEventDataList[customEventId] = "true";

                //If ignore flag raised, just return               
                if (TriggerEventsPage._ignoreCheck) return;

                TriggerEventsPage.TreeViewChanged = true;
                CommandManager.InvalidateRequerySuggested();
                UpdateCustomGroup();
                UpdateUserInterface();
                (MainWindow.CurrentPage as TriggerEventsPage).UpdateEventStatus();
            }
        }

        /// <summary>
        /// This function changes the value of "Custom events" checkbox according to the custom events checkboxes values. 
        /// </summary>
        private void UpdateCustomGroup()
        {
            // Counts shown IDs whose stored value parses as true against the rest, and an entry
            // that fails bool.TryParse counts as false. The result is 1 when none are false, 0
            // when none are true, and 2 when mixed, so true, false, true gives 2. With no shown
            // IDs the false count is 0, so the group becomes 1.
            int selectedEventsFalse = 0; // "False" events counter.
            int selectedEventsTrue = 0; // "True" events counter.
            for (int index = 0; index < Settings.Default.ShownCustomEvents.Count; index++)
            {
                bool value;
                // int.Parse throws if a shown-events entry is not a number.
                bool.TryParse(Settings.Default.CustumEventDataList[int.Parse(Settings.Default.ShownCustomEvents[index])], out value);
                if (value)
                    selectedEventsTrue++;
                else
                    selectedEventsFalse++;
            }
            if (selectedEventsFalse == 0)
                Settings.Default.CustomEventsGroup = 1; /*set to "true"*/
            else if (selectedEventsTrue == 0)
                Settings.Default.CustomEventsGroup = 0; /*set to "false"*/
            else
                Settings.Default.CustomEventsGroup = 2;
        }

        /// <summary>
        /// UpdateUserInterface returns early until the control is loaded, so it is run once here
        /// when loading completes.
        /// </summary>
        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            UpdateUserInterface();
        }

        public void UpdateUserInterface()
        {
            // Before load, the named controls and the parent header are not worked on at all.
            if (!IsLoaded)
            {
                return;
            }

            // Enablement is taken from SelectedUserEvents as it stands on entry, before the radio
            // buttons are reset from settings below.
            AddButton.IsEnabled = SelectedUserEvents.IsChecked == true;
            RemoveButton.IsEnabled = SelectedUserEvents.IsChecked == true;
            // Row 3 of the grid collapses to zero height unless the selected-events mode is on.
            CustomListGrid.RowDefinitions[3].MaxHeight = SelectedUserEvents.IsChecked == true ? 30 : 0;

            foreach (ListBoxItem item in CustomEventList.Items)
            {
                item.IsEnabled = SelectedUserEvents.IsChecked == true;
            }

            CustomEventList.Visibility = CustomEventList.Items.Count > 0 ? Visibility.Visible : Visibility.Hidden;

            // A setting of 0 means all user events and 1 means selected ones; any other value
            // leaves the radio buttons as they are.
            if (Settings.Default.CustomEventsRadioButton == 0)
            {
                AllUserEvents.IsChecked = true;
                SelectedUserEvents.IsChecked = false;
            }
            else if (Settings.Default.CustomEventsRadioButton == 1)
            {
                AllUserEvents.IsChecked = false;
                SelectedUserEvents.IsChecked = true;
            }

            if(SelectedUserEvents.IsChecked == true)
                UpdateCustomGroup();

            // Tell parent what our state is
            var customEvents = (Parent as SortableTreeViewItem)?.Header as SortableCheckBox;
            // The parent header is updated only when this control sits in a SortableTreeViewItem
            // whose header is a SortableCheckBox.
            if (customEvents == null)
            {
                return;
            }

            // Group 1 maps to checked and 0 to unchecked. A mixed group (2) shows as checked and
            // is stored as 1 when all user events are chosen, and shows as indeterminate (null)
            // otherwise.
            if (Settings.Default.CustomEventsGroup == 1 /*AllTrue*/)
            {
                customEvents.IsChecked = true;
            }
            else if (Settings.Default.CustomEventsGroup == 0 /*AllFalse*/)
            {
                customEvents.IsChecked = false;
            }
            else if (Settings.Default.CustomEventsGroup == 2 && AllUserEvents.IsChecked == true)
            {
                customEvents.IsChecked = true;
                Settings.Default.CustomEventsGroup = 1; /*set to "true"*/
            }
            else
            {
                customEvents.IsChecked = null;
            }
        }

        private void RemovePreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The selection is copied first, because removing items changes SelectedItems during
            // the loop.
            var toRemove = CustomEventList.SelectedItems.Cast<object>().ToList();

            foreach (var item in toRemove)
            {
                CustomEventList.Items.Remove(item);
            }

            lock (TriggerEventsPage.CustomEventCheckBoxesLockObject)
            {
                foreach (
                    var customEvent in
                        toRemove.Cast<ListBoxItem>().Select(item => item.Content).OfType<CustomEvent>())
                {
                    // Unchecking a row that was checked runs CustomCheckBoxOnUnchecked, which
                    // clears its triggers and writes "false" before its ID leaves the shared list
                    // and the shown-events setting.
                    customEvent.IsChecked = false;

                    int idToRemove;
                    int.TryParse(customEvent.CustomText, out idToRemove);
                    TriggerEventsPage.CustomEventCheckBoxes.Remove(idToRemove);

                    Settings.Default.ShownCustomEvents.Remove(idToRemove.ToString());
                }
            }

            InvalidateVisual();
            UpdateUserInterface();
        }

        /// <summary>
        /// Ignored before load. It remembers whether the Custom events header was already checked,
        /// then checks it. The subsystem is told to enable custom events only if the header was
        /// already checked and the current page's TriggerEvents is true.
        /// </summary>
        private void AllUserEventsChecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
                return;

            var isCustomChecked = false;

            var checkbox = TriggerEventsPage.CustomItem?.Header as CheckBox;

            if (checkbox != null)
            {
                isCustomChecked = checkbox.IsChecked == true;
                checkbox.IsChecked = true;
            }

            /*Send trigger to MF only if the "custom event" is checked (ON) */
            if (isCustomChecked)
            {
                // The subsystem is told only while the page's triggers are set, as the page's own
                // handlers do.
                if ((MainWindow.CurrentPage as TriggerEventsPage)?.TriggerEvents == true)
                    MainWindow.MonitorSubsystem.SetTriggers(MF_EVENT_KIND.CUSTOM_EVENT, TriggerKinds.Enable);
            }
            /*Update current radio-button*/
            TriggerEventsPage.MfEventTriggers[(int)MF_EVENT_KIND.CUSTOM_EVENT] = TriggerKinds.Enable;
            // 0 is the stored value for all user events, and UpdateUserInterface reads it back.
            Settings.Default.CustomEventsRadioButton = 0;
            UpdateUserInterface();
        }

        /// <summary>
        /// Works like AllUserEventsChecked but without the IsLoaded guard, and disables custom
        /// events at the subsystem under the same conditions.
        /// </summary>
        private void SelectedUserEventsChecked(object sender, RoutedEventArgs e)
        {
            var isCustomChecked = false;
            var tvi = TriggerEventsPage.CustomItem;
            var checkbox = tvi?.Header as CheckBox;

            if (checkbox != null)
                isCustomChecked = checkbox.IsChecked ?? false;

            /*Send trigger to MF only if the "custom event" is checked (ON) */
            if (isCustomChecked)
            {
                if ((MainWindow.CurrentPage as TriggerEventsPage)?.TriggerEvents == true)
                    MainWindow.MonitorSubsystem.SetTriggers(MF_EVENT_KIND.CUSTOM_EVENT, TriggerKinds.None);
            }
            /*Update current radio-button*/
            TriggerEventsPage.MfEventTriggers[(int)MF_EVENT_KIND.CUSTOM_EVENT] = TriggerKinds.None;


            int checkedCustomEvents = 0;
            int uncheckedCustomEvents = 0;
            // Rows are read from the list held as the tree item's first child rather than from
            // this instance, and rows with an indeterminate checkbox are skipped.
            foreach (
                        var customItem in
                            (tvi?.Items[0] as CustEventListBox).CustomEventList.Items.Cast<ListBoxItem>().Select(item1 => item1.Content).OfType<CustomEvent>().Where(customItem => customItem.CustomCheckBox.IsChecked.HasValue))
            {
                if (customItem.IsChecked == true)
                    checkedCustomEvents++;
                else 
                    uncheckedCustomEvents++;
            }
            // A mix of checked and unchecked rows makes the Custom events header indeterminate.
            if (checkedCustomEvents > 0 && uncheckedCustomEvents > 0)
                checkbox.IsChecked = null;

            // 1 is the stored value for selected user events.
            Settings.Default.CustomEventsRadioButton = 1;

            UpdateUserInterface();
            AddButton.BringIntoView();
        }

        private void CustomEventListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InvalidateVisual();
        }
    }
}
