/*
 * Hosts a list of user-chosen custom event numbers, each shown as a CustomEvent row with a
 * checkbox, and keeps the monitor's trigger settings in step with that list. Adding a row picks
 * the lowest unused number and records it in TriggerEventsPage.CustomEventCheckBoxes and in the
 * saved ShownCustomEvents setting; removing a row undoes both. Checking or unchecking a row sends
 * a trigger change for that one number to MainWindow.MonitorSubsystem. The AllUserEvents and
 * SelectedUserEvents choices switch the user event kind between polling every user event and
 * polling only the listed numbers. UpdateUserInterface runs after each change to refresh enabled
 * state and the parent tree item's tri-state checkbox.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IntervalZero.RTX64.Monitor;
using IntervalZero.RTX64.Monitor.Subsystem;
using RTX64Monitor.Properties;

namespace Rtx64Monitor
{
    /// <summary>
    ///   Interaction logic for CustEventListBox.xaml
    /// </summary>
    public partial class CustEventListBox : UserControl, IMonitorPage
    {
        public CustEventListBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds one row for idToAdd and returns it. The checkbox handlers are wired before
        /// isChecked is applied, so a true value already raises CustomCheckBoxOnChecked and sets
        /// the poll trigger for the new id. The edit box's Tag points at this list so the row can
        /// check new numbers against its neighbours.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "RTX64Monitor.CustEventListBox.AddItem(System.Int32,System.Boolean)"), SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public CustomEvent AddItem(int idToAdd, bool isChecked)
        {
            var customEvent = new CustomEvent
                              {
                                  CustomText = idToAdd.ToString(),
                                  Cursor = Cursors.Hand,
                                  Margin = new Thickness(0,0,0,0),
                                  MinWidth = MinWidth,
                                  CustomTextEdit = { Tag = CustomEventList }
                              };
            // The checkbox carries its own row in Tag, and the handlers below read the id back
            // from that row's text.
            customEvent.CustomCheckBox.Tag = customEvent;
            customEvent.CustomCheckBox.Checked += CustomCheckBoxOnChecked;
            customEvent.CustomCheckBox.Unchecked += CustomCheckBoxOnUnchecked;
            customEvent.CustomCheckBox.IsChecked = isChecked;
            CustomEventList.Items.Add(new ListBoxItem { Content = customEvent });
            CustomEventList.Visibility = CustomEventList.Items.Count > 0 ? Visibility.Visible : Visibility.Hidden;
            // Keeps the add button in view as the list grows.
            AddButton.BringIntoView();
            // Each id goes into the shared collection at most once, and the change is made under
            // the lock object that TriggerEventsPage provides for it.
            if (!TriggerEventsPage.CustomEventCheckBoxes.Contains(idToAdd))
            {
                lock (TriggerEventsPage.CustomEventCheckBoxesLockObject)
                {
                    TriggerEventsPage.CustomEventCheckBoxes.Add(idToAdd);
                }
            }
            UpdateUserInterface();
            return customEvent;
        }

        /// <summary>
        /// Handles the add button. It collects the ids of all rows whose text parses as an integer
        /// and takes the smallest non-negative number not among them. For rows 0, 1 and 3 the loop
        /// stops at 2, and for an empty list it picks 0. The new row starts unchecked, is saved to
        /// ShownCustomEvents and becomes the selected item.
        /// </summary>
        private void AddPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var customEvents = CustomEventList.Items.Cast<ListBoxItem>().Select(listBoxItem => listBoxItem.Content).OfType<CustomEvent>().ToList();
            var listOfIds = new List<int>();
            foreach (var customEvent in customEvents)
            {
                int customId;
                if (int.TryParse(customEvent.CustomText, out customId))
                {
                    listOfIds.Add(customId);
                }
            }
            var count = 0;
            while (listOfIds.Contains(count))
            {
                count++;
            }
            AddItem(count, false);
            Settings.Default.ShownCustomEvents.Add(count.ToString());
            // AddItem appended the row at the end, so the last item is the new one.
            CustomEventList.SelectedItem = CustomEventList.Items[CustomEventList.Items.Count - 1];
        }

        /// <summary>
        /// Clears the trigger for the row's id in MfCustomEventTriggers and asks the subsystem to
        /// reset it. If the row's text does not parse, customId stays 0.
        /// </summary>
        private void CustomCheckBoxOnUnchecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                var customEvent = checkbox.Tag as CustomEvent;
                if (customEvent != null)
                {
                    int customId;
                    int.TryParse(customEvent.CustomText, out customId);
                    TriggerEventsPage.MfCustomEventTriggers[customId] = TriggerKinds.None;
                    // The subsystem takes an array indexed by event number from 0 to
                    // MaxCustomEventNumber, which is 1000 entries, and only the entry for this id
                    // is marked.
                    var triggers = new TriggerKinds[CustomEvent.MaxCustomEventNumber + 1];
                    triggers[customId] = TriggerKinds.Poll;
                    MainWindow.MonitorSubsystem.ResetTriggersForCustomEvents(triggers);
                }
            }

            UpdateUserInterface();
        }

        /// <summary>
        /// Counterpart of the uncheck handler: it records Poll for the row's id and passes a
        /// one-entry mask to SetTriggersForCustomEvents.
        /// </summary>
        private void CustomCheckBoxOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                var customEvent = checkbox.Tag as CustomEvent;
                if (customEvent != null)
                {
                    int customId;
                    int.TryParse(customEvent.CustomText, out customId);
                    TriggerEventsPage.MfCustomEventTriggers[customId] = TriggerKinds.Poll;
                    var triggers = new TriggerKinds[CustomEvent.MaxCustomEventNumber + 1];
                    triggers[customId] = TriggerKinds.Poll;
                    MainWindow.MonitorSubsystem.SetTriggersForCustomEvents(triggers);
                }
            }
            UpdateUserInterface();
        }

        /// <summary>
        /// Runs the first refresh once the control is loaded, because UpdateUserInterface does
        /// nothing before that.
        /// </summary>
        private void UserControlLoaded(object sender, RoutedEventArgs e)
        {
            UpdateUserInterface();
        }

        /// <summary>
        /// Refreshes the controls from the current state and returns at once until the control is
        /// loaded, since it touches grid rows and the parent tree item. Callers run it after every
        /// change.
        /// </summary>
        public void UpdateUserInterface()
        {
            if (!IsLoaded)
            {
                return;
            }
            AddButton.IsEnabled = SelectedUserEvents.IsChecked == true;
            RemoveButton.IsEnabled = SelectedUserEvents.IsChecked == true;
            // Row 3 of the grid shrinks to zero height unless SelectedUserEvents is checked.
            CustomListGrid.RowDefinitions[3].MaxHeight = SelectedUserEvents.IsChecked == true ? 30 : 0;
            foreach (var item in CustomEventList.Items)
            {
                ((ListBoxItem)item).IsEnabled = SelectedUserEvents.IsChecked == true;
            }

            CustomEventList.Visibility = CustomEventList.Items.Count > 0 ? Visibility.Visible : Visibility.Hidden;

            // Only an explicit false switches the choice to AllUserEvents; an indeterminate null
            // does not.
            if (SelectedUserEvents.IsChecked == false)
            {
                AllUserEvents.IsChecked = true;
            }
            // Tallies the rows by checkbox state for the parent's tri-state checkbox.
            var checkedCount = 0;
            var uncheckCount = 0;
            foreach (var customEvent in CustomEventList.Items.Cast<ListBoxItem>().Select(item => item.Content).OfType<CustomEvent>())
            {
                if (customEvent.CustomCheckBox.IsChecked == true)
                {
                    checkedCount++;
                }
                else
                {
                    uncheckCount++;
                }
            }
            
            // When selected mode is not on and no row is checked, AllUserEvents is forced on.
            if (SelectedUserEvents.IsChecked != true)
            {
                if (checkedCount == 0)
                {
                    AllUserEvents.IsChecked = true;
                }
            }

            // The rest applies only when this control sits in a SortableTreeViewItem whose header
            // is a SortableCheckBox.
            var parent = Parent as SortableTreeViewItem;
            if (parent == null)
            {
                return;
            }
            var checkbox = parent.Header as SortableCheckBox;
            if (checkbox == null)
            {
                return;
            }
            var customEventCount = CustomEventList.Items.Count;
            // The header mirrors the rows: all checked gives true, none or all unchecked gives
            // false, and a mix gives null. With three rows and two checked, neither count equals
            // 3, so the header becomes indeterminate. Each assignment is skipped when the value
            // already matches.
            if (customEventCount > 0 && customEventCount == checkedCount)
            {
                if (checkbox.IsChecked != true)
                {
                    checkbox.IsChecked = true;
                }
            }
            else if (customEventCount == 0 || customEventCount == uncheckCount)
            {
                if (checkbox.IsChecked != false)
                {
                    checkbox.IsChecked = false;
                }
            }
            else if(customEventCount > 0)
            {
                if (checkbox.IsChecked != null)
                {
                    checkbox.IsChecked = null;
                }
            }
        }

        /// <summary>
        /// Handles the remove button. The selected items are copied first so that removing them
        /// does not change the collection being iterated.
        /// </summary>
        private void RemovePreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var listBoxList = CustomEventList.SelectedItems.Cast<object>().ToList();
            foreach (var customEvent in listBoxList)
            {
                CustomEventList.Items.Remove(customEvent);
            }
            // Unchecking a removed row that was checked raises CustomCheckBoxOnUnchecked, which
            // clears its trigger. The id is then dropped from the shared collection and from
            // ShownCustomEvents.
            lock (TriggerEventsPage.CustomEventCheckBoxesLockObject)
            {
                foreach (var customItem in listBoxList.Cast<ListBoxItem>().Select(item => item.Content).OfType<CustomEvent>())
                {
                    customItem.IsChecked = false;
                    int customId;
                    int.TryParse(customItem.CustomText, out customId);
                    TriggerEventsPage.CustomEventCheckBoxes.Remove(customId);
                    Settings.Default.ShownCustomEvents.Remove(customId.ToString());
                }
            }
            InvalidateVisual();
            UpdateUserInterface();
        }

        /// <summary>
        /// Selects polling of every user event. It remembers whether the CustomItem header checkbox
        /// was already checked and then checks it. Only if that header was already checked and the
        /// checkbox held in this control's Tag is checked is the subsystem told to poll
        /// MF_EVENT_KIND_USER. The local MfEventTriggers entry is set to Poll in every case.
        /// </summary>
        private void AllUserEventsChecked(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded)
            {
                return;
            }
            var customChecked = false;
            var item = TriggerEventsPage.CustomItem;
            if (item != null)
            {
                var checkBox = item.Header as CheckBox;
                if (checkBox != null)
                {
                    customChecked = checkBox.IsChecked == true;
                    checkBox.IsChecked = true;
                }
            }
            if (customChecked)
            {
                var trigger = Tag as CheckBox;
                if (trigger != null)
                {
                    if (trigger.IsChecked == true)
                    {
                        MainWindow.MonitorSubsystem.SetTriggers(MF_EVENT_KIND.MF_EVENT_KIND_USER, TriggerKinds.Poll);
                    }
                }
            }
            TriggerEventsPage.MfEventTriggers[(int)MF_EVENT_KIND.MF_EVENT_KIND_USER] = TriggerKinds.Poll;
            UpdateUserInterface();
        }

        /// <summary>
        /// Mirror of AllUserEventsChecked for polling only the listed numbers. The user event kind
        /// goes to None in the subsystem under the same two conditions and always in
        /// MfEventTriggers. Unlike its counterpart, it neither changes the header checkbox nor
        /// checks IsLoaded.
        /// </summary>
        private void SelectedUserEventsChecked(object sender, RoutedEventArgs e)
        {
            var customChecked = false;
            var item = TriggerEventsPage.CustomItem;
            if (item != null)
            {
                var checkBox = item.Header as CheckBox;
                if (checkBox != null)
                {
                    customChecked = checkBox.IsChecked == true;
                }
            }
            if (customChecked)
            {
                var trigger = Tag as CheckBox;
                if (trigger != null)
                {
                    if (trigger.IsChecked == true)
                    {
                        MainWindow.MonitorSubsystem.SetTriggers(MF_EVENT_KIND.MF_EVENT_KIND_USER, TriggerKinds.None);
                    }
                }
            }
            TriggerEventsPage.MfEventTriggers[(int)MF_EVENT_KIND.MF_EVENT_KIND_USER] = TriggerKinds.None;
            UpdateUserInterface();
            // Brings the add button into view now that its grid row may have been expanded.
            AddButton.BringIntoView();
        }

        private void CustomEventListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InvalidateVisual();
        }
    }
}
