/*
 * Shows the monitor event kinds as a three-level checkbox tree (one head box, group boxes, event
 * boxes) and turns each event box change into enabling or disabling that event kind on the monitor
 * subsystem, plus a separate checkbox for the network component. The tree items are built once
 * into a static list and re-bound each time the page loads, after which UpdateUserInterface reads
 * the enabled events back from the subsystem and sets every box to match. Check changes flow down
 * through the handlers (head sets groups, groups set events) and roll back up (events recompute
 * their group, then the head). Two static flags coordinate this: one stops subsystem calls while
 * boxes are set by code during reverts or synchronisation, the other stops per-event parent
 * recomputation while a group is setting its own children.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IntervalZero.RTX64;
using IntervalZero.RTX64.Monitor;
using static IntervalZero.RTX64.Monitor.Subsystem;

namespace Rtx64Monitor
{
    /// <summary>
    ///     Interaction logic for CollectionEventsPage.xaml
    /// </summary>
    public partial class CollectionEventsPage : Page, IMonitorPage
    {
        /// <summary>
        /// Static, so the forced wait cursor in PageLoaded is shown only on the first load in the
        /// process, not once per page instance.
        /// </summary>
        private static bool _loadedOnce;
        /// <summary>
        /// While true, EventTreeViewItemChecked returns at once, so boxes changed by code (a revert
        /// after a failed call, or a sync from the subsystem) never issue enable or disable calls.
        /// </summary>
        private static bool _ignoreCheck;
        /// <summary>
        /// Cleared by the group handler while it sets its children, so each child's handler skips
        /// recomputing the group box and the head box until all children are done.
        /// </summary>
        private static bool _setGroup = true;

        /// <summary>
        ///     Constructor
        /// </summary>
        public CollectionEventsPage()
        {
            InitializeComponent();
            // Registers this instance with the main window as the page now shown.
            MainWindow.CurrentPage = this;
        }

        /// <summary>
        /// Static and filled only once, so every instance of the page binds the same item objects,
        /// with the same handlers and check states.
        /// </summary>
        private static List<SortableTreeViewItem> EventTreeView { get; set; }

        /// <summary>
        /// Builds and wires the tree on the first call only; later calls just re-bind the existing
        /// items to this page's tree and redraw.
        /// </summary>
        [SuppressMessage("Code Quality", "IDE0051:Remove unused private members", Justification = "<Pending>")]
        private void BuildEventTree()
        {
            if (EventTreeView == null)
            {
                EventTreeView = TreeFactory.CreateSortableTreeViewItems(false);

                // Handles for check all checkboxes at top of tree
                var headerItem = EventTreeView[0];
                // Copied to a list first, so the loop works on a fixed snapshot of the header's
                // children.
                var headerTreeViewItems = headerItem.Items.Cast<SortableTreeViewItem>().ToList();
                headerItem.IsExpanded = true;
                // Only groups that hold at least one child are wired; empty groups get no handlers
                // and no tag.
                foreach (var treeViewItem in
                    from treeViewItem in headerTreeViewItems
                    let count = treeViewItem.Items.Count
                    where count > 0
                    select treeViewItem
                )
                {
                    if (treeViewItem.Header is SortableCheckBox headerCheckBox)
                        headerCheckBox.Content = headerCheckBox.Content.ToString().Trim();
                    // Each wired group item keeps a reference to the whole top-level list.
                    treeViewItem.Tag = EventTreeView;
                    // For keyboard commands
                    treeViewItem.PreviewKeyDown += TreeViewItemOnPreviewKeyDown;

                    // For individual event items
                    foreach (var checkBox in treeViewItem.Items.OfType<SortableCheckBox>())
                    {
                        // TreeFactory leaves the raw event kind in Tag; it is read here to build
                        // the label and is then replaced by a TreeViewData holding both the owning
                        // group and the kind.
                        var monitorEvent = (MF_EVENT_KIND) checkBox.Tag;
                        // The label is the text MonitorEvent gives for the event kind, trimmed of
                        // surrounding whitespace.
                        checkBox.Content = MonitorEvent.GetEventTypeString((uint) monitorEvent).Trim();
                        // Event boxes are two-state, so a user click can only yield checked or
                        // unchecked; only the group and head boxes get the indeterminate state,
                        // and they get it from code.
                        checkBox.IsThreeState = false;
                        checkBox.Cursor = Cursors.Hand;
                        checkBox.Tag = new TreeViewData(treeViewItem, (MF_EVENT_KIND) checkBox.Tag);
                        // One handler serves both Checked and Unchecked, and it reads IsChecked to
                        // decide whether to enable or disable.
                        checkBox.Checked += EventTreeViewItemChecked;
                        checkBox.Unchecked += EventTreeViewItemChecked;
                    }

                    // For parent/group events checkboxes
                    if (!(treeViewItem.Header is CheckBox groupCheckBox)) continue;
                    // The group box's Tag points at its group item, which is how the group handler
                    // finds the children to set.
                    groupCheckBox.IsThreeState = false;
                    groupCheckBox.Cursor = Cursors.Hand;
                    groupCheckBox.Tag = treeViewItem;
                    groupCheckBox.Checked += EventTreeViewGroupItemChecked;
                    groupCheckBox.Unchecked += EventTreeViewGroupItemChecked;
                }

                // For header checkbox
                if (!(headerItem.Header is System.Windows.Controls.CheckBox headCheckBox)) return;
                // The head box gets separate handlers for checking and unchecking; an
                // indeterminate state, set only by code, is not wired.
                headCheckBox.Checked += HeadCheckBoxOnChecked;
                headCheckBox.Unchecked += HeadCheckBoxOnUnChecked;
            }

            // Re-binding runs on every call, so a newly created page shows the items built by the
            // first call.
            EventTree.ItemsSource = EventTreeView;
            // Call this to get the first items to take on the checkbox color
            InvalidateVisual();
        }

        private void HeadCheckBoxOnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            // The tree's first item is the head; the handler does nothing if it is not a
            // SortableTreeViewItem.
            if (!(EventTree.Items[0] is SortableTreeViewItem header))
                return;
            // Only set grouping checkboxes, rest will be set below
            foreach (var child in header.Items.Cast<SortableTreeViewItem>().ToList())
            {
                if (!(child.Header is CheckBox tvi)) continue;
                if (tvi.IsChecked == true) continue;
                // Setting a group box raises the group handler, which in turn checks that group's
                // events; groups already checked are skipped so their handler is not raised again.
                tvi.IsChecked = true;
            }
        }

        private void HeadCheckBoxOnUnChecked(object sender, RoutedEventArgs routedEventArgs)
        {
            if (!(EventTree.Items[0] is SortableTreeViewItem header))
                return;
            // Only set grouping checkboxes, rest will be set below
            foreach (var child in header.Items.Cast<SortableTreeViewItem>().ToList())
            {
                if (!(child.Header is CheckBox tvi)) continue;
                if (tvi.IsChecked == false) continue;
                // Mirror of the checking case: each group box that is still checked is cleared,
                // and its handler then disables all its events.
                tvi.IsChecked = false;
            }
        }

        /// <summary>
        /// Runs when a group box is checked or unchecked and sets every event box in that group to
        /// the same value, which through each box's own handler turns monitoring of that event on
        /// or off.
        /// </summary>
        private void EventTreeViewGroupItemChecked(object o, RoutedEventArgs args)
        {
            // Set all event checkboxes, if they aren't already
            var headerItem = o as CheckBox;
            // The Tag set in BuildEventTree links the group box to its group item; anything else
            // ends the handler.
            var eventGroup = headerItem?.Tag as SortableTreeViewItem;
            if (eventGroup == null) return;

            // this prevents resetting of the label color when programatically setting the checkboxes
            _setGroup = false;

            // Only boxes that differ from the group's new state are touched; a null
            // (indeterminate) event box counts as not checked and is set when checking.
            if (headerItem.IsChecked != null && headerItem.IsChecked.Value)
                // setting element as being checked
                foreach (var checkBox in eventGroup.Items.OfType<CheckBox>()
                    .Where(checkBox => checkBox.IsChecked == null || !checkBox.IsChecked.Value))
                    checkBox.IsChecked = true;
            else
                // setting element as being unchecked
                foreach (var element in eventGroup.Items.OfType<CheckBox>()
                    .Where(checkBox => checkBox.IsChecked != null && checkBox.IsChecked.Value))
                    element.IsChecked = false;

            // Restored before the head update so later single-box clicks recompute their group
            // again.
            _setGroup = true;
            // The per-child updates of the head box were skipped while the flag was cleared, so
            // the head is recomputed once here.
            UpdateHeadCheckBox();
        }

        /// <summary>
        /// Runs for every event box change: calls the subsystem to enable or disable that event
        /// kind, reverts the box if the call throws, then recomputes the group box and the head
        /// box.
        /// </summary>
        private void EventTreeViewItemChecked(object o, RoutedEventArgs args)
        {
            // Handles are ignored flag is used to ignore tree changes due to revert of user action
            if (_ignoreCheck)
            {
                return;
            }

            var checkBox = o as CheckBox;
            var dataTag = checkBox?.Tag as TreeViewData;
            if (dataTag == null) return;

            if (checkBox.IsChecked != null && checkBox.IsChecked.Value)
            {
                try
                {
                    // Turns on monitoring for the single event kind held in the box's
                    // TreeViewData.
                    MainWindow.MonitorSubsystem.EnableMonitorEvents(dataTag.MonitorEventKind);
                }
                catch (Exception ex)
                {
                    // Raised before the revert below, because flipping IsChecked re-enters this
                    // handler through Unchecked or Checked.
                    _ignoreCheck = true;
                    MessageBox.Show(MainWindow.WindowInstance,
                         $"Error turning on monitoring for {checkBox.Content}\n" +
                                    RTX64Exception.GetExtendedExceptionMessage(ex),
                        Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    // Example: the user checks a box, enabling throws, the box goes back to
                    // unchecked, and the re-entered handler returns at once, so no disable call
                    // follows.
                    checkBox.IsChecked = !checkBox.IsChecked;
                    _ignoreCheck = false;
                }
            }
            else if (checkBox.IsChecked != null)
            {
                // Reached only for false; a null state, possible only when set from code, makes
                // neither call.
                try
                {
                    MainWindow.MonitorSubsystem.DisableMonitorEvents(dataTag.MonitorEventKind);
                }
                catch (Exception ex)
                {
                    _ignoreCheck = true;
                    MessageBox.Show(MainWindow.WindowInstance,
                        $"Error turning off monitoring for {checkBox.Content}\n" +
                                    RTX64Exception.GetExtendedExceptionMessage(ex),
                        Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    checkBox.IsChecked = !checkBox.IsChecked;
                    _ignoreCheck = false;
                }
            }

            // Handle partial check or not check parent check
            var count = dataTag.Item.Items.Count;
            // Only CheckBox children are counted as checked, while the total includes every child
            // of the group.
            var checkedCount = dataTag.Item.Items.OfType<CheckBox>()
                .Count(itemCheckBox => itemCheckBox.IsChecked != null && itemCheckBox.IsChecked.Value);

            // A group with no children leaves the group box and the head box unchanged.
            if (count <= 0) return;
            if (!(dataTag.Item.Header is CheckBox parentHoldingThisCheckBox))
                return;
            // When the group handler is setting its children, it makes the group and head updates
            // itself once it is done.
            if (!_setGroup)
                return;

            // If all items are checked, set parent checkbox, too.
            if (count == checkedCount)
            {
                // Example: a group of 4 with all 4 checked becomes checked, with 0 checked it
                // becomes unchecked, and with 2 checked it becomes indeterminate.
                if (parentHoldingThisCheckBox.IsChecked == null || !parentHoldingThisCheckBox.IsChecked.Value)
                    parentHoldingThisCheckBox.IsChecked = true;
            }
            else if (checkedCount == 0)
            {
                if (parentHoldingThisCheckBox.IsChecked == null || parentHoldingThisCheckBox.IsChecked.Value)
                    parentHoldingThisCheckBox.IsChecked = false;
            }
            else
            {
                parentHoldingThisCheckBox.IsChecked = null;
            }

            // The head box is recomputed after every single box change that reaches this point.
            UpdateHeadCheckBox();
        }

        /// <summary>
        /// Reads the enabled event kinds from the subsystem and sets every box to match, without
        /// letting those changes call the subsystem back.
        /// </summary>
        public void UpdateEventStatus()
        {
            // Disable all events from resulting in a call to this function here, get the current data, and update the form
            var previousIgnoreCheck = _ignoreCheck;
            // The previous value is saved and put back in the finally block, so a call made while
            // the flag is already raised, such as during a revert, does not clear it too early.
            _ignoreCheck = true;
            try
            {
                MF_EVENT_KIND[] monitorEvents;
                try
                {
                    monitorEvents = MainWindow.MonitorSubsystem.GetMonitorEvents();
                }
                catch (Exception)
                {
                    // If the first query throws, the query is retried with the argument true. Any
                    // exception from the retry reaches the caller, after the flag is restored.
                    monitorEvents = MainWindow.MonitorSubsystem.GetMonitorEvents(true);
                }

                // Update the tree
                UpdateEventEnableTree(monitorEvents, EventTree);
            }
            finally
            {
                _ignoreCheck = previousIgnoreCheck;
            }
        }

        /// <summary>
        /// Sets the head box from the event boxes of every group: checked if all are checked,
        /// unchecked if none are, indeterminate otherwise.
        /// </summary>
        [SuppressMessage("Code Quality", "IDE0051:Remove unused private members", Justification = "<Pending>")]
        private void UpdateHeadCheckBox()
        {
            // Update head checkbox: it is false, unless all its children are true: so, 3 possibilities
            var headerItem = (SortableTreeViewItem) EventTree.Items[0];
            // Groups are the head item's children; their own children are the event boxes that are
            // counted.
            var treeViewItems = headerItem.Items.Cast<SortableTreeViewItem>().ToList();

            var checkedCount = 0;
            var notCheckedCount = 0;
            foreach (var groupItem in treeViewItems)
            {
                if (groupItem.Items.Count <= 0) continue;
                foreach (var item in groupItem.Items.OfType<SortableCheckBox>())
                {
                    // A null event box is counted in neither total.
                    if (item.IsChecked != null && (bool)item.IsChecked)
                    {
                        ++checkedCount;
                    }
                    else if (item.IsChecked != null && !item.IsChecked.Value)
                    {
                        ++notCheckedCount;
                    }

                    // Checkboxes can be checked individually by clicking on items. We need two separate counts to know if at
                    // least once such items is true and at least one such item is false. Then, in this case we set the check
                    // state to "indeterminate". Notice that we don't use mixed. Mixed means that state is not defined and the
                    // checkbox should be let to platform to chose visual representation. In Win, it's sometime empty square,
                    // sometimes square with a check mark inside.
                    if (checkedCount <= 0 || notCheckedCount <= 0)
                        continue;
                    ((CheckBox)headerItem.Header).IsChecked = null;
                    // Once one checked and one unchecked box have been seen, the result cannot
                    // change, so the scan stops early.
                    return;
                }
            }

            // Each branch writes only when the head box differs, so the head handlers fire only on
            // a real change; with no counted boxes at all, both totals are 0 and the head becomes
            // indeterminate.
            if (notCheckedCount == 0 && checkedCount > 0)
            {
                if (((CheckBox)headerItem.Header).IsChecked != null && ((CheckBox)headerItem.Header).IsChecked.Value)
                    return;
                ((CheckBox) headerItem.Header).IsChecked = true;
            }
            else if (notCheckedCount > 0 && checkedCount == 0)
            {
                if (((CheckBox)headerItem.Header).IsChecked != null && !((CheckBox)headerItem.Header).IsChecked.Value)
                    return;
                ((CheckBox) headerItem.Header).IsChecked = false;
            }
            else
            {
                if (((CheckBox)headerItem.Header).IsChecked != null)
                    ((CheckBox) headerItem.Header).IsChecked = null;
            }
        }

        /// <summary>
        /// Sets each event box to whether its kind appears in the given array, then sets each group
        /// box and the head box from the results using the same three-state rule as the handlers.
        /// </summary>
        [SuppressMessage("Code Quality", "IDE0051:Remove unused private members", Justification = "<Pending>")]
        private static void UpdateEventEnableTree(MF_EVENT_KIND[] enabledEvents, TreeView eventTree)
        {
            // Update head checkbox: it is false, unless all its children are true: so, 3 possibilities
            var headerItem = (SortableTreeViewItem) eventTree.Items[0];
            var tvis = headerItem.Items.Cast<SortableTreeViewItem>().ToList();

            var checkedCount = 0;
            var notCheckedCount = 0;
            foreach (var groupItem in tvis)
            {
                var count = groupItem.Items.Count;
                if (count <= 0) continue;
                var checkedItemsCount = 0;
                foreach (var eventCheckBox in groupItem.Items.OfType<SortableCheckBox>())
                {
                    bool isEventEnabled;
                    // Accepts both Tag forms: the TreeViewData set by BuildEventTree and the raw
                    // event kind the tree items carry before that.
                    if (eventCheckBox.Tag is TreeViewData treeViewData)
                    {
                        var monitorEventKind = treeViewData.MonitorEventKind;
                        isEventEnabled = enabledEvents.Contains(monitorEventKind);
                    }
                    else
                    {
                        var monitorEventKind = (MF_EVENT_KIND) eventCheckBox.Tag;
                        isEventEnabled = enabledEvents.Contains(monitorEventKind);
                    }

                    // Checkboxes can be checked individually by clicking on items. We need two separate counts to know if at
                    // least once such items is true and at least one such item is false. Then, in this case we set the check
                    // state to "indeterminate". Notice that we don't use mixed. Mixed means that state is not defined and the
                    // checkbox should be let to platform to chose visual representation. In Win, it's sometime empty square,
                    // sometimes square with a check mark inside.
                    if (!isEventEnabled)
                        ++notCheckedCount;
                    else
                        ++checkedCount;
                    // Writes only when the box is null or differs, so boxes that already match
                    // raise no events.
                    if (eventCheckBox.IsChecked == null || eventCheckBox.IsChecked != isEventEnabled)
                        eventCheckBox.IsChecked = isEventEnabled;
                    if (eventCheckBox.IsChecked != null && eventCheckBox.IsChecked.Value)
                        ++checkedItemsCount;
                }

                // Handle partial check or not check parent check
                if (!(groupItem.Header is CheckBox parentHoldingThisCheckBox))
                    continue;
                // Setting a group box here raises the group handler, which changes only children
                // that differ; the children were just set to match, so nothing further changes
                // there.
                if (count == checkedItemsCount)
                    parentHoldingThisCheckBox.IsChecked = true;
                else if (checkedItemsCount == 0)
                    parentHoldingThisCheckBox.IsChecked = false;
                else
                    parentHoldingThisCheckBox.IsChecked = null;
            }

            // The head rule here counts enabled kinds rather than box states; example: 3 enabled
            // and 0 disabled gives checked, 0 and 5 gives unchecked, 2 and 5 gives indeterminate.
            if (notCheckedCount == 0 && checkedCount > 0)
            {
                if (((CheckBox)headerItem.Header).IsChecked != null && ((CheckBox)headerItem.Header).IsChecked.Value)
                    return;
                ((CheckBox) headerItem.Header).IsChecked = true;
            }
            else if (notCheckedCount > 0 && checkedCount == 0)
            {
                if (((CheckBox)headerItem.Header).IsChecked != null && !((CheckBox)headerItem.Header).IsChecked.Value)
                    return;
                ((CheckBox) headerItem.Header).IsChecked = false;
            }
            else
            {
                if (((CheckBox)headerItem.Header).IsChecked != null)
                    ((CheckBox) headerItem.Header).IsChecked = null;
            }
        }

        /// <summary>
        /// Keyboard handling for group items: Up and Down move between event boxes inside an
        /// expanded group or to the neighbouring entry of the top-level list, Space and Enter
        /// toggle, Right and Left expand and collapse.
        /// </summary>
        [SuppressMessage("Code Quality", "IDE0051:Remove unused private members", Justification = "<Pending>")]
        private static void TreeViewItemOnPreviewKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            var treeViewItem = sender as TreeViewItem;
            if (treeViewItem == null) return;
            // The position in the top-level list is used for the moves that leave the group;
            // IndexOf gives -1 when the item is not found there.
            var index = EventTreeView.IndexOf(treeViewItem as SortableTreeViewItem);
            var expanded = false;

            switch (keyEventArgs.Key)
            {
                // Walks the children from the bottom up: after the focused box is found, the next
                // box met is the one above it and takes focus.
                case Key.Up:
                    if (treeViewItem.IsExpanded)
                    {
                        for (var i = treeViewItem.Items.Count - 1; i >= 0; i--)
                        {
                            var checkBox = treeViewItem.Items[i] as CheckBox;
                            if (checkBox == null) continue;
                            if (expanded)
                            {
                                checkBox.Focus();
                                checkBox.InvalidateVisual();
                                keyEventArgs.Handled = true;
                                return;
                            }

                            if (!checkBox.IsFocused) continue;
                            expanded = true;
                        }

                        // The focused box was the group's first one, so focus goes up to the group
                        // item.
                        if (expanded)
                        {
                            treeViewItem.Focus();
                            return;
                        }
                    }

                    // Wraps around: with 3 entries, moving up from index 0 sets index to 3 and
                    // selects entry 2.
                    if (index - 1 < 0)
                        // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
                        index = EventTreeView.Count;
                    var previousWidgetTViNode = EventTreeView[index - 1];
                    previousWidgetTViNode.IsSelected = true;
                    // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
                    previousWidgetTViNode.Focus();
                    keyEventArgs.Handled = true;
                    break;
                // Tab behaves like Down.
                case Key.Down:
                case Key.Tab:
                    if (treeViewItem.IsExpanded)
                    {
                        // Walks forward: the box after the focused one takes focus; if the focused
                        // box is the last one, the loop ends and focus leaves the group.
                        foreach (var item in treeViewItem.Items)
                            if (expanded)
                            {
                                var checkBox = (CheckBox) item;
                                checkBox.Focus();
                                checkBox.InvalidateVisual();
                                keyEventArgs.Handled = true;
                                return;
                            }
                            else
                            {
                                var checkBox = (CheckBox) item;
                                if (checkBox.IsFocused) expanded = true;
                            }

                        // No child had focus, so focus enters the group at its first child when
                        // that child is a CheckBox.
                        if (!expanded)
                        {
                            if (treeViewItem.Items[0] is CheckBox nextCheckBox)
                            {
                                nextCheckBox.Focus();
                                nextCheckBox.InvalidateVisual();
                                keyEventArgs.Handled = true;
                            }

                            return;
                        }
                    }

                    // Wraps around: from the last entry, index becomes -1 and entry 0 is selected.
                    if (index + 1 >= EventTreeView.Count)
                        index = -1;
                    var nextWidgetTViNode = EventTreeView[index + 1];
                    nextWidgetTViNode.IsSelected = true;
                    // ReSharper disable once PossiblyImpureMethodCallOnReadonlyVariable
                    nextWidgetTViNode.Focus();
                    keyEventArgs.Handled = true;
                    break;
                case Key.Space:
                case Key.Enter:
                {
                    // A focused event box is flipped on its own; its handler then enables or
                    // disables that event.
                    foreach (var checkboxItem in treeViewItem.Items.Cast<CheckBox>().Where(checkboxItem => checkboxItem.IsFocused))
                    {
                        checkboxItem.IsChecked = !checkboxItem.IsChecked;
                        keyEventArgs.Handled = true;
                        return;
                    }

                    // Check or uncheck all children if parent is careting
                    if (!(treeViewItem.Header is CheckBox parent))
                        break;

                    // If all or none is checked, just flip, following Windows behavior.
                    var setChild = (parent.IsChecked == null || !parent.IsChecked.Value);

                    // Example: a group box that is unchecked or indeterminate sets every child to
                    // checked, and a checked one sets every child to unchecked.
                    foreach (CheckBox child in treeViewItem.Items)
                        child.IsChecked = setChild;
                    keyEventArgs.Handled = true;
                    break;
                }
                // Right only expands; on an already expanded group the key is left unhandled.
                case Key.Right:
                    // Handle expanding parent
                    if (!treeViewItem.IsExpanded)
                    {
                        treeViewItem.IsExpanded = true;
                        keyEventArgs.Handled = true;
                    }

                    break;
                // Left only collapses; on a collapsed group the key is left unhandled.
                case Key.Left:
                    // Handle collapsing parent
                    if (treeViewItem.IsExpanded)
                    {
                        treeViewItem.IsExpanded = false;
                        keyEventArgs.Handled = true;
                    }

                    break;
                // These keys are left unhandled, so they keep routing to the tree's own handling.
                case Key.Prior:
                case Key.Next:
                case Key.End:
                case Key.Home:
                    break;
            }
        }

        /// <summary>
        /// Builds and binds the tree, then syncs it with the subsystem; the first load in the
        /// process shows a forced wait cursor until both steps are done.
        /// </summary>
        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            if (!_loadedOnce)
            {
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
        /// Sets the tree height from the window height, syncs the boxes with the subsystem, and
        /// allows edits only when the subsystem is Enabled or Disabled.
        /// </summary>
        public void UpdateUserInterface()
        {
            // Example: a window 800 units high gives a tree at most 582 high.
            EventTree.MaxHeight = MainWindow.WindowInstance.ActualHeight - 218;
            var enableSet = (MainWindow.MonitorSubsystem.State == MonitorState.Enabled ||
                             MainWindow.MonitorSubsystem.State == MonitorState.Disabled);
            UpdateEventStatus();
            EventTree.IsEnabled = enableSet;
            IncludeNetworkEvents.IsEnabled = enableSet;
            // The argument passed is true when the subsystem is in neither state; the network box
            // then shows whether the Network bit is in the result.
            var previousState = MainWindow.MonitorSubsystem.GetEnabledComponents(!enableSet);
            IncludeNetworkEvents.IsChecked = (previousState & MonitorComponent.Network) != 0;
        }

        /// <summary>
        /// Runs when the network box is checked, including when UpdateUserInterface sets it, and
        /// enables the Network component only when the subsystem is editable and the bit is not
        /// already set, so a sync makes no redundant call.
        /// </summary>
        [SuppressMessage("Code Quality", "IDE0051:Remove unused private members", Justification = "<Pending>")]
        private void IncludeNetworkEvents_OnChecked(object sender, RoutedEventArgs e)
        {
            if (!(MainWindow.MonitorSubsystem.State == MonitorState.Enabled ||
                  MainWindow.MonitorSubsystem.State == MonitorState.Disabled))
                return;
            if (0 == (MainWindow.MonitorSubsystem.GetEnabledComponents() & MonitorComponent.Network))
                MainWindow.MonitorSubsystem.EnableComponents(MonitorComponent.Network, true);
        }

        /// <summary>
        /// Counterpart of the checked handler: disables the Network component only when the
        /// subsystem is editable and the bit is currently set.
        /// </summary>
        [SuppressMessage("Code Quality", "IDE0051:Remove unused private members", Justification = "<Pending>")]
        private void IncludeNetworkEvents_OnUnchecked(object sender, RoutedEventArgs e)
        {
            if (!(MainWindow.MonitorSubsystem.State == MonitorState.Enabled ||
                  MainWindow.MonitorSubsystem.State == MonitorState.Disabled))
                return;
            if ((MainWindow.MonitorSubsystem.GetEnabledComponents() & MonitorComponent.Network) != 0)
                MainWindow.MonitorSubsystem.EnableComponents(MonitorComponent.Network, false);
        }
    }
}
