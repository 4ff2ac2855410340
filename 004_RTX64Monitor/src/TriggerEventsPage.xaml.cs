/*
 * Keeps a tree of monitor event check boxes in step with a table of trigger kinds, one entry per
 * event kind, and passes each user change on to the monitoring subsystem. PageLoaded builds the
 * tree once into static fields (BuildEventTree) and then refreshes it (UpdateUserInterface); the
 * public methods UpdateUserInterface and UpdateEventStatus are called later to re-read triggers
 * and re-check boxes. The check box handlers write MfEventTriggers and call the subsystem only
 * while UseTriggerEventsCheckBox is checked. The custom event group is handled apart: its children
 * are replaced by one CustEventListBox, filled from CustomEventCheckBoxes, a sorted list of custom
 * event ids guarded by a lock. The static _ignoreCheck flag makes the handlers do nothing while
 * code, not the user, changes check boxes, and _setGroup stops item handlers from rewriting a
 * group header while that header is setting its children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IntervalZero.RTX64;
using IntervalZero.RTX64.Control;
using IntervalZero.RTX64.Monitor;
using IntervalZero.RTX64.Monitor.ManagedClientRegistration;
using IntervalZero.RTX64.Monitor.Subsystem;
using RTX64Monitor.Properties;

namespace Rtx64Monitor
{
    /// <summary>
    ///     Interaction logic for TriggerEventsPage.xaml
    /// </summary>
    public partial class TriggerEventsPage : IMonitorPage
    {
        /// <summary>
        /// Sets the length of MfCustomEventTriggers, the number of subsystem entries BuildEventTree
        /// copies, and the size of the array sent by ResetTriggersForCustomEvents, so valid custom
        /// ids run from 0 to 999.
        /// </summary>
        public const int MaxCustomEventId = 1000;

        /// <summary>
        /// The one list box shown under the custom group. BuildEventTree creates it on the first
        /// build only, and later pages reuse it; UpdateUserInterface checks it for null because it
        /// may run before any build.
        /// </summary>
        private static CustEventListBox _customEventListBox;
        /// <summary>
        /// Local trigger kind per event, indexed by (int)MF_EVENT_KIND. It is static, so the user's
        /// choices outlive the page object and are what UpdateEventEnableEventTree draws from.
        /// </summary>
        public static TriggerKinds[] MfEventTriggers;
        /// <summary>
        /// Local trigger kind per custom event id, indexed by the id itself; BuildEventTree reads
        /// the low bit of each entry to decide whether a listed id is shown as checked.
        /// </summary>
        public static TriggerKinds[] MfCustomEventTriggers;
        /// <summary>
        /// Makes the wait cursor appear only on the first load, the only load that builds the tree.
        /// </summary>
        private static bool _loadedOnce;
        /// <summary>
        /// The group whose first child is tagged MfEventCustEvent. Both tree refresh methods skip
        /// it, and its header gets its own handlers.
        /// </summary>
        public static SortableTreeViewItem CustomItem;

        // Thread messaging used inside of some of the event handers.
        private static bool _ignoreCheck;
        /// <summary>
        /// True except while EventTreeViewGroupItemChecked sets its children. While it is false,
        /// EventTreeViewItemChecked leaves the header alone, so a header the user just clicked does
        /// not turn indeterminate after its first child changes.
        /// </summary>
        private static bool _setGroup = true;

        /// <summary>
        /// Creates the trigger tables only when they are still null, so a new page object keeps the
        /// trigger state set through an earlier one.
        /// </summary>
        public TriggerEventsPage()
        {
            InitializeComponent();

            // The static handlers reach UseTriggerEventsCheckBox through CurrentPage cast to
            // TriggerEventsPage, so this must be set before any of them can run.
            MainWindow.CurrentPage = this;

            if (MfEventTriggers == null)
            {
                // The length must cover every MF_EVENT_KIND value used as an index.
                // UpdateUserInterface also copies GetTriggers results into it element by element,
                // so that array may be no longer than this one.
                MfEventTriggers = new TriggerKinds[103];
                for (var i = 0; i < MfEventTriggers.Length; i++)
                {
                    MfEventTriggers[i] = TriggerKinds.None;
                }
            }

            // Both tables are created here at the same time, so a non-null custom table means the
            // setup below has already run.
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
        /// Custom event ids that get a row in the list box. It is filled from subsystem triggers
        /// and from saved settings, kept free of duplicates by Contains checks, and sorted before
        /// display; adds, the sort and the display loop take CustomEventCheckBoxesLockObject.
        /// </summary>
        public static List<int> CustomEventCheckBoxes = new List<int>();
        public static object CustomEventCheckBoxesLockObject = new object();
        /// <summary>
        /// Top-level groups of the tree, built once and shared by every page object; null means the
        /// tree has not been built yet. The key handler uses it to move between groups.
        /// </summary>
        private static List<SortableTreeViewItem> TriggerEventTreeView { get; set; }

        /// <summary>
        ///     This will build the tree of the event status' and inject the UI components of trigger to the Tree
        /// </summary>
        private void BuildEventTree()
        {
            // Read once, so the custom trigger query below runs only while the control subsystem
            // is started.
            var isSubsystemStart = MainWindow.ControlSubsystem.State == SubsystemState.Start;

            // The build runs on the first call only, so later calls reuse the same items and
            // attach no second set of handlers.
            if (TriggerEventTreeView == null)
            {
                TriggerEventTreeView = TreeFactory.CreateSortableTreeViewItems(true);

                // Only groups with at least one child are set up; ToList takes a snapshot of the
                // groups before the loop changes their items.
                foreach (var treeViewItem in TriggerEventTreeView.ToList()
                                                                 .Select(treeViewItem => new
                                                                 {
                                                                         treeViewItem,
                                                                         count = treeViewItem.Items.Count
                                                                 })
                                                                 .Where(e => e.count > 0)
                                                                 .Select(e => e.treeViewItem))
                {
                    // Status Header CheckBox
                    var mfGroupHeaderCheckBox = treeViewItem.Header as SortableCheckBox;
                    if (mfGroupHeaderCheckBox != null)
                    {
                        // Fix Spaces
                        mfGroupHeaderCheckBox.Content = mfGroupHeaderCheckBox.Content.ToString().Trim();
                    }

                    treeViewItem.Tag = TriggerEventTreeView;
                    // Key navigation is attached to PreviewKeyDown, so it runs before the item's
                    // own key handling; cases that set Handled stop the default behaviour.
                    treeViewItem.PreviewKeyDown += TreeViewItemOnPreviewKeyUp;

                    // Status CheckBoxes
                    if (treeViewItem.Items.Count > 0)
                    {
                        // This test must run before the loop below, since that loop replaces each
                        // check box Tag with a TreeViewData and the cast to MF_EVENT_KIND would
                        // then fail.
                        if (treeViewItem.Items[0] is CheckBox)
                        {
                            if ((MF_EVENT_KIND) ((CheckBox) treeViewItem.Items[0]).Tag == MF_EVENT_KIND.MfEventCustEvent)
                            {
                                CustomItem = treeViewItem;
                            }
                        }
                    }

                    foreach (
                        var mfEventCheckBoxes in
                            treeViewItem.Items.OfType<SortableCheckBox>().ToList())
                    {
                        // At this point Tag still holds the raw MF_EVENT_KIND placed by the tree
                        // factory; the cast throws if it holds anything else.
                        var mfEventKind = (MF_EVENT_KIND) mfEventCheckBoxes.Tag;
                        mfEventCheckBoxes.Content = MonitorEvent.GetEventTypeString((UInt32) mfEventKind).Trim();
                        mfEventCheckBoxes.IsThreeState = false;
                        mfEventCheckBoxes.Cursor = Cursors.Hand;
                        // From here on, Tag holds the owning group together with the event kind.
                        // The handlers read the kind from it, and EventTreeViewItemChecked uses
                        // the group to recount the header.
                        mfEventCheckBoxes.Tag = new TreeViewData(treeViewItem, (MF_EVENT_KIND) mfEventCheckBoxes.Tag);
                        // One handler serves both events and reads IsChecked to choose between
                        // setting and resetting the trigger.
                        mfEventCheckBoxes.Checked += EventTreeViewItemChecked;
                        mfEventCheckBoxes.Unchecked += EventTreeViewItemChecked;
                    }

                    // Status CheckBox Group
                    var statusHeader = treeViewItem.Header as CheckBox;
                    if (statusHeader != null)
                    {
                        statusHeader.IsThreeState = false;
                        statusHeader.Cursor = Cursors.Hand;
                        // The header keeps its group in Tag, so the group handlers can reach the
                        // children from the sender alone.
                        statusHeader.Tag = treeViewItem;
                        // The custom header gets its own handlers because its only child is the
                        // list box, not event check boxes.
                        if (treeViewItem.Equals(CustomItem))
                        {
                            statusHeader.Checked += CustomHeaderOnChecked;
                            statusHeader.Unchecked += CustomHeaderOnUnChecked;
                        }
                        else
                        {
                            statusHeader.Checked += EventTreeViewGroupItemChecked;
                            statusHeader.Unchecked += EventTreeViewGroupItemChecked;
                        }
                    }
                }

                if (CustomItem != null)
                {
                    // Replaces the custom group's event check boxes with a single list box;
                    // CustomHeaderOnChecked and CustomHeaderOnUnChecked rely on it being Items[0].
                    CustomItem.Items.Clear();

                    // Build a new one of these
                    _customEventListBox = new CustEventListBox {Margin = new Thickness(-1), Tag = UseTriggerEventsCheckBox };
                    CustomItem.Items.Add(_customEventListBox);
                }
            }

            // defined is true when the subsystem reports at least one custom trigger with its low
            // bit set; enabled decides whether the list box gets filled at all.
            bool defined = false, enabled = false;
            TriggerKinds[] triggerCustomEvent = null;

            if (isSubsystemStart)
            {
                // This query runs on every call while the subsystem is started, not only on the
                // first build, so the list follows the subsystem's custom triggers.
                triggerCustomEvent = MainWindow.MonitorSubsystem.GetTriggersForCustomEvents();
                if (triggerCustomEvent.Where(triggerEventId => ((Int64)triggerEventId & 0x01) != 0).Any())
                {
                    defined = true;
                    enabled = true;
                }
            }

            // Copy the custom event trigger states
            if (defined)
            {
                // Copies the first MaxCustomEventId entries, so the subsystem array must have at
                // least that many. Each id whose entry has its low bit set is listed once.
                for (var i = 0; i < MaxCustomEventId; i++)
                {
                    MfCustomEventTriggers[i] = triggerCustomEvent[i];

                    if (((Int64)MfCustomEventTriggers[i] & 0x01) != 0 && !CustomEventCheckBoxes.Contains(i))
                    {
                        lock (CustomEventCheckBoxesLockObject)
                        {
                            CustomEventCheckBoxes.Add(i);
                        }
                    }
                }
            }

            // On first use the saved collection can be null; an empty one lets the loop below run
            // without a check.
            if (Settings.Default.ShownCustomEvents == null)
            {
                Settings.Default.ShownCustomEvents = new StringCollection();
            }

            // Add the custom events to the collection of already shown
            foreach(var customEventShown in Settings.Default.ShownCustomEvents)
            {
                int customevent;

                // Entries that do not parse as int, or ids already listed, are skipped. Parsed ids
                // are not range-checked here, yet the display loop indexes MfCustomEventTriggers
                // with them, so stored ids must lie between 0 and MaxCustomEventId - 1.
                if (int.TryParse(customEventShown, out customevent) && !CustomEventCheckBoxes.Contains(customevent))
                {
                    lock (CustomEventCheckBoxesLockObject)
                    {
                        CustomEventCheckBoxes.Add(customevent);
                    }
                }
            }

            // Force a custom update in case things have changed
            if (MfCustomEventTriggers.Where(triggerEventId => ((Int64)triggerEventId & 0x01) != 0).Any())
            {
                enabled = true;
            }

            // With the check above and the one below, enabled stays false only when no local
            // custom entry has its low bit set, no id is listed, and the custom event kind has a
            // trigger other than None.
            if (CustomEventCheckBoxes.Count > 0)
            {
                enabled = true;
            }

            if (MfEventTriggers[(int)MF_EVENT_KIND.MfEventCustEvent] == TriggerKinds.None)
            {
                enabled = true;
            }

            // Example: custom triggers found and the custom kind at None gives Selected checked
            // and All unchecked; the custom kind at OneShot, or no custom triggers found, gives
            // All checked instead.
            _customEventListBox.SelectedUserEvents.IsChecked = defined && !(MfEventTriggers[(int)MF_EVENT_KIND.MfEventCustEvent] == TriggerKinds.OneShot);

            // Inverse
            _customEventListBox.AllUserEvents.IsChecked = !_customEventListBox.SelectedUserEvents.IsChecked;
            // The list is cleared on every call and refilled only when enabled is true, so
            // otherwise it stays empty.
            _customEventListBox.CustomEventList.Items.Clear();

            if (enabled)
            {
                // Lock this to certify integrity of list
                lock(CustomEventCheckBoxesLockObject)
                {
                    // sort these items by index
                    CustomEventCheckBoxes.Sort();
                }

                // Lock this to certify integrity of list
                lock (CustomEventCheckBoxesLockObject)
                {
                    // The enumeration is inside the lock so no add can change the list while it
                    // runs; each id's row shows checked when the low bit of its local trigger
                    // entry is set, for example id 5 whose entry has bit 0 set.
                    foreach (var checkBox in CustomEventCheckBoxes)
                    {
                        var category = MfCustomEventTriggers[checkBox];
                        _customEventListBox.AddItem(checkBox, ((Int64)category & 0x01) != 0);
                    }
                }

                _customEventListBox.InvalidateVisual();
            }

            // Points the tree at the shared static group list, so every page object shows the same
            // items.
            TriggerEventTree.ItemsSource = TriggerEventTreeView;
            TriggerEventTree.SelectedItemChanged += TriggerEventTreeOnSelectedItemChanged;
            InvalidateVisual();
        }

        /// <summary>
        /// In "selected user events" mode it checks every unchecked custom row and leaves
        /// MfEventTriggers alone. Otherwise it sets the custom event kind to OneShot in the local
        /// table, and also in the subsystem when triggering is in use.
        /// </summary>
        private void CustomHeaderOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var checkBox = sender as SortableCheckBox;

            if (checkBox == null)
            {
                return;
            }

            // BuildEventTree stored the group in the header's Tag; any other sender makes the
            // handler return with nothing changed.
            var sortableTreeViewItem = checkBox.Tag as SortableTreeViewItem;
            if (sortableTreeViewItem == null)
            {
                return;
            }

            var custEventListBox = sortableTreeViewItem.Items[0] as CustEventListBox;

            if (custEventListBox == null)
            {
                return;
            }

            if (custEventListBox.SelectedUserEvents.IsChecked != null
                && custEventListBox.SelectedUserEvents.IsChecked.Value)
            {
                // The filter keeps only rows that are false: a true row fails the Value test, and
                // a null row fails HasValue, so indeterminate rows are left as they are.
                foreach (var customItem in custEventListBox.CustomEventList.Items.Cast<ListBoxItem>().Select(item1 => item1.Content).OfType<CustomEvent>().Where(customItem => customItem.CustomCheckBox.IsChecked.HasValue && (customItem.CustomCheckBox.IsChecked == null || customItem.CustomCheckBox.IsChecked.Value != true)))
                {
                    customItem.CustomCheckBox.IsChecked = true;
                }
            }
            else
            {
                // Enable a Trigger to send the event
                MfEventTriggers[(int) MF_EVENT_KIND.MfEventCustEvent] = TriggerKinds.OneShot;

                // An indeterminate use-triggers box sends nothing to the subsystem, though the
                // local table is already set.
                if (((TriggerEventsPage) MainWindow.CurrentPage).UseTriggerEventsCheckBox.IsChecked != null)
                {
                    if (((TriggerEventsPage) MainWindow.CurrentPage).UseTriggerEventsCheckBox.IsChecked.Value)
                    {
                        MainWindow.MonitorSubsystem.SetTriggers(MF_EVENT_KIND.MfEventCustEvent, TriggerKinds.OneShot);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors CustomHeaderOnChecked, except that the custom event kind is set to None in both
        /// modes, not only in "all user events" mode.
        /// </summary>
        private void CustomHeaderOnUnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            var checkBox = sender as SortableCheckBox;

            if (checkBox == null)
            {
                return;
            }

            var sortableTreeViewItem = checkBox.Tag as SortableTreeViewItem;

            if (sortableTreeViewItem == null)
            {
                return;
            }

            var custEventListBox = sortableTreeViewItem.Items[0] as CustEventListBox;

            if (custEventListBox == null)
            {
                return;
            }

            if (custEventListBox.SelectedUserEvents.IsChecked != null && custEventListBox.SelectedUserEvents.IsChecked.Value)
            {
                // Only rows that are true pass the filter; false and null rows are left unchanged.
                foreach (var customItem in custEventListBox.CustomEventList.Items.Cast<ListBoxItem>().Select(item1 => item1.Content).OfType<CustomEvent>().Where(customItem => customItem.CustomCheckBox.IsChecked.HasValue && (customItem.CustomCheckBox.IsChecked == null || customItem.CustomCheckBox.IsChecked.Value != false)))
                {
                    customItem.CustomCheckBox.IsChecked = false;
                }
            }

            // Disable a trigger to send the event
            MfEventTriggers[(int) MF_EVENT_KIND.MfEventCustEvent] = TriggerKinds.None;
            // Same rule as in CustomHeaderOnChecked: the local value always changes, and the
            // subsystem only while triggering is in use.
            // The tree and its handlers are static and belong to the page that built it, so the
            // check box is read from the page now shown.
            if (((TriggerEventsPage) MainWindow.CurrentPage).UseTriggerEventsCheckBox.IsChecked != null)
            {
                if (((TriggerEventsPage) MainWindow.CurrentPage).UseTriggerEventsCheckBox.IsChecked.Value)
                {
                    MainWindow.MonitorSubsystem.SetTriggers(MF_EVENT_KIND.MfEventCustEvent, TriggerKinds.None);
                }
            }
        }

        /// <summary>
        ///     This will update the tree with new information such as states
        /// </summary>
        /// <param name="enabledEvents"></param>
        /// <param name="eventTree"></param>
        private static void UpdateEventEnableEventTree(IList<TriggerKinds> enabledEvents, ItemsControl eventTree)
        {
            // For each group that is not the custom one, it sets each event box to whether that
            // event's entry is OneShot, counts the checked boxes, and sets the header to true
            // (all), false (none) or null (some). Example: four boxes, two OneShot, gives a null
            // header. Any kind other than OneShot shows as unchecked. The count compares with all
            // children, so a true header needs every child to be a checked SortableCheckBox.
            foreach (var item in eventTree.Items)
            {
                var treeViewItem = item as SortableTreeViewItem;
                if (treeViewItem != null)
                {
                    var childrenCount = treeViewItem.Items.Count;
                    if (childrenCount > 0)
                    {
                        var groupNumberEnabled = 0;
                        if (!item.Equals(CustomItem))
                        {
                            foreach (
                                var mfEventsCheckBoxes in treeViewItem.Items.OfType<SortableCheckBox>())
                            {
                                Boolean isChecked;

                                // After the build, Tag holds a TreeViewData; the raw MF_EVENT_KIND
                                // branch covers a box that has not been set up yet.
                                if (mfEventsCheckBoxes.Tag is TreeViewData)
                                {
                                    var mfEventKind = (mfEventsCheckBoxes.Tag as TreeViewData).MonitorEventKind;
                                    isChecked = enabledEvents[(int) mfEventKind] == TriggerKinds.OneShot;
                                }
                                else
                                {
                                    var mfEventKind = (MF_EVENT_KIND) mfEventsCheckBoxes.Tag;
                                    isChecked = enabledEvents[(int) mfEventKind] == TriggerKinds.OneShot;
                                }

                                // Boxes already showing the right state are not set again but
                                // still count toward the header.
                                if (mfEventsCheckBoxes.IsChecked != null && mfEventsCheckBoxes.IsChecked == isChecked)
                                {
                                    // This element is not changing so don't bother
                                    if (mfEventsCheckBoxes.IsChecked != null && mfEventsCheckBoxes.IsChecked.Value)
                                    {
                                        groupNumberEnabled++;
                                    }

                                    continue;
                                }

                                // Not previously set, so must be new
                                mfEventsCheckBoxes.IsChecked = isChecked;
                                if (mfEventsCheckBoxes.IsChecked != null && mfEventsCheckBoxes.IsChecked.Value)
                                {
                                    groupNumberEnabled++;
                                }
                            }

                            var eventHeader = treeViewItem.Header as CheckBox;
                            if (eventHeader != null)
                            {
                                if (childrenCount == groupNumberEnabled)
                                {
                                    eventHeader.IsChecked = true;
                                }
                                else if (groupNumberEnabled == 0)
                                {
                                    eventHeader.IsChecked = false;
                                }
                                else
                                {
                                    eventHeader.IsChecked = null;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void TriggerEventTreeOnSelectedItemChanged(object sender,
                                                           RoutedPropertyChangedEventArgs<object>
                                                                   routedPropertyChangedEventArgs)
        {
            // Runs only when the custom list box itself becomes the selected tree item; other
            // selections leave SelectedValuePath as it is.
            if (TriggerEventTree.SelectedItem is CustEventListBox)
            {
                TriggerEventTree.SelectedValuePath = null;
            }
        }

        /// <summary>
        /// Moves focus and selection through the tree by keyboard. index is the group's place in
        /// the top-level list (-1 if it is not there), and moves past either end wrap around: Up
        /// from index 0 sets index to Count and selects Count - 1, the last group; Down from the
        /// last group sets -1 and selects group 0.
        /// </summary>
        private static void TreeViewItemOnPreviewKeyUp(object sender, KeyEventArgs keyEventArgs)
        {
            var treeViewItem = sender as TreeViewItem;

            if (treeViewItem == null)
            {
                return;
            }

            var treeNode = (sender as TreeViewItem);
            var index = TriggerEventTreeView.IndexOf(treeNode as SortableTreeViewItem);
            var enable = false;

            if (treeViewItem.Items.Count > 0)
            {
                // For the custom group, only Up, Down and Tab are taken over, to jump to a
                // neighbouring group; every other key returns unhandled so the list box gets it.
                if (treeViewItem.Items[0] is CustEventListBox)
                {
                    switch (keyEventArgs.Key)
                    {
                        case Key.Up:
                            if (index - 1 < 0) index = TriggerEventTreeView.Count;
                            var sortableUp = TriggerEventTreeView[index - 1];
                            sortableUp.IsSelected = true;
                            sortableUp.Focus();
                            keyEventArgs.Handled = true;
                            return;
                        case Key.Tab:
                        case Key.Down:
                            if (index + 1 >= TriggerEventTreeView.Count) index = -1;
                            var sortableDown = TriggerEventTreeView[index + 1];
                            sortableDown.IsSelected = true;
                            sortableDown.Focus();
                            keyEventArgs.Handled = true;
                            return;
                    }

                    return;
                }
            }

            switch (keyEventArgs.Key)
            {
                case Key.Up:
                    // Children are scanned from last to first. The child before the focused one
                    // gets focus; if the first child was focused, focus goes back to the group
                    // item; if no child was focused, selection moves to the previous group.
                    if (treeNode.IsExpanded)
                    {
                        for (var j = treeViewItem.Items.Count - 1; j >= 0; j--)
                        {
                            var mfCheckBox = treeViewItem.Items[j] as CheckBox;

                            if (mfCheckBox != null)
                            {
                                if (enable)
                                {
                                    mfCheckBox.Focus();
                                    mfCheckBox.InvalidateVisual();
                                    keyEventArgs.Handled = true;
                                    return;
                                }

                                if (mfCheckBox.IsFocused)
                                {
                                    enable = true;
                                }
                            }
                        }

                        if (enable)
                        {
                            treeNode.Focus();
                            return;
                        }
                    }

                    if (index - 1 < 0)
                    {
                        index = TriggerEventTreeView.Count;
                    }

                    var sortableTreeViewUp = TriggerEventTreeView[index - 1];
                    sortableTreeViewUp.IsSelected = true;
                    sortableTreeViewUp.Focus();

                    keyEventArgs.Handled = true;
                    return;
                case Key.Tab:
                case Key.Down:
                    if (treeNode.IsExpanded)
                    {
                        // The foreach casts every child to CheckBox, so this path needs a group
                        // made only of check boxes; the custom group returned earlier.
                        foreach (CheckBox mfCheckBox in treeNode.Items)
                        {
                            if (enable)
                            {
                                mfCheckBox.Focus();
                                mfCheckBox.InvalidateVisual();
                                keyEventArgs.Handled = true;
                                return;
                            }
                            if (mfCheckBox.IsFocused)
                            {
                                enable = true;
                            }
                        }

                        // If no child had focus, for example when the group item itself did, focus
                        // goes to the first child. If the last child had focus, enable is true and
                        // selection moves on to the next group.
                        if (!enable)
                        {
                            var mfCheckBox = treeNode.Items[0] as CheckBox;

                            if (mfCheckBox == null)
                                return;

                            mfCheckBox.Focus();
                            mfCheckBox.InvalidateVisual();
                            keyEventArgs.Handled = true;
                            return;
                        }
                    }

                    if (index + 1 >= TriggerEventTreeView.Count)
                    {
                        index = -1;
                    }

                    var sortableTreeViewDown = TriggerEventTreeView[index + 1];
                    sortableTreeViewDown.IsSelected = true;
                    sortableTreeViewDown.Focus();

                    keyEventArgs.Handled = true;
                    return;
                case Key.Return:
                case Key.Space:
                    // Toggles the focused child; negating a null IsChecked gives null, so an
                    // indeterminate box stays so. The change runs through EventTreeViewItemChecked
                    // like a mouse click.
                    foreach (var mfCheckBox in from checkBox in treeNode.Items.Cast<CheckBox>() where checkBox.IsFocused select checkBox)
                    {
                        // Alternate the current state
                        mfCheckBox.IsChecked = !mfCheckBox.IsChecked;
                        keyEventArgs.Handled = true;
                        return;
                    }

                    var headerCheckBox = treeNode.Header as CheckBox;

                    if (headerCheckBox == null)
                    {
                        return;
                    }

                    // Enable or Disable All
                    var status = headerCheckBox.IsChecked == null || !headerCheckBox.IsChecked.Value;
                    foreach (var mfCheckBox in treeNode.Items)
                    {
                        ((CheckBox) mfCheckBox).IsChecked = status;
                    }

                    keyEventArgs.Handled = true;
                    return;
                // Right on an already expanded group, and Left on a collapsed one, are not handled
                // here and fall through to the default key behaviour.
                case Key.Right:
                    if (!treeNode.IsExpanded)
                    {
                        // Expand the leaf
                        treeNode.IsExpanded = true;
                        keyEventArgs.Handled = true;
                        return;
                    }
                    break;
                case Key.Left:
                    if (treeNode.IsExpanded)
                    {
                        // Collapse the leaf
                        treeNode.IsExpanded = false;
                        keyEventArgs.Handled = true;
                    }
                    break;
                default:
                    break;
            }
        }

        #region Event Handlers

        // Event Status
        private static void EventTreeViewGroupItemChecked(object o, RoutedEventArgs args)
        {
            // Sets every child of the group to match its header. Checked sets each child that is
            // not true to true, and Unchecked clears each child that is true; each child change
            // runs EventTreeViewItemChecked, which updates the local table and the subsystem.
            var mfHeaderCheckBox = o as CheckBox;
            if (mfHeaderCheckBox == null)
            {
                return;
            }

            var treeViewItem = mfHeaderCheckBox.Tag as SortableTreeViewItem;
            if (treeViewItem == null)
            {
                return;
            }
            // Without this, checking a header over three unchecked children would let the first
            // child's handler count one of three and set the header to null partway through the
            // loop.
            _setGroup = false;
            if (mfHeaderCheckBox.IsChecked == true)
            {
                foreach (var checkBox in treeViewItem.Items.OfType<CheckBox>().Where(checkBox => checkBox.IsChecked == null || checkBox.IsChecked != true))
                {
                    checkBox.IsChecked = true;
                }
            }
            else
            {
                foreach (var checkBox in treeViewItem.Items.OfType<CheckBox>().Where(checkBox => checkBox.IsChecked != null && checkBox.IsChecked.Value))
                {
                    checkBox.IsChecked = false;
                }
            }
            _setGroup = true;
        }

        /// <summary>
        /// Runs for user changes to one event box. Checking sets the event's trigger to OneShot and
        /// clearing sets it to None, both in the local table and, while triggering is in use, in
        /// the subsystem; afterwards it recounts the group and fixes its header.
        /// </summary>
        private void EventTreeViewItemChecked(object o, RoutedEventArgs args)
        {
            if (_ignoreCheck)
            {
                return;
            }

            var mfEventsCheckBox = o as CheckBox;

            if (mfEventsCheckBox == null)
            {
                return;
            }

            var treeViewData = mfEventsCheckBox.Tag as TreeViewData;
            if (treeViewData == null)
            {
                return;
            }

            if (mfEventsCheckBox.IsChecked != null)
            {
                if (mfEventsCheckBox.IsChecked == true)
                {
                    try
                    {
                        // The tree and its handlers are static and belong to the page that built
                        // it, so the check box is read from the page now shown.
                        if (((TriggerEventsPage) MainWindow.CurrentPage).UseTriggerEventsCheckBox.IsChecked == true)
                        {
                            // The subsystem call comes before the local write, so if it throws,
                            // the local table keeps its old value and the catch block turns the
                            // box back.
                            MainWindow.MonitorSubsystem.SetTriggers(treeViewData.MonitorEventKind, TriggerKinds.OneShot);
                        }

                        MfEventTriggers[(int) treeViewData.MonitorEventKind] = TriggerKinds.OneShot;
                    }
                    catch (Exception exception)
                    {
                        // _ignoreCheck is held true while the box is turned back, so the Unchecked
                        // event that follows does not run this handler again and call the
                        // subsystem.
                        _ignoreCheck = true;
                        MessageBox.Show(MainWindow.WindowInstance,
                                        string.Format("Error turning on triggering for {0}\n{1}",
                                                      mfEventsCheckBox.Content,
                                                      RTX64Exception.GetExtendedExceptionMessage(exception)),
                                        Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        mfEventsCheckBox.IsChecked = !mfEventsCheckBox.IsChecked;
                        _ignoreCheck = false;
                    }
                }
                else
                {
                    try
                    {
                        if (((TriggerEventsPage) MainWindow.CurrentPage).UseTriggerEventsCheckBox.IsChecked == true)
                        {
                            MainWindow.MonitorSubsystem.ResetTriggers(treeViewData.MonitorEventKind,
                                                                      TriggerKinds.OneShot);
                        }

                        MfEventTriggers[(int) treeViewData.MonitorEventKind] = TriggerKinds.None;
                    }
                    catch (Exception exception)
                    {
                        _ignoreCheck = true;
                        MessageBox.Show(MainWindow.WindowInstance,
                                        string.Format("Error turning off triggering for {0}\n{1}",
                                                      mfEventsCheckBox.Content,
                                                      RTX64Exception.GetExtendedExceptionMessage(exception)),
                                        Title, MessageBoxButton.OK, MessageBoxImage.Error);
                        // A null state stays null, and a false box goes back to true, which
                        // matches the table left unchanged by the failed call.
                        mfEventsCheckBox.IsChecked = mfEventsCheckBox.IsChecked == null ? (bool?) null : !mfEventsCheckBox.IsChecked;
                        _ignoreCheck = false;
                    }
                }
            }

            // See if we have to update the header
            var count = treeViewData.Item.Items.Count;
            // Counts all children but only checked CheckBoxes among them. All checked gives a true
            // header, none gives false, and any mix gives null; for example three boxes with two
            // checked gives null.
            var countSelected =
                    treeViewData.Item.Items.OfType<CheckBox>().Count(itemCheckBox => itemCheckBox.IsChecked != null && itemCheckBox.IsChecked.Value);

            if (count <= 0) return;

            var mfHeaderCheckBox = treeViewData.Item.Header as CheckBox;
            if (mfHeaderCheckBox == null)
            {
                return;
            }

            // While a group header is setting its children, the header is left as the user put it.
            if (!_setGroup) return;

            if (count == countSelected)
            {
                // A header already true is left alone. The two-sided test also lets a null header
                // become true once every child is checked.
                if (!(mfHeaderCheckBox.IsChecked == null || !(bool) mfHeaderCheckBox.IsChecked)) return;
                mfHeaderCheckBox.IsChecked = true;
            }
            else if (countSelected == 0)
            {
                // A header already false is left alone, and a null header becomes false once no
                // child is checked.
                if (!(mfHeaderCheckBox.IsChecked == null || (bool) mfHeaderCheckBox.IsChecked)) return;
                mfHeaderCheckBox.IsChecked = false;
            }
            else
            {
                mfHeaderCheckBox.IsChecked = null;
            }
        }

        /// <summary>
        /// The tree must be built before UpdateUserInterface, which reads the tree items and
        /// _customEventListBox. The wait cursor is forced over the whole window for the first,
        /// building load only.
        /// </summary>
        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            if (!_loadedOnce)
            {
                // Set the cursor to a wait cursor here
                MainWindow.WindowInstance.Cursor = Cursors.Wait;
                MainWindow.WindowInstance.ForceCursor = true;
            }

            BuildEventTree();
            UpdateUserInterface();

            if (_loadedOnce) return;

            MainWindow.WindowInstance.Cursor = Cursors.Arrow;
            MainWindow.WindowInstance.ForceCursor = false;
            _loadedOnce = true;
        }

        /// <summary>
        ///     This is called when the TimerCollectionComplete timer notifies this page that it has new information for the UI
        /// </summary>
        public void UpdateUserInterface()
        {
            // Enables the controls only while the control subsystem is started, refreshes the
            // local trigger table and then the tree from it, sizes the custom list, and restores
            // the use-triggers box from saved settings. _ignoreCheck stays true for all of this,
            // so the boxes set here send nothing to the subsystem.
            var isSubsystemStart = MainWindow.ControlSubsystem.State == SubsystemState.Start;
            var anyEnabled = false;
            TriggerEventTree.IsEnabled = isSubsystemStart;

            // The tree's height is tied to the window's current height, less a fixed 195.
            TriggerEventTree.MaxHeight = MainWindow.WindowInstance.ActualHeight - 195;
            UseTriggerEventsCheckBox.IsEnabled = isSubsystemStart;

            _ignoreCheck = true;
            if (isSubsystemStart)
            {
                try
                {
                    var triggers = MainWindow.MonitorSubsystem.GetTriggers();

                    // anyEnabled becomes true when any subsystem trigger has its low bit set. The
                    // table is copied only then, so when the subsystem reports none, boxes the
                    // user checked while triggering was off keep their local state.
                    foreach (var trigger in triggers.Where(trigger => ((Int64)trigger & 0x01) != 0))
                    {
                        anyEnabled = true;
                    }

                    if (anyEnabled)
                    {
                        for (var i = 0; i < triggers.Length; i++)
                        {
                            MfEventTriggers[i] = triggers[i];
                        }
                    }
                }
                catch (Exception exception)
                {
                    // A failed read leaves the local table as it was, and the tree below is still
                    // refreshed from it.
                    MessageBox.Show(MainWindow.WindowInstance,
                                    string.Format("Error getting Event trigger.\n{0}",
                                                  RTX64Exception.GetExtendedExceptionMessage(exception)),
                                    Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

            // If the Custom item is expanded we have to size the listbox of custom events
            var exceptionCount = 0;

            if (_customEventListBox != null)
            {
                // Keep the list narrower than the tree
                var maxWidth = TriggerEventTree.ActualWidth - 93;
                _customEventListBox.MinWidth = maxWidth - 30;
                _customEventListBox.MaxWidth = maxWidth;

                foreach (var custEvent in _customEventListBox.CustomEventList.Items.Cast<ListBoxItem>().Select(item => item.Content).OfType<CustomEvent>())
                {
                    if (custEvent.IsChecked == true)
                    {
                        exceptionCount++;
                    }

                    custEvent.MinWidth = _customEventListBox.MinWidth - 30;
                    custEvent.MaxWidth = _customEventListBox.MaxWidth - 30;
                    custEvent.CustomTextEdit.MaxWidth = custEvent.MaxWidth + 10;
                    custEvent.CustomTextEdit.MinWidth = custEvent.MinWidth + 10;
                    custEvent.CustomTextBlock.MaxWidth = custEvent.MaxWidth + 10;
                    custEvent.CustomTextBlock.MinWidth = custEvent.MinWidth + 10;
                }
            }

            // The tree is refreshed from the local table rather than straight from the subsystem,
            // so entries kept by the copy rule above still show.
            UpdateEventEnableEventTree(MfEventTriggers, TriggerEventTree);

            // Assigning this raises the box's Checked or Unchecked handler; with _ignoreCheck set,
            // the Checked handler returns at once and the Unchecked handler only saves the
            // setting.
            UseTriggerEventsCheckBox.IsChecked = Settings.Default.TriggerNextCollectionStart;
            _ignoreCheck = false;

            InvalidateVisual();
        }

        /// <summary>
        ///     This is called when the TimerEventStatus timer notifies this page that it has new status event information for the
        ///     UI
        /// </summary>
        public void UpdateEventStatus()
        {
            // The old flag value is saved and restored rather than set back to false, so a call
            // made during another refresh does not switch suppression off early.
            var checkStatus = _ignoreCheck;
            _ignoreCheck = true;

            TriggerKinds[] eventTriggers;
            try
            {
                // Unlike UpdateUserInterface, the subsystem result is used even when no trigger is
                // set, so every event box can clear; on failure the local table is used, and it is
                // never written here.
                eventTriggers = MainWindow.MonitorSubsystem.GetTriggers();
            }
            catch (Exception)
            {
                eventTriggers = MfEventTriggers;
            }

            UpdateEventTriggerEnableTree(eventTriggers, TriggerEventTree);

            _ignoreCheck = checkStatus;
        }

        /// <summary>
        /// Same refresh as UpdateEventEnableEventTree, except that a box whose Tag is not a
        /// TreeViewData has it cast straight to int.
        /// </summary>
        private static void UpdateEventTriggerEnableTree(IList<TriggerKinds> enabledTriggers, ItemsControl eventTree)
        {
            foreach (var item in eventTree.Items)
            {
                var treeViewItem = item as SortableTreeViewItem;
                if (treeViewItem != null)
                {
                    var childrenCount = treeViewItem.Items.Count;
                    // The custom group is skipped as in UpdateEventEnableEventTree: its only child
                    // is the list box, so the count would always uncheck its header.
                    if (childrenCount > 0 && !item.Equals(CustomItem))
                    {
                        var groupNumberEnabled = 0;

                        foreach (
                            var mfEventsCheckBoxes in treeViewItem.Items.OfType<SortableCheckBox>())
                        {
                            Boolean isChecked;

                            if (mfEventsCheckBoxes.Tag is TreeViewData)
                            {
                                var mfEventKind = (int)((TreeViewData)mfEventsCheckBoxes.Tag).MonitorEventKind;
                                isChecked = enabledTriggers[mfEventKind] == TriggerKinds.OneShot;
                            }
                            else
                            {
                                var mfEventKind = (int)mfEventsCheckBoxes.Tag;
                                isChecked = enabledTriggers[mfEventKind] == TriggerKinds.OneShot;
                            }

                            if (mfEventsCheckBoxes.IsChecked != null && mfEventsCheckBoxes.IsChecked == isChecked)
                            {
                                // This element is not changing so don't bother
                                if (mfEventsCheckBoxes.IsChecked != null && mfEventsCheckBoxes.IsChecked.Value)
                                {
                                    groupNumberEnabled++;
                                }
                                continue;
                            }

                            // Not previously set, so must be new
                            mfEventsCheckBoxes.IsChecked = isChecked;
                            if (mfEventsCheckBoxes.IsChecked != null && mfEventsCheckBoxes.IsChecked.Value)
                            {
                                groupNumberEnabled++;
                            }
                        }

                        var mfHeaderCheckBox = treeViewItem.Header as CheckBox;
                        if (mfHeaderCheckBox != null)
                        {
                            if (childrenCount == groupNumberEnabled)
                            {
                                mfHeaderCheckBox.IsChecked = true;
                            }
                            else if (groupNumberEnabled == 0)
                            {
                                mfHeaderCheckBox.IsChecked = false;
                            }
                            else
                            {
                                mfHeaderCheckBox.IsChecked = null;
                            }
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// With _ignoreCheck set, it returns without touching the subsystem. Otherwise it makes
        /// sure monitoring is enabled, saves the box state, sets the custom event kind from the
        /// custom controls, then clears all subsystem triggers and sends the whole local table.
        /// </summary>
        private void UseTriggerEventsCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            if (!_ignoreCheck)
            {
                // When using Triggers to collect at the expected interval, it is important to note that the monitoring subsystem
                // must be enabled.
                if (MainWindow.MonitorSubsystem.State == MonitorState.MonitorDisable)
                {
                    if (MessageBox.Show(MainWindow.WindowInstance,
                                        string.Format(
                                                      "Monitoring is disabled.\r\nEnabling monitoring may cause some non-determinism.\r\n\r\nDo you wish to enable monitoring?"
                                                ),
                                        Title, MessageBoxButton.YesNo, MessageBoxImage.Error) != MessageBoxResult.Yes)
                    {
                        // Unchecking here raises UseTriggerEventsCheckBoxUnchecked, which, with
                        // _ignoreCheck false, also resets all subsystem triggers and custom
                        // triggers.
                        UseTriggerEventsCheckBox.IsChecked = false;
                        // Since the message-box operation is canceled, save the original state of the checkbox upon return.
                        Settings.Default.TriggerNextCollectionStart = UseTriggerEventsCheckBox.IsChecked == true;

                        return;
                    }

                    // Enable monitoring
                    try
                    {
                        // A failure is reported but does not stop the steps below, so the triggers
                        // are still sent.
                        MainWindow.MonitorSubsystem.Enable();
                    }
                    catch (Exception exception)
                    {
                        MessageBox.Show(MainWindow.WindowInstance,
                                        string.Format("Error enabling monitoring.\n{0}",
                                                      RTX64Exception.GetExtendedExceptionMessage(exception)),
                                        Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }

                UseTriggerEventsCheckBox.IsChecked = true;

                // Since the checkbox state has changed in the code, save that value immediately.
                Settings.Default.TriggerNextCollectionStart = UseTriggerEventsCheckBox.IsChecked == true;

                InvalidateVisual();

                // Now Set the RTAPI Triggers for Custom Events
                var customEvents = _customEventListBox.AllUserEvents.IsChecked;

                if (CustomItem != null)
                {
                    var expandedItem = CustomItem.Header as CheckBox;
                    if (customEvents != null && customEvents.Value && expandedItem != null && expandedItem.IsChecked == true)
                    {
                        MfEventTriggers[(int) MF_EVENT_KIND.MfEventCustEvent] = TriggerKinds.OneShot;
                    }
                    else
                    {
                        MfEventTriggers[(int) MF_EVENT_KIND.MfEventCustEvent] = TriggerKinds.None;
                    }
                }
            }
            else
            {
                return;
            }

            // Reset the RTAPI Triggers for the events
            MainWindow.MonitorSubsystem.ResetAllTriggers();

            // Set the RTAPI Triggers for the events
            MainWindow.MonitorSubsystem.SetTriggers(MfEventTriggers);
        }

        /// <summary>
        /// The saved setting is written before the _ignoreCheck test, so it follows the box even
        /// during a refresh. Only a user uncheck clears the subsystem, resetting all event triggers
        /// and sending a new custom array of MaxCustomEventId default-valued entries.
        /// </summary>
        private void UseTriggerEventsCheckBoxUnchecked(object sender, RoutedEventArgs e)
        {
            UseTriggerEventsCheckBox.IsChecked = false;
            Settings.Default.TriggerNextCollectionStart =
                    UseTriggerEventsCheckBox.IsChecked == true;

            if (_ignoreCheck)
            {
                return;
            }

            // Reset the RTAPI Triggers for the events
            MainWindow.MonitorSubsystem.ResetAllTriggers();

            // Reset the RTAPI Triggers for the custom events
            MainWindow.MonitorSubsystem.ResetTriggersForCustomEvents(new TriggerKinds[MaxCustomEventId]);
        }

        /// <summary>
        /// Does nothing, so the static tree, tables and custom id list stay in place for the next
        /// page object.
        /// </summary>
        private void PageUnloaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
