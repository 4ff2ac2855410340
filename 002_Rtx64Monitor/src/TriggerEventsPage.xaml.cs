/*
 * Builds a WPF tree of check boxes, one per monitor event kind and grouped by section, and keeps
 * it in step with a static trigger table that is sent to the RTX64 monitor subsystem. PageLoaded
 * builds the tree items once and keeps them in static fields shared by every page instance. It
 * then loads the subsystem's triggers into MfEventTriggers and redraws the check states from them.
 * Checking a child writes MfEventTriggers and the EventTriggerValues setting, and sends the change
 * at once when TriggerEvents is on. Group and top headers cascade to their children and recompute
 * tri-state summaries. The static flags _ignoreCheck, _headerIsBeingChecked and _setGroupCheckbox
 * stop handlers from doing that work while check states are set from code, and the Set command
 * sends the whole table plus the custom event triggers.
 */
namespace Rtx64Monitor
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using IntervalZero.RTX64;
    using IntervalZero.RTX64.Monitor;
    using RTX64Monitor.Properties;
    using TriggerKinds = IntervalZero.RTX64.Monitor.Subsystem.TriggerKinds;
    using MonitorState = IntervalZero.RTX64.Monitor.Subsystem.MonitorState;
    using SubsystemState = IntervalZero.RTX64.Control.SubsystemState;

    /// <summary>
    /// Interaction logic for TriggerEventsPage.xaml
    /// </summary>
    public partial class TriggerEventsPage : Page, IMonitorPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Indicates that the Set Tree View button has been enabled.
        /// </summary>
        private static bool _treeViewChanged = Settings.Default.SetButtonEnable;

        /// <summary>
        ///   Indicates that the Set Tree View button is enabled.
        /// </summary>
        private bool _treeViewEnable;

        /// <summary>
        /// The single list box that hosts the custom event rows. BuildEventTree creates it as the
        /// only child of CustomItem, so it stays null until the tree has been built once, which is
        /// why UpdateUserInterface checks it.
        /// </summary>
        private static CustEventListBox _customEventListBox;

        /// <summary>
        /// Event group enable/disable array.
        /// </summary>
        public static TriggerKinds[] MfEventTriggers;

        /// <summary>
        /// Per custom id trigger table of MaxCustomEventId entries, filled with None by the first
        /// constructor. BuildEventTree renders the custom list when any entry has its lowest bit
        /// set.
        /// </summary>
        public static TriggerKinds[] MfCustomEventTriggers;

        /// <summary>
        /// Track if this is the initial page load.
        /// </summary>
        private static bool _loadedOnce;

        /// <summary>
        /// Routed command behind the Set button. Its CanExecute handler gates it on subsystem
        /// states, a pending change and an is-running mark, and its Executed handler sends every
        /// trigger.
        /// </summary>
        public static readonly RoutedUICommand SetEventTriggerCmd = new RoutedUICommand("SetEventTrigger",
                                                                                        "SetEventTriggerCmd",
                                                                                        typeof(TriggerEventsPage));

        /// <summary>
        /// The group whose first child was tagged CUSTOM_EVENT. Its check box children are replaced
        /// by the custom list box, and UpdateEventEnableEventTree skips it.
        /// </summary>
        public static SortableTreeViewItem CustomItem;

        /// <summary>
        /// Length of MfCustomEventTriggers and count of default CustumEventDataList entries, so
        /// every custom id used as an index must stay below it.
        /// </summary>
        public static int MaxCustomEventId = 1000;

        /// <summary>
        /// Ids of the custom events shown in the list. BuildEventTree adds only ids not already
        /// present and sorts the list under CustomEventCheckBoxesLockObject before rendering.
        /// </summary>
        public static List<int> CustomEventCheckBoxes = new List<int>();

        /// <summary>
        /// Guards sorting and enumerating CustomEventCheckBoxes.
        /// </summary>
        public static object CustomEventCheckBoxesLockObject = new object();

        /// <summary>
        /// Flag to indicate if the header is being checked instead of the
        /// group items.
        /// </summary>
        internal static bool _headerIsBeingChecked;

        /// <summary>
        /// Suppress trigger updates while check states are changed programmatically.
        /// </summary>
        internal static bool _ignoreCheck;

        /// <summary>
        /// Pending-change flag read by the Set command's CanExecute. Every write also goes to the
        /// SetButtonEnable setting.
        /// </summary>
        internal static bool TreeViewChanged
        {
            get => _treeViewChanged;
            set
            {
                _treeViewChanged = value;
                Settings.Default.SetButtonEnable = value;
            }
        }

        /// <summary>
        /// Cleared while a group header cascades to its children, so EventTreeViewItemChecked does
        /// not recompute that group header after each child changes.
        /// </summary>
        private static bool _setGroupCheckbox = true;

        /// <summary>
        /// Is the set tree view button enabled.
        /// </summary>
        public bool TreeViewEnable
        {
            get => _treeViewEnable;
            private set
            {
                _treeViewEnable = value;
                // CallerMemberName supplies "TreeViewEnable", so bindings on that property
                // refresh.
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Trigger events when starting new collection.
        /// </summary>
        public bool TriggerEvents { get; set; }

        /// <summary>
        /// Views of subsystem events grouped by section, used to set triggering values
        /// </summary>
        private static List<SortableTreeViewItem> TriggerEventTreeView { get; set; }

        /// <summary>
        ///   Initial page creation and initialization.
        /// </summary>
        public TriggerEventsPage()
        {
            InitializeComponent();
            // Handlers below read TriggerEvents through MainWindow.CurrentPage, so the newest page
            // is the one they consult.
            MainWindow.CurrentPage = this;

            // The trigger tables are static, so only the first page instance allocates them and
            // later instances keep the existing values.
            if (MfEventTriggers == null)
            {
                // Indexed by the integer value of MF_EVENT_KIND, so every kind shown in the tree
                // must be below this length. SyncTriggers then fills it from the saved settings.
                MfEventTriggers = new TriggerKinds[107];
                SyncTriggers();
            }

            // Nothing else follows in the constructor, so returning here only skips allocating the
            // custom table a second time.
            if (MfCustomEventTriggers != null)
            {
                return;
            }
            MfCustomEventTriggers = new TriggerKinds[MaxCustomEventId];
            for (var i = 0; i < MfCustomEventTriggers.Length; i++)
            {
                MfCustomEventTriggers[i] = TriggerKinds.None;
            }
        }

        /// <summary>
        ///   Enable or disable the set tree check box.
        /// </summary>
        private void UpdateHeadCheckBox()
        {
            // The header cascade handlers call this themselves once all group boxes are set, so
            // intermediate calls during the cascade are skipped.
            if (_headerIsBeingChecked)
            {
                return;
            }

            // Item 0 of the tree is the top item, and its Header is the all-events check box.
            var headerItem = (SortableTreeViewItem) TriggerEventTree.Items[0];
            var parentItemList = headerItem.Items.Cast<SortableTreeViewItem>().ToList();
            var checkedCount = 0;
            var unCheckedCount = 0;
            foreach (var parentItem in parentItemList)
            {
                // Empty groups add nothing to either count.
                if (parentItem.Items.Count <= 0)
                {
                    continue;
                }
                // Only check box children are counted, so the custom group, whose child is a list
                // box, never affects the result.
                foreach (var childItem in parentItem.Items.OfType<SortableCheckBox>()
                )
                {
                    if (childItem.IsChecked == true)
                    {
                        checkedCount++;
                    }
                    else if (childItem.IsChecked == false)
                    {
                        unCheckedCount++;
                    }

                    // Once both checked and unchecked children have been seen the top box is
                    // indeterminate, so scanning stops. For example, a checked first child and an
                    // unchecked second child give null after two children.
                    if (checkedCount > 0 && unCheckedCount > 0)
                    {
                        ((CheckBox) headerItem.Header).IsChecked = null;
                        return;
                    }
                }
            }

            // All counted children checked gives true and all unchecked gives false. With no
            // counted children, both counts are zero and the final branch sets null. Each
            // assignment happens only on a real change, so the header's Checked and Unchecked
            // handlers are not fired again needlessly.
            if (unCheckedCount == 0 && checkedCount > 0)
            {
                if (((CheckBox) headerItem.Header).IsChecked != true)
                {
                    ((CheckBox) headerItem.Header).IsChecked = true;
                }
            }
            else if (unCheckedCount > 0 && checkedCount == 0)
            {
                if (((CheckBox) headerItem.Header).IsChecked != false)
                {
                    ((CheckBox) headerItem.Header).IsChecked = false;
                }
            }
            else if (((CheckBox) headerItem.Header).IsChecked != null)
            {
                ((CheckBox) headerItem.Header).IsChecked = null;
            }
        }

        /// <summary>
        /// Dynamically build the MF_EVENT_KIND trigger tree view
        /// </summary>
        private void BuildEventTree()
        {
            var state = MainWindow.ControlSubsystem.State;
            // The tree items are static and configured only on the first load. Later loads reuse
            // them and only refresh the custom event list and the binding.
            if (TriggerEventTreeView == null)
            {
                TriggerEventTreeView = TreeFactory.CreateSortableTreeViewItems(true);

                // Get top most item to collapse all items to get reset below
                var headerItem = TriggerEventTreeView[0];
                // The top item is expanded so the groups are visible.
                headerItem.IsExpanded = true;
                // Only groups that have children are configured; empty groups keep their factory
                // defaults.
                foreach (var item in from treeViewItem in headerItem.Items.Cast<SortableTreeViewItem>().ToList() select new
                {
                    treeViewItem,
                    count = treeViewItem.Items.Count
                } into e where e.count > 0 select e.treeViewItem)
                {

                    // Restore un-trimmed name
                    if (item.Header is SortableCheckBox chkbox)
                    {
                        chkbox.Content = chkbox.Content.ToString().Trim();
                    }

                    // Pack tag with the tree view
                    item.Tag = TriggerEventTreeView;

                    // Handles keyboard navigation between groups and children, attached to the
                    // item's PreviewKeyDown.
                    item.PreviewKeyDown += TreeViewItemOnPreviewKeyUp;
                    // The custom group is detected by its first child's MF_EVENT_KIND tag. This
                    // test must run before the loop below replaces the child tags with
                    // TreeViewData.
                    if (item.Items.Count > 0 && item.Items[0] is CheckBox firstCheckBox &&
                        (MF_EVENT_KIND) firstCheckBox.Tag == MF_EVENT_KIND.CUSTOM_EVENT)
                    {
                        CustomItem = item;
                    }

                    foreach (var child in item.Items.OfType<SortableCheckBox>().ToList())
                    {
                        // Children arrive tagged with their MF_EVENT_KIND. The tag is replaced by
                        // TreeViewData holding the owning group and the kind, which the check
                        // handlers and the tree updaters read.
                        var eventKind = (MF_EVENT_KIND)child.Tag;
                        // The label shown is the monitor's text for the event kind, trimmed.
                        child.Content = MonitorEvent.GetEventTypeString((uint)eventKind).Trim();
                        // Children are two-state; only group and top headers show the
                        // indeterminate state.
                        child.IsThreeState = false;
                        child.Cursor = Cursors.Hand;
                        child.Tag = new TreeViewData(item, eventKind);
                        child.Checked += EventTreeViewItemChecked;
                        child.Unchecked += EventTreeViewItemChecked;
                    }

                    // A group box is tagged with its group item so the group handlers can reach
                    // the children. The custom group gets handlers that work on the custom list
                    // box instead of on check boxes.
                    if (item.Header is CheckBox checkboxitem)
                    {
                        checkboxitem.IsThreeState = false;
                        checkboxitem.Cursor = Cursors.Hand;
                        checkboxitem.Tag = item;
                        if (item.Equals(CustomItem))
                        {
                            checkboxitem.Checked += CustomHeaderOnChecked;
                            checkboxitem.Unchecked += CustomHeaderOnUnChecked;
                        }
                        else
                        {
                            checkboxitem.Checked += EventTreeViewGroupItemChecked;
                            checkboxitem.Unchecked += EventTreeViewGroupItemChecked;
                        }
                    }
                }

                // The top box cascades to every group box through these handlers.
                if (headerItem.Header is CheckBox headerCheckBox)
                {
                    headerCheckBox.Checked += HeadCheckBoxOnChecked;
                    headerCheckBox.Unchecked += HeadCheckBoxOnUnChecked;
                }

                // The custom group's check box children are discarded and replaced by one
                // CustEventListBox, whose Tag holds the Set button.
                if (CustomItem != null)
                {
                    CustomItem.Items.Clear();
                    _customEventListBox =
                        new CustEventListBox
                        {
                            Margin = new Thickness(-1),
                            Tag = SetTriggerButton
                        };

                    CustomItem.Items.Add(_customEventListBox);
                }
            }

            // First-run defaults: an empty shown list, and one "false" entry per possible custom
            // id, so CustumEventDataList can be indexed directly by id.
            if (Settings.Default.ShownCustomEvents == null)
            {
                Settings.Default.ShownCustomEvents = new System.Collections.Specialized.StringCollection();
                Settings.Default.CustumEventDataList = new System.Collections.Specialized.StringCollection();
                for (var i = 0; i < MaxCustomEventId; i++)
                {
                    Settings.Default.CustumEventDataList.Add("false");
                }
            }

            var parsed = false;
            var renderCustomEvents = false;
            // Saved ids are parsed with int.Parse, so a non-numeric entry throws FormatException
            // here.
            if (Settings.Default.ShownCustomEvents.Count != 0)
            {
                // Each entry of the shown custom events collection is a custom event id to display.
                foreach (var id in Settings.Default.ShownCustomEvents.Cast<string>().Select(int.Parse))
                {
                    if (!CustomEventCheckBoxes.Contains(id))
                    {
                        CustomEventCheckBoxes.Add(id);
                    }
                }
            }

            // The custom list is rendered when any custom trigger has its lowest bit set, when any
            // ids are shown, or when the generic CUSTOM_EVENT slot is None.
            if (MfCustomEventTriggers.Any(triggerEventId => ((long) triggerEventId & 1) != 0))
            {
                renderCustomEvents = true;
            }

            if (CustomEventCheckBoxes.Count > 0)
            {
                renderCustomEvents = true;
            }

            if (MfEventTriggers[(int) MF_EVENT_KIND.CUSTOM_EVENT] == TriggerKinds.None)
            {
                renderCustomEvents = true;
            }

            _customEventListBox.SelectedUserEvents.IsChecked = parsed & !(MfEventTriggers[(int) MF_EVENT_KIND.CUSTOM_EVENT] == TriggerKinds.Enable);
            _customEventListBox.AllUserEvents.IsChecked = !_customEventListBox.SelectedUserEvents.IsChecked;
            // The rows are cleared on every load and refilled below only when rendering is wanted.
            _customEventListBox.CustomEventList.Items.Clear();

            if (renderCustomEvents)
            {
                // The list is sorted so the rows appear in ascending id order.
                lock (CustomEventCheckBoxesLockObject)
                {
                    CustomEventCheckBoxes.Sort();
                }

                lock (CustomEventCheckBoxesLockObject)
                {
                    foreach (var checkBox in CustomEventCheckBoxes)
                    {
                        // Each row's initial check comes from CustumEventDataList at the event id.
                        // TryParse leaves check false on unparsable text, and an id at or past the
                        // collection's count throws.
                        bool.TryParse(Settings.Default.CustumEventDataList[checkBox], out var check);
                        _customEventListBox.AddItem(checkBox, check);
                    }
                }

                _customEventListBox.InvalidateVisual();
            }

            // Binding to the static list re-attaches the same configured items on every load.
            TriggerEventTree.ItemsSource = TriggerEventTreeView;
            TriggerEventTree.SelectedItemChanged += TriggerEventTreeOnSelectedItemChanged;
            InvalidateVisual();
        }

        /// <summary>
        /// Synchronize trigger events with settings file.
        /// </summary>
        public static void SyncTriggers()
        {
            // Sync Event Triggers 
            TriggerKinds kind; 
            // Entry i of the saved trigger names maps to event kind i. Enum.TryParse leaves kind
            // at the enum's zero value for unparsable text, and more saved entries than the array
            // holds throw IndexOutOfRangeException.
            var i = 0;
            foreach (var value in Settings.Default.EventTriggerValues)
            {
                Enum.TryParse(value, out kind);
                MfEventTriggers[i++] = kind;
            }
        }

        /// <summary>
        /// Header checkbox checked event.
        /// </summary>
        /// <param name="sender">
        ///  Checkbox that was checked.
        /// </param>
        /// <param name="routedEventArgs">
        ///  Other arguments.
        /// </param>
        private void HeadCheckBoxOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            // Raised first so that UpdateHeadCheckBox and UpdateEventStatus return early while
            // each group box changes. Each group box's own Checked handler then checks that
            // group's children.
            _headerIsBeingChecked = true;
            if (!(TriggerEventTree.Items[0] is SortableTreeViewItem treeViewItem))
            {
                return;
            }

            foreach (var eventTreeItem in treeViewItem.Items.Cast<SortableTreeViewItem>().ToList())
            {
                if (!(eventTreeItem.Header is CheckBox headerCheckItem))
                {
                    continue;
                }

                // Only boxes not already checked are set, so handlers fire just for real changes.
                if (headerCheckItem.IsChecked != true)
                {
                    headerCheckItem.IsChecked = true;
                }
            }

            // Cleared before the single recomputation of the top box, which would otherwise return
            // early.
            _headerIsBeingChecked = false;
            UpdateHeadCheckBox();
        }

        /// <summary>
        /// Header checkbox unchecked event.
        /// </summary>
        /// <param name="sender">
        ///  Checkbox that was unchecked.
        /// </param>
        /// <param name="routedEventArgs">
        ///  Other arguments.
        /// </param>
        private void HeadCheckBoxOnUnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            // Mirror of HeadCheckBoxOnChecked: every group box is cleared under the cascade flag,
            // and the top box is recomputed once at the end.
            _headerIsBeingChecked = true;
            if (!(TriggerEventTree.Items[0] is SortableTreeViewItem treeViewItem))
            {
                return;
            }

            foreach (var eventTreeItem in treeViewItem.Items.Cast<SortableTreeViewItem>().ToList())
            {
                if (!(eventTreeItem.Header is CheckBox headerCheckItem))
                {
                    continue;
                }

                if (headerCheckItem.IsChecked != false)
                {
                    headerCheckItem.IsChecked = false;
                }
            }

            _headerIsBeingChecked = false;
            UpdateHeadCheckBox();
        }

        private void CustomHeaderOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            // The sender's Tag is the custom group item, set in BuildEventTree, and that group's
            // first child is the custom list box.
            var checkboxItem = sender as SortableCheckBox;
            // Raised for the duration so that handlers honouring _ignoreCheck skip work caused by
            // the row changes below.
            _ignoreCheck = true;
            if (!(checkboxItem?.Tag is SortableTreeViewItem treeViewItem) ||
                !(treeViewItem.Items[0] is CustEventListBox evListBox))
            {
                return;
            }

            // In selected-events mode, every unchecked row is checked. Otherwise the generic
            // CUSTOM_EVENT slot is set to Enable, and it is also sent to the subsystem at once
            // when the current page has TriggerEvents on.
            if (evListBox.SelectedUserEvents.IsChecked != null && evListBox.SelectedUserEvents.IsChecked == true)
            {
                var checkboxes = evListBox.CustomEventList.Items.Cast<ListBoxItem>()
                    .Select(item1 => item1.Content)
                    .OfType<CustomEvent>().Where(customItem => customItem.CustomCheckBox.IsChecked != null &&
                                                               customItem.CustomCheckBox.IsChecked != true);

                foreach (var customEvent in checkboxes)
                {
                    if (customEvent.CustomCheckBox.IsChecked != true)
                    {
                        customEvent.CustomCheckBox.IsChecked = true;
                    }
                }
            }
            else
            {
                MfEventTriggers[(int)MF_EVENT_KIND.CUSTOM_EVENT] = TriggerKinds.Enable;
                if ((MainWindow.CurrentPage as TriggerEventsPage)?.TriggerEvents == true)
                {
                    MainWindow.MonitorSubsystem.SetTriggers(MF_EVENT_KIND.CUSTOM_EVENT,
                        TriggerKinds.Enable);
                }
            }

            _ignoreCheck = false;
            // CustomEventsGroup records the custom header state. UpdateEventTriggerEnableTree
            // counts a non-zero value as one active trigger when it sets the top box.
            Settings.Default.CustomEventsGroup = 1;
            (MainWindow.CurrentPage as TriggerEventsPage).UpdateEventStatus();
        }

        private void CustomHeaderOnUnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var checkboxItem = sender as SortableCheckBox;
            if (!(checkboxItem?.Tag is SortableTreeViewItem treeViewItem) ||
                !(treeViewItem.Items[0] is CustEventListBox evListBox))
            {
                return;
            }

            // In selected-events mode, each checked row is cleared. Unlike the checked handler,
            // the generic CUSTOM_EVENT slot below is set to None in both modes.
            if (evListBox.SelectedUserEvents.IsChecked != null && evListBox.SelectedUserEvents.IsChecked == true)
            {
                var checkboxes = evListBox.CustomEventList.Items.Cast<ListBoxItem>().Select(item1 => item1.Content)
                    .OfType<CustomEvent>().Where(customItem =>
                    {
                        if (customItem.CustomCheckBox.IsChecked != null &&
                            customItem.CustomCheckBox.IsChecked.Value)
                        {
                            return true;
                        }

                        return false;
                    });

                foreach (var customEvent in checkboxes)
                {
                    if (customEvent.CustomCheckBox.IsChecked != false)
                    {
                        customEvent.CustomCheckBox.IsChecked = false;
                    }
                }
            }

            // The local table changes even when TriggerEvents is off, so the next Set sends None
            // for custom events.
            MfEventTriggers[(int)MF_EVENT_KIND.CUSTOM_EVENT] = TriggerKinds.None;
            if ((MainWindow.CurrentPage as TriggerEventsPage)?.TriggerEvents == true)
            {
                MainWindow.MonitorSubsystem.SetTriggers(MF_EVENT_KIND.CUSTOM_EVENT,
                    TriggerKinds.None);
            }

            Settings.Default.CustomEventsGroup = 0;
            (MainWindow.CurrentPage as TriggerEventsPage).UpdateEventStatus();
        }

        /// <summary>
        ///   Update the UI as to the current state of the event triggers.
        /// </summary>
        /// <param name="enabledEvents">
        ///  Current list of enabled events.
        /// </param>
        /// <param name="eventTree">
        ///  Tree to update.
        /// </param>
        private static void UpdateEventEnableEventTree(IList<TriggerKinds> enabledEvents,
                                                       ItemsControl eventTree)
        {
            // Expects tree item 0 to be the top item and each of its items to be a
            // SortableTreeViewItem; any other item type fails the cast.
            var headerItem = (SortableTreeViewItem) eventTree.Items[0];
            var parentItemList = headerItem.Items.Cast<SortableTreeViewItem>().ToList();
            var activatedTriggers = 0;
            var deActivatedTriggers = 0;
            var customAdded = false;

            foreach (var parentItem in parentItemList)
            {
                if (parentItem == null)
                {
                    continue;
                }
                var countItemCount = parentItem.Items.Count;
                if (countItemCount <= 0)
                {
                    continue;
                }

                var count = 0;
                // The custom group is left untouched; customAdded only records that it exists, for
                // the top box decision below.
                if (parentItem.Equals(CustomItem))
                {
                    customAdded = true;
                    continue;
                }

                foreach (var child in parentItem.Items.OfType<SortableCheckBox>().ToArray())
                {
                    TriggerKinds triggerState;
                    // Children tagged with TreeViewData, as configured by BuildEventTree, and
                    // children still tagged with a raw MF_EVENT_KIND both resolve to an index into
                    // enabledEvents.
                    var tag = child.Tag as TreeViewData;
                    if (tag != null)
                    {
                        var index = (int) tag.MonitorEventKind;
                        triggerState = enabledEvents[index];
                    }
                    else
                    {
                        var index = (int) (MF_EVENT_KIND) child.Tag;
                        triggerState = enabledEvents[index];
                    }

                    // Only Enable shows as checked; every other trigger kind shows unchecked.
                    var isEnabled = triggerState == TriggerKinds.Enable;
                    if (child.IsChecked != isEnabled)
                    {
                        child.IsChecked = isEnabled;
                    }

                    if (child.IsChecked == true)
                    {
                        count++;
                    }
                    else
                    {
                        deActivatedTriggers++;
                    }
                }

                // Only checked children add to activatedTriggers; unchecked ones were already
                // counted into deActivatedTriggers in the loop.
                activatedTriggers += count;

                // Update group header check state
                if (!(parentItem.Header is CheckBox header))
                {
                    continue;
                }

                // A group box is true when every item is checked, false when none is, and
                // otherwise indeterminate. countItemCount counts all items, not only check boxes.
                if (countItemCount == count)
                {
                    header.IsChecked = true;
                }
                else if (count == 0)
                {
                    header.IsChecked = false;
                }
                else
                {
                    header.IsChecked = null;
                }
            }

            // With no counted children the top box is false, and any mix of checked and unchecked
            // gives null.
            if (activatedTriggers + deActivatedTriggers == 0)
            {
                ((SortableCheckBox) headerItem.Header).IsChecked = false;
                return;
            }

            if (deActivatedTriggers > 0 && activatedTriggers > 0)
            {
                ((SortableCheckBox) headerItem.Header).IsChecked = null;
                return;
            }

            // All unchecked gives false only when there is no custom group. With one present,
            // neither this test nor the next matches, so the top box keeps its current state.
            if (deActivatedTriggers > 0 && !customAdded)
            {
                ((SortableCheckBox) headerItem.Header).IsChecked = false;
                return;
            }

            if (activatedTriggers > 0)
            {
                ((SortableCheckBox) headerItem.Header).IsChecked = true;
            }
        }

        /// <summary>
        /// Clear the selected value path when the custom event list is selected.
        /// </summary>
        /// <param name="s">Sender object.</param>
        /// <param name="e">Routed Event Args.</param>
        private void TriggerEventTreeOnSelectedItemChanged(object s, RoutedPropertyChangedEventArgs<object> e)
        {
            // When the custom list box is the selected item, the value path is cleared.
            if (TriggerEventTree.SelectedItem is CustEventListBox)
            {
                TriggerEventTree.SelectedValuePath = null;
            }
        }

        /// <summary>
        /// Tree view item key up event
        /// </summary>
        /// <param name="s">Sender object</param>
        /// <param name="e">key event args</param>
        private static void TreeViewItemOnPreviewKeyUp(object s, KeyEventArgs e)
        {
            if (!(s is TreeViewItem treeItem))
            {
                return;
            }
            // Position of the group among the top-level items, or -1 when it is not found.
            var curTreeViewItem = TriggerEventTreeView.IndexOf(treeItem as SortableTreeViewItem);
            var foundCurrentItem = false;
            // For the custom group, Up and Down/Tab only move between top-level items, wrapping at
            // both ends, because its child is a list box rather than check boxes.
            if (treeItem.Items.Count > 0 && treeItem.Items[0] is CustEventListBox)
            {
                switch (e.Key)
                {
                    case Key.Up:
                    {
                        // Wrap-around: from index 0, Up sets the index to Count, so Count - 1, the
                        // last item, is selected.
                        if (curTreeViewItem - 1 < 0)
                        {
                            curTreeViewItem = TriggerEventTreeView.Count;
                        }

                        var item = TriggerEventTreeView[curTreeViewItem - 1];
                        item.IsSelected = true;
                        item.Focus();
                        e.Handled = true;
                    }

                        break;

                    case Key.Tab:
                    case Key.Down:
                    {
                        // From the last index, Down sets -1, so item 0 is selected.
                        if (curTreeViewItem + 1 >= TriggerEventTreeView.Count)
                        {
                            curTreeViewItem = -1;
                        }

                        var item = TriggerEventTreeView[curTreeViewItem + 1];
                        item.IsSelected = true;
                        item.Focus();
                        e.Handled = true;
                    }

                        break;
                }
                return;
            }

            switch (e.Key)
            {
                case Key.Up:
                {
                    // In an expanded group, Up walks the children backwards and focuses the check
                    // box before the focused one. From the first child, focus returns to the group
                    // item itself. When no child has focus, control falls through and moves to the
                    // previous group.
                    if (treeItem.IsExpanded)
                    {
                        for (var i = treeItem.Items.Count - 1; i >= 0; i--)
                        {
                            if (!(treeItem.Items[i] is CheckBox item))
                            {
                                continue;
                            }

                            if (foundCurrentItem)
                            {
                                item.Focus();
                                item.InvalidateVisual();
                                e.Handled = true;
                                return;
                            }

                            if (item.IsFocused)
                            {
                                foundCurrentItem = true;
                            }
                        }

                        if (foundCurrentItem)
                        {
                            treeItem.Focus();
                            return;
                        }
                    }

                    if (curTreeViewItem - 1 < 0)
                    {
                        curTreeViewItem = TriggerEventTreeView.Count;
                    }

                    var currentItem = TriggerEventTreeView[curTreeViewItem - 1];
                    currentItem.IsSelected = true;
                    currentItem.Focus();
                    e.Handled = true;
                }

                    break;

                case Key.Tab:
                case Key.Down:
                {
                    // In an expanded group, Down focuses the child after the focused one, or the
                    // first child when none has focus. From the last child it falls through and
                    // moves to the next group. Every child is cast to CheckBox here.
                    if (treeItem.IsExpanded)
                    {
                        foreach (var item in treeItem.Items)
                        {
                            if (foundCurrentItem)
                            {
                                var childItem = (CheckBox) item;
                                childItem.Focus();
                                childItem.InvalidateVisual();
                                e.Handled = true;
                                return;
                            }

                            if (((CheckBox) item).IsFocused)
                            {
                                foundCurrentItem = true;
                            }
                        }

                        if (!foundCurrentItem)
                        {
                            if (!(treeItem.Items[0] is CheckBox item))
                            {
                                return;
                            }

                            item.Focus();
                            item.InvalidateVisual();
                            e.Handled = true;
                            return;
                        }
                    }

                    if (curTreeViewItem + 1 >= TriggerEventTreeView.Count)
                    {
                        curTreeViewItem = -1;
                    }

                    var currentItem = TriggerEventTreeView[curTreeViewItem + 1];
                    currentItem.IsSelected = true;
                    currentItem.Focus();
                    e.Handled = true;
                }

                    break;

                case Key.Return:
                case Key.Space:
                {
                    // Return or Space toggles the focused child. When no child has focus, all
                    // children are set to the inverse of the group box: a false or indeterminate
                    // group box checks every child, and a checked one clears them.
                    var focusedItem = treeItem.Items.Cast<CheckBox>()
                        .Where(checkboxItem => checkboxItem.IsFocused);
                    foreach (var item in focusedItem)
                    {
                        item.IsChecked = !item.IsChecked;
                        e.Handled = true;
                        return;
                    }

                    if (!(treeItem.Header is CheckBox header))
                    {
                        return;
                    }

                    var check = header.IsChecked == true;
                    foreach (CheckBox item in treeItem.Items)
                    {
                        item.IsChecked = !check;
                    }

                    e.Handled = true;
                }

                    break;

                // Right expands and Left collapses a group; a key that changes nothing is left
                // unhandled.
                case Key.Right:
                    if (!treeItem.IsExpanded)
                    {
                        treeItem.IsExpanded = true;
                        e.Handled = true;
                    }

                    break;

                case Key.Left:
                    if (treeItem.IsExpanded)
                    {
                        treeItem.IsExpanded = false;
                        e.Handled = true;
                    }

                    break;
            }
        }

        /// <summary>
        /// Group event triggers checkbox item changed
        /// </summary>
        /// <param name="o">Sender object</param>
        /// <param name="args">Event Args</param>
        private void EventTreeViewGroupItemChecked(object o, RoutedEventArgs args)
        {
            // The group box's Tag is its group item, set in BuildEventTree.
            if (!(o is CheckBox checkbox && checkbox.Tag is SortableTreeViewItem treeViewItem))
            {
                return;
            }

            // Each child change fires EventTreeViewItemChecked, which updates triggers and
            // settings per child. Clearing this flag stops that handler from rewriting this group
            // box in the middle of the cascade.
            _setGroupCheckbox = false;
            if (checkbox.IsChecked == true)
            {
                // Only children not already in the target state are changed, so handlers fire just
                // for real changes.
                foreach (var item in from object item in treeViewItem.Items.OfType<CheckBox>()
                    let cb = item as CheckBox
                    where cb != null
                    where cb.IsChecked != true
                    select item)
                {
                    ((CheckBox) item).IsChecked = true;
                }
            }
            else
            {
                foreach (var item in from object item in treeViewItem.Items.OfType<CheckBox>()
                    let cb = item as CheckBox
                    where cb != null && cb.IsChecked == true
                    select item)
                {
                    ((CheckBox) item).IsChecked = false;
                }
            }

            // The top box is recomputed once, then per-child group box updates are allowed again.
            UpdateHeadCheckBox();
            _setGroupCheckbox = true;
        }

        /// <summary>
        /// Event Triggers checkbox item changed.
        /// </summary>
        /// <param name="o">Sender object</param>
        /// <param name="args">Event Args</param>
        private void EventTreeViewItemChecked(object o, RoutedEventArgs args)
        {
            // Programmatic refreshes raise _ignoreCheck so that redrawing check states from the
            // subsystem neither sends them back nor marks the page changed.
            if (_ignoreCheck)
            {
                return;
            }

            if (!(o is CheckBox checkbox && checkbox.Tag is TreeViewData treeViewTag))
            {
                return;
            }

            // Marks a pending change and asks WPF to re-query CanExecute, so the Set button can
            // enable.
            TreeViewChanged = true;
            CommandManager.InvalidateRequerySuggested();
            if (checkbox.IsChecked != null && (bool)checkbox.IsChecked)
            {
                try
                {
                    // With TriggerEvents on, the change goes to the subsystem first. The local
                    // table and the saved setting are updated afterwards, so a throwing call
                    // leaves both unchanged.
                    if ((MainWindow.CurrentPage as TriggerEventsPage)?.TriggerEvents == true)
                    {
                        MainWindow.MonitorSubsystem.SetTriggers(treeViewTag.MonitorEventKind, TriggerKinds.Enable);
                    }

                    var index = (int)treeViewTag.MonitorEventKind;
                    MfEventTriggers[index] = TriggerKinds.Enable;
                    Settings.Default.EventTriggerValues[index] =
                        MfEventTriggers[index].ToString();
                }
                catch (Exception ex)
                {
                    // On failure the box is flipped back with _ignoreCheck raised, so the revert
                    // does not re-enter this handler's trigger logic.
                    _ignoreCheck = true;
                    MessageBox.Show(MainWindow.WindowInstance, $"Error turning on triggering for {checkbox.Content}\n{RTX64Exception.GetExtendedExceptionMessage(ex)}",
                                    Title, MessageBoxButton.OK, MessageBoxImage.Error);

                    checkbox.IsChecked = !checkbox.IsChecked;
                    _ignoreCheck = false;
                }
            }
            else if (checkbox.IsChecked != null)
            {
                try
                {
                    if ((MainWindow.CurrentPage as TriggerEventsPage)?.TriggerEvents == true)
                    {
                        // Turning off calls ResetTriggers for the Enable kind, while the local
                        // entry becomes None.
                        MainWindow.MonitorSubsystem.ResetTriggers(treeViewTag.MonitorEventKind, TriggerKinds.Enable);
                    }

                    var index = (int)treeViewTag.MonitorEventKind;
                    MfEventTriggers[index] = TriggerKinds.None;
                    Settings.Default.EventTriggerValues[index] =
                        MfEventTriggers[index].ToString();
                }
                catch (Exception ex)
                {
                    _ignoreCheck = true;
                    MessageBox.Show(MainWindow.WindowInstance,
                                    $"Error turning off triggering for {checkbox.Content}\n{RTX64Exception.GetExtendedExceptionMessage(ex)}",
                                    Title, MessageBoxButton.OK, MessageBoxImage.Error);

                    checkbox.IsChecked = checkbox.IsChecked != null ? !(bool)checkbox.IsChecked : (bool?)null;

                    _ignoreCheck = false;
                }
            }

            // After the trigger change, the group box is recomputed from its children unless a
            // group cascade is running.
            var totalItemCount = treeViewTag.Item.Items.Count;
            var checkedItemCount = treeViewTag.Item.Items.OfType<CheckBox>()
                .Count(itemCheckBox => itemCheckBox.IsChecked == true);
            if (totalItemCount <= 0 || !(treeViewTag.Item.Header is CheckBox test))
            {
                return;
            }

            if (!_setGroupCheckbox)
            {
                return;
            }

            // For example, 3 of 3 children checked gives true, 0 of 3 gives false and 2 of 3 gives
            // null. totalItemCount counts all items, not only check boxes.
            if (totalItemCount == checkedItemCount)
            {
                if (test.IsChecked != true)
                {
                    test.IsChecked = true;
                }
            }
            else if (checkedItemCount == 0)
            {
                if (test.IsChecked != false)
                {
                    test.IsChecked = false;
                }
            }
            else
            {
                test.IsChecked = null;
            }

            UpdateHeadCheckBox();
        }

        /// <summary>
        /// Configure UI for this page.
        /// </summary>
        /// <param name="sender">
        ///  Sender object.
        /// </param>
        /// <param name="e">
        ///  Routed event arguments.
        /// </param>
        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            // The wait cursor is shown only around the first load, which is when BuildEventTree
            // configures the static items.
            if (!_loadedOnce)
            {
                MainWindow.WindowInstance.Cursor = Cursors.Wait;
                MainWindow.WindowInstance.ForceCursor = true;
            }

            // Order matters: the tree must exist before UpdateUserInterface sizes the custom list
            // and applies the table, and UpdateEventStatus then redraws from the subsystem's
            // current triggers.
            BuildEventTree();

            UpdateUserInterface();

            UpdateEventStatus();

            if (!_loadedOnce)
            {
                MainWindow.WindowInstance.Cursor = Cursors.Arrow;
                MainWindow.WindowInstance.ForceCursor = false;
                _loadedOnce = true;
            }
        }

        public void UpdateUserInterface()
        {
            // Does nothing while the Set command runs, so a refresh cannot rewrite MfEventTriggers
            // while it is being sent.
            if (RTX64Monitor.Extensions.IsRunning(SetEventTriggerCmd))
            {
                return;
            }

            // The tree is usable only while the control subsystem is Started.
            var systemReady = MainWindow.ControlSubsystem.State == SubsystemState.Started;
            var customEventsGenericMode = false;
            TriggerEventTree.IsEnabled = systemReady;
            TriggerEventTree.MaxHeight = MainWindow.WindowInstance.ActualHeight - 218; 

            // Raised for the whole refresh so that setting check states does not run
            // EventTreeViewItemChecked's trigger and settings work.
            _ignoreCheck = true;

            if (systemReady)
            {
                try
                {
                    var triggerSettings = MainWindow.MonitorSubsystem.GetTriggers();
                    // The subsystem's triggers replace MfEventTriggers only when at least one
                    // entry has the Enable bit. An all-None reading leaves the locally saved
                    // selections in place.
                    foreach (var trigger in triggerSettings.Where(trigger => ((long)trigger & (long)TriggerKinds.Enable) != 0))
                    {
                        customEventsGenericMode = true;
                    }

                    if (customEventsGenericMode)
                    {
                        for (var index = 0; index < triggerSettings.Length; index++)
                        {
                            MfEventTriggers[index] = triggerSettings[index];
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On failure the local table stays as it was and the refresh continues.
                    MessageBox.Show(MainWindow.WindowInstance,
                                    $"Error getting Event trigger.\n{RTX64Exception.GetExtendedExceptionMessage(ex)}",
                                    Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            if (_customEventListBox != null)
            {
                // The custom list and its rows are sized from the tree's current width: each row
                // is narrower than the list, and its text controls are slightly wider than the
                // row.
                _customEventListBox.MinWidth = TriggerEventTree.ActualWidth - 93 - 30;
                _customEventListBox.MaxWidth = TriggerEventTree.ActualWidth - 93;
                var checkBoxes = _customEventListBox.CustomEventList.Items.Cast<ListBoxItem>()
                    .Select(item => item.Content).OfType<CustomEvent>();
                foreach (var checkBox in checkBoxes)
                {
                    checkBox.MinWidth = _customEventListBox.MinWidth - 30;
                    checkBox.MaxWidth = _customEventListBox.MaxWidth - 30;
                    checkBox.CustomTextEdit.MaxWidth = checkBox.MaxWidth + 10;
                    checkBox.CustomTextEdit.MinWidth = checkBox.MinWidth + 10;
                    checkBox.CustomTextBlock.MaxWidth = checkBox.MaxWidth + 10;
                    checkBox.CustomTextBlock.MinWidth = checkBox.MinWidth + 10;
                }
            }

            // Check states are drawn from the local table, which may just have been loaded from
            // the subsystem.
            UpdateEventEnableEventTree(MfEventTriggers, TriggerEventTree);

            // Restores the saved choice of whether changes go to the subsystem immediately.
            TriggerEvents = Settings.Default.TriggerNextCollectionStart;

            _ignoreCheck = false;

            var state = MainWindow.MonitorSubsystem.State;
            // Tree editing is flagged as enabled only while monitoring is not Started.
            TreeViewEnable = state != MonitorState.Started;
            InvalidateVisual();
        }

        /// <summary>
        /// Update the event trigger status in the UI.
        /// </summary>
        public void UpdateEventStatus()
        {
            if (_headerIsBeingChecked)
            {
                return;
            }

            // The caller's _ignoreCheck is saved and restored rather than cleared, so calling this
            // inside another suppressed section keeps that section suppressed.
            var current = _ignoreCheck;
            _ignoreCheck = true;
            TriggerKinds[] trigger;
            try
            {
                // Falls back to the local table when the subsystem's triggers cannot be read.
                trigger = MainWindow.MonitorSubsystem.GetTriggers();
            }
            catch (Exception)
            {
                trigger = MfEventTriggers;
            }

            UpdateEventTriggerEnableTree(trigger, TriggerEventTree);
            _ignoreCheck = current;
        }

        /// <summary>
        /// Update the enabled event trigger tree
        /// </summary>
        /// <param name="enabledTriggers">Triggers assemble to update the event tree views</param>
        /// <param name="eventTree">The event tree view</param>
        private static void UpdateEventTriggerEnableTree(IList<TriggerKinds> enabledTriggers, ItemsControl eventTree)
        {
            // Nothing to update before the tree has items.
            if (eventTree == null || eventTree.Items == null || eventTree.Items.Count == 0)
            {
                return;
            }
            var headerItem = (SortableTreeViewItem) eventTree.Items[0];
            var parentItemList = headerItem.Items.Cast<SortableTreeViewItem>().ToList();
            var activeTriggers = 0;
            var inactiveTriggers = 0;
            foreach (var item in parentItemList)
            {
                if (item == null)
                {
                    continue;
                }
                var countItemCount = item.Items.Count;
                if (countItemCount <= 0)
                {
                    continue;
                }

                var count = 0;
                foreach (var child in item.Items.OfType<SortableCheckBox>())
                {
                    TriggerKinds triggerState;
                    // Children tagged with TreeViewData and children still holding a raw kind tag
                    // both map to an index into enabledTriggers.
                    if (child.Tag is TreeViewData tag)
                    {
                        var index = (int)tag.MonitorEventKind;
                        triggerState = enabledTriggers[index];
                    }
                    else
                    {
                        var index = (int) child.Tag;
                        triggerState = enabledTriggers[index];
                    }

                    // Active means exactly Enable. The active and inactive counts follow the
                    // trigger state, not the box's check state.
                    var isActive = false;
                    if (triggerState == TriggerKinds.Enable)
                    {
                        isActive = true;
                    }

                    if (!isActive)
                    {
                        inactiveTriggers++;
                    }
                    else
                    {
                        activeTriggers++;
                    }

                    if (child.IsChecked != isActive)
                    {
                        child.IsChecked = isActive;
                    }

                    if (child.IsChecked != null && (bool)child.IsChecked)
                    {
                        count++;
                    }
                }

                // Update group header check state
                if (!(item.Header is CheckBox header))
                {
                    continue;
                }

                // A group box whose text equals "custom Events" (case-insensitive, current
                // culture) is never changed here. Every other group box is true when all items are
                // checked, false when none are, and otherwise null.
                if (countItemCount == count &&
                    string.Compare(header.Content.ToString(), "custom Events",
                        StringComparison.CurrentCultureIgnoreCase) != 0)
                {
                    header.IsChecked = true;
                }
                else if (count == 0 && string.Compare(header.Content.ToString(), "custom Events",
                             StringComparison.CurrentCultureIgnoreCase) != 0)
                {
                    header.IsChecked = false;
                }
                else if (string.Compare(header.Content.ToString(), "custom Events",
                             StringComparison.CurrentCultureIgnoreCase) != 0)
                {
                    header.IsChecked = null;
                }
            }

            // A non-zero CustomEventsGroup counts as one extra active trigger. For example, with
            // all standard triggers off and the custom header on, there is one active and several
            // inactive, so the top box shows null.
            if (Settings.Default.CustomEventsGroup != 0)
            {
                activeTriggers++;
            }
            if (inactiveTriggers == 0 && activeTriggers > 0)
            {
                ((CheckBox) headerItem.Header).IsChecked = true;
            }
            else if (inactiveTriggers > 0 && activeTriggers == 0)
            {
                ((CheckBox) headerItem.Header).IsChecked = false;
            }
            else
            {
                ((CheckBox) headerItem.Header).IsChecked = null;
            }
        }

        /// <summary>
        ///   Determine if the button should be clickable.
        /// </summary>
        /// <param name="sender">
        ///   Sender of the event.
        /// </param>
        /// <param name="e">
        ///   Routed event arguments.
        /// </param>
        private void SetEventTriggersBinding_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starts true, and any failing test turns it off: control subsystem not Started,
            // monitoring Started, no pending change, or the command already running.
            e.CanExecute = true;
            var controlState = MainWindow.ControlSubsystem.State;
            var monitorState = MainWindow.MonitorSubsystem.State;
            if (controlState != SubsystemState.Started)
            {
                e.CanExecute = false;
            }

            if (monitorState == MonitorState.Started)
            {
                e.CanExecute = false;
            }

            if (!TreeViewChanged)
            {
                e.CanExecute = false;
            }

            if (RTX64Monitor.Extensions.IsRunning(e.Command))
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        ///   Set all event trigger kinds
        /// </summary>
        /// <param name="sender">
        ///   Sender of the event.
        ///   </param>
        /// <param name="e">
        /// Routed event arguments
        /// </param>
        private void SetEventTriggersBinding_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The running mark makes UpdateUserInterface and CanExecute stand down until it is
            // cleared on every exit below.
            RTX64Monitor.Extensions.SetIsRunning(e.Command, true);
            TreeViewEnable = true;
            // The pending change is cleared before the work starts; it is set back to true if
            // sending fails.
            TreeViewChanged = false;
            // When monitoring is disabled the user must agree to enable it. Declining turns
            // TriggerEvents off, saves that, clears the running mark and returns with
            // TreeViewChanged already false.
            if (MainWindow.MonitorSubsystem.State == MonitorState.Disabled)
            {
                var result = MessageBox.Show(MainWindow.WindowInstance,
                                             "Monitoring is disabled.\r\nEnabling monitoring may cause some non-determinism."
                                             +
                                             "\r\n\r\nDo you wish to enable monitoring until the subsystem is stopped?",
                                             Title, MessageBoxButton.YesNo, MessageBoxImage.Error);
                if (result != MessageBoxResult.Yes)
                {
                    TriggerEvents = false;
                    Settings.Default.TriggerNextCollectionStart = TriggerEvents;
                    RTX64Monitor.Extensions.SetIsRunning(e.Command, false);
                    return;
                }

                try
                {
                    // A failure to enable is reported, but the triggers are still sent below.
                    MainWindow.MonitorSubsystem.Enable();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(MainWindow.WindowInstance,
                                    $"Error enabling monitoring.\n{RTX64Exception.GetExtendedExceptionMessage(ex)}",
                                    Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // From now on, single check changes are also sent to the subsystem at once.
            TriggerEvents = true;
            Settings.Default.TriggerNextCollectionStart = TriggerEvents;

            // The generic CUSTOM_EVENT slot is Enable when all-user-events mode is selected or the
            // custom group box is checked, and otherwise None.
            var custom = _customEventListBox.AllUserEvents.IsChecked;
            if (CustomItem != null)
            {
                if ((custom.HasValue && custom.Value) || (CustomItem.Header is CheckBox checkBoxItem && checkBoxItem.IsChecked.HasValue && checkBoxItem.IsChecked.Value))
                {
                    // The custom events slot of this array is the one the custom header handlers
                    // write too.
                    MfEventTriggers[(int)MF_EVENT_KIND.CUSTOM_EVENT] = TriggerKinds.Enable;
                }
                else
                {
                    MfEventTriggers[(int)MF_EVENT_KIND.CUSTOM_EVENT] = TriggerKinds.None;
                }
            }

            try
            {
                // All subsystem triggers are cleared first so the full table replaces the previous
                // set. The per-id custom triggers held by CustEventListBox are sent last.
                MainWindow.MonitorSubsystem.ResetAllTriggers();
                MainWindow.MonitorSubsystem.SetTriggers(MfEventTriggers);

                MainWindow.MonitorSubsystem.SetTriggersForCustomEvents(CustEventListBox.CustomTriggers);
            }
            catch (Exception ex)
            {
                // The change is still pending, so Set stays available to try again.
                TreeViewChanged = true;
                MessageBox.Show(MainWindow.WindowInstance,
                                $"Error setting triggers.\n{RTX64Exception.GetExtendedExceptionMessage(ex)}",
                                Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // The running mark is cleared whether sending succeeded or failed.
            RTX64Monitor.Extensions.SetIsRunning(e.Command, false);
            this.InvalidateVisual();
        }

        /// <summary>
        /// Raised by OnPropertyChanged; TreeViewEnable is the only property here that raises it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name when no argument is
        /// given.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
