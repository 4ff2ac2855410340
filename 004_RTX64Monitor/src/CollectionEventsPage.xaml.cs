using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IntervalZero.RTX64;
using IntervalZero.RTX64.Monitor;
using IntervalZero.RTX64.Monitor.Subsystem;
using RTX64Monitor.Properties;

namespace Rtx64Monitor {
    /// <summary>
    ///     Interaction logic for CollectionEventsPage.xaml.  This page allows the user to set the events to be collected.
    /// </summary>
    public partial class CollectionEventsPage : IMonitorPage {
        /// <summary>
        /// Set while check states are changed from code (refreshing from the subsystem, or undoing
        /// a failed toggle) so that EventTreeViewItemChecked does not call the subsystem again for
        /// those changes.
        /// </summary>
        private static bool _ignoreCheck;

        private static bool _loadedOnce;
        [SuppressMessage( "Microsoft.Performance", "CA1623:PropertyReturnTypeShouldMatchExpectedType" )]
        private static List<SortableTreeViewItem> EventTreeView { get; set; }
        /// <summary>
        /// Cleared while a group checkbox pushes its state to its children, so each child's handler
        /// does not recompute the group checkbox partway through the loop.
        /// </summary>
        private static bool _setGroup = true;

        public CollectionEventsPage() {
            this.InitializeComponent();
            // Registers this instance as the main window's current page.
            MainWindow.CurrentPage = this;
        }

        /// <summary>
        ///     Build the event tree.
        /// </summary>
        private void BuildEventTree() {
            if( EventTreeView == null ) {
                // Create a new instance and set the event tree item source.
                EventTreeView = TreeFactory.CreateSortableTreeViewItems( false );
                // Only groups that have at least one item get formatted and handlers attached;
                // empty groups keep their raw header.
                foreach( SortableTreeViewItem s in EventTreeView.Select( treeViewItem => new {
                    treeViewItem,
                    count = treeViewItem.Items.Count
                } ).Where( e => e.count > 0 ).Select( e => e.treeViewItem ) ) {
                    // Format items in the group.
                    if( s.Header is SortableCheckBox ) {
                        var groupItemCheckBox = s.Header as SortableCheckBox;
                        groupItemCheckBox.Content = groupItemCheckBox.Content.ToString().Trim();
                    }
                    s.Tag = EventTreeView;
                    s.PreviewKeyDown += TreeViewItemOnPreviewKeyDown;
                    foreach( SortableCheckBox itemCheckBox in s.Items.OfType<SortableCheckBox>() ) {
                        var kind = (MF_EVENT_KIND)itemCheckBox.Tag;
                        itemCheckBox.Content = MonitorEvent.GetEventTypeString( (UInt32)kind ).Trim();
                        itemCheckBox.IsThreeState = false;
                        itemCheckBox.Cursor = Cursors.Hand;
                        itemCheckBox.Tag = new TreeViewData( s, (MF_EVENT_KIND)itemCheckBox.Tag );
                        // set the checkbox event handlers
                        itemCheckBox.Checked += EventTreeViewItemChecked;
                        itemCheckBox.Unchecked += EventTreeViewItemChecked;
                    }
                    if( s.Header is CheckBox ) {
                        var groupCheckBox = s.Header as CheckBox;
                        groupCheckBox.IsThreeState = false;
                        groupCheckBox.Cursor = Cursors.Hand;
                        // The tree item is kept on the group checkbox so its handler can reach the
                        // children.
                        groupCheckBox.Tag = s;
                        // set check box event handlers
                        groupCheckBox.Checked += EventTreeViewGroupItemChecked;
                        groupCheckBox.Unchecked += EventTreeViewGroupItemChecked;
                    }
                }
            }
            // Reassigned on every load, but it is the same list instance each time.
            EventTree.ItemsSource = EventTreeView;
            // Force a re-render.
            InvalidateVisual();
        }

        /// <summary>
        ///     Handles the event when a group check box is checked or unchecked.
        /// </summary>
        /// <param name="o">The sender object.</param>
        /// <param name="args">The event arguments.</param>
        private static void EventTreeViewGroupItemChecked( object o, RoutedEventArgs args ) {
            var checkBox = o as CheckBox;
            if( checkBox == null ) {
                return;
            }
            var treeViewItem = checkBox.Tag as SortableTreeViewItem;
            if( treeViewItem == null ) {
                return;
            }
            // Children still enable or disable their own events one by one; only the group
            // recomputation is skipped.
            _setGroup = false;
            // Check all child items if a group checkbox has been checked.
            if( checkBox.IsChecked != null && checkBox.IsChecked.Value ) {
                // Only children whose state actually changes are touched, so unchanged events are
                // not re-sent to the subsystem.
                foreach( CheckBox checkBoxItem in treeViewItem.Items.OfType<CheckBox>().Where( checkBoxItem => checkBoxItem.IsChecked == null || !checkBoxItem.IsChecked.Value ) ) {
                    checkBoxItem.IsChecked = true;
                }
            } else {
                foreach( CheckBox checkBoxItem in treeViewItem.Items.OfType<CheckBox>().Where( checkBoxItem => checkBoxItem.IsChecked != null && checkBoxItem.IsChecked.Value ) ) {
                    checkBoxItem.IsChecked = false;
                }
            }
            _setGroup = true;
        }

        /// <summary>
        ///     Handle the event to for a checkbox item being checked or unchecked
        /// </summary>
        /// <param name="o">The sender object.</param>
        /// <param name="args">The event arguments.</param>
        private void EventTreeViewItemChecked( object o, RoutedEventArgs args ) {
            if( _ignoreCheck ) {
                return;
            }
            var checkBox = o as CheckBox;
            if( checkBox == null ) {
                return;
            }
            // Check for type object for delayout events and unexpected return values.
            var tag = checkBox.Tag as TreeViewData;
            // Items not prepared by BuildEventTree carry no TreeViewData and are ignored.
            if( tag == null ) {
                return;
            }
            // Set or Reset event monitors in the run-time
            if( checkBox.IsChecked != null ) {
                if( checkBox.IsChecked.Value ) {
                    try {
                        MainWindow.MonitorSubsystem.EnableMonitorEvents( tag.MonitorEventKind, false );
                    } catch( Exception exception ) {
                        _ignoreCheck = true;
                        MessageBox.Show( MainWindow.WindowInstance,
                                         string.Format( "Error turning on monitoring for {0}\n{1}", checkBox.Content,
                                                        RTX64Exception.GetExtendedExceptionMessage( exception ) ), Title,
                                         MessageBoxButton.OK, MessageBoxImage.Error );
                        // Reverts the box to its previous state. _ignoreCheck keeps this revert
                        // from calling the subsystem a second time. The group sync below then sees
                        // the reverted state.
                        checkBox.IsChecked = !checkBox.IsChecked;
                        _ignoreCheck = false;
                    }
                } else {
                    try {
                        MainWindow.MonitorSubsystem.DisableMonitorEvents( tag.MonitorEventKind, false );
                    } catch( Exception exception ) {
                        _ignoreCheck = true;
                        MessageBox.Show( MainWindow.WindowInstance,
                                         string.Format( "Error turning off monitoring for {0}\n{1}", checkBox.Content,
                                                        RTX64Exception.GetExtendedExceptionMessage( exception ) ), Title,
                                         MessageBoxButton.OK, MessageBoxImage.Error );
                        checkBox.IsChecked = !checkBox.IsChecked;
                        _ignoreCheck = false;
                    }
                }
            }
            // Get the counts of events.
            int totalSubitems = tag.Item.Items.Count;
            // A group counts as fully checked only when every item is a checked CheckBox, because
            // the total counts all items.
            int checkedItemSubItems = tag.Item.Items.OfType<CheckBox>().Count( itemCheckBox => itemCheckBox.IsChecked != null && itemCheckBox.IsChecked.Value );
            // Do we have sub items?
            if( totalSubitems <= 0 ) {
                return;
            }
            // Get the group checkbox and verify it has been created.
            var groupCheckBox = tag.Item.Header as CheckBox;
            if( groupCheckBox == null ) {
                return;
            }
            // Ignore changes if we should not be checking the group.
            if( !_setGroup ) {
                return;
            }
            // Check all items in group and flip group checkbox.
            if( totalSubitems == checkedItemSubItems ) {
                // Moving from mixed to checked raises the group's Checked handler. It finds no
                // unchecked children, so nothing else changes.
                if( groupCheckBox.IsChecked == null || !groupCheckBox.IsChecked.Value ) {
                    groupCheckBox.IsChecked = true;
                }
            }
                // If all items are unchecked, flip the group checkbox.
            else if( checkedItemSubItems == 0 ) {
                if( groupCheckBox.IsChecked == null || groupCheckBox.IsChecked.Value ) {
                    groupCheckBox.IsChecked = false;
                }
            } else {
                // Null shows a mixed group. IsThreeState = false only stops clicks from cycling to
                // null, and setting null raises Indeterminate, which has no handler, so the
                // children are left alone.
                groupCheckBox.IsChecked = null;
            }
        }

        /// <summary>
        ///     Updates the 'checked' status of all event check boxes.
        /// </summary>
        public void UpdateEventStatus() {
            // Restores the previous value instead of clearing it, so a caller that already set the
            // flag keeps it.
            bool temporary = _ignoreCheck;
            _ignoreCheck = true;
            try {
                MF_EVENT_KIND[] currentCollectedEvents;
                try {
                    currentCollectedEvents = MainWindow.MonitorSubsystem.GetMonitorEvents( false );
                } catch( Exception ) {
                    // Retries with the other argument if the first query throws. A second failure
                    // propagates, after the flag is restored.
                    currentCollectedEvents = MainWindow.MonitorSubsystem.GetMonitorEvents( true );
                }
                UpdateEventEnableTree( currentCollectedEvents, EventTree );
            } finally {
                _ignoreCheck = temporary;
            }
        }

        /// <summary>
        ///     Update the 'checked' status of all event items in given tree.
        /// </summary>
        /// <param name="enabledEvents">The array of enabled events.</param>
        /// <param name="eventTree">The event tree.</param>
        private static void UpdateEventEnableTree( MF_EVENT_KIND[] enabledEvents, TreeView eventTree ) {
            // Iterate through all nodes, searching for group children having all checked or unchecked items.
            foreach( var o in eventTree.Items ) {
                var treeViewItem = o as SortableTreeViewItem;
                if( treeViewItem == null ) {
                    continue;
                }
                int totalSubItemCount = treeViewItem.Items.Count;
                if( totalSubItemCount <= 0 ) {
                    continue;
                }
                int checkedSubItemCount = 0;
                foreach( SortableCheckBox itemCheckBox in treeViewItem.Items.OfType<SortableCheckBox>() ) {
                    // Set the checkbox state.
                    bool checkedState;
                    // Items may still hold the raw event kind if the tree was not formatted by
                    // BuildEventTree, so both Tag forms are handled.
                    if( itemCheckBox.Tag is TreeViewData ) {
                        var kind = ( itemCheckBox.Tag as TreeViewData ).MonitorEventKind;
                        checkedState = enabledEvents.Contains( kind );
                    } else {
                        var kind = (MF_EVENT_KIND)itemCheckBox.Tag;
                        checkedState = enabledEvents.Contains( kind );
                    }
                    if( itemCheckBox.IsChecked == null || itemCheckBox.IsChecked != checkedState ) {
                        itemCheckBox.IsChecked = checkedState;
                    }
                    // See here if we need to update the parent checkbox.
                    if( itemCheckBox.IsChecked != null && itemCheckBox.IsChecked.Value ) {
                        checkedSubItemCount++;
                    }
                }
                var groupCheckBox = treeViewItem.Header as CheckBox;
                if( groupCheckBox == null ) {
                    continue;
                }
                // Setting the group box here does run the group handler. Its children already
                // match, and their handlers return early because _ignoreCheck is set.
                if( totalSubItemCount == checkedSubItemCount ) {
                    groupCheckBox.IsChecked = true;
                } else {
                    if( checkedSubItemCount == 0 ) {
                        groupCheckBox.IsChecked = false;
                    } else {
                        groupCheckBox.IsChecked = null;
                    }
                }
            }
        }

        /// <summary>
        ///     Handles the key for the tree control to facilitate checking and uncheching items.
        /// </summary>
        /// <param name="sender">The sender/source.</param>
        /// <param name="keyEventArgs"></param>
        private static void TreeViewItemOnPreviewKeyDown( object sender, KeyEventArgs keyEventArgs ) {
            var item = sender as TreeViewItem;
            if( item == null ) {
                return;
            }
            // Used to track the top level items in the tree
            int index = EventTreeView.IndexOf( item as SortableTreeViewItem );
            bool foundItemWithFocus = false;
            switch( keyEventArgs.Key ) {
                case Key.Right:
                    // Expand the present group item if not already expanded
                    if( item.IsExpanded ) {
                        break;
                    }
                    item.IsExpanded = true;
                    keyEventArgs.Handled = true;
                    break;

                case Key.Left:
                    // See if the present group item is already expanded and if so collapse it.
                    if( !item.IsExpanded ) {
                        break;
                    }
                    item.IsExpanded = false;
                    keyEventArgs.Handled = true;
                    break;

                case Key.Up:
                    // See if the group node we are on is expanded.
                    if( item.IsExpanded ) {
                        // walk backwards through present collection to see if we are on the first child node of expanded node
                        for( int i = item.Items.Count - 1; i >= 0; i-- ) {
                            var child = item.Items[i] as CheckBox;
                            if( child == null ) {
                                continue;
                            }
                            if( foundItemWithFocus ) {
                                child.Focus();
                                child.InvalidateVisual();
                                keyEventArgs.Handled = true;
                                return;
                            }
                            if( child.IsFocused ) {
                                // note to change focus to child node item in group
                                foundItemWithFocus = true;
                            }
                        }
                        // switch focus to group header
                        if( foundItemWithFocus ) {
                            item.Focus();
                            break;
                        }
                    }
                    // switch focus to previous root node or wrap around to last
                    index = ( index - 1 < 0 ) ? EventTreeView.Count : index;
                    EventTreeView[index - 1].IsSelected = true;
                    EventTreeView[index - 1].Focus();
                    keyEventArgs.Handled = true;
                    break;

                // Tab is treated like Down, so it moves through the tree.
                case Key.Tab:
                case Key.Down:
                    // See if the group node we are on is expanded.
                    if( item.IsExpanded ) {
                        // Walk forward through present control collection to see if we are on the last child node of group item
                        foreach( CheckBox child in item.Items ) {
                            if( foundItemWithFocus ) {
                                child.Focus();
                                child.InvalidateVisual();
                                keyEventArgs.Handled = true;
                                return;
                            }
                            if( child.IsFocused ) {
                                // note to change focus to child node item in group
                                foundItemWithFocus = true;
                            }
                        }
                        // switch focus to now first node in group
                        if( !foundItemWithFocus ) {
                            // Groups with this handler always have at least one item, so index 0
                            // exists.
                            var childCheckBox = item.Items[0] as CheckBox;
                            if( childCheckBox == null ) {
                                return;
                            }
                            childCheckBox.Focus();
                            childCheckBox.InvalidateVisual();
                            keyEventArgs.Handled = true;
                            return;
                        }
                    }
                    // switch focus to next root node or wrap around to first
                    index = ( index + 1 >= EventTreeView.Count ) ? -1 : index;
                    EventTreeView[index + 1].IsSelected = true;
                    EventTreeView[index + 1].Focus();
                    keyEventArgs.Handled = true;
                    break;
                case Key.Space:
                case Key.Return:
                    // Toggle check of child control that has focus or its group checkbox.
                    foreach( CheckBox checkboxItem in item.Items.Cast<CheckBox>().Where( checkboxItem => checkboxItem.IsFocused ) ) {
                        checkboxItem.IsChecked = !checkboxItem.IsChecked;
                        keyEventArgs.Handled = true;
                        return;
                    }
                    var groupCheckBox = item.Header as CheckBox;
                    if( groupCheckBox == null ) {
                        break;
                    }
                    // Toggle the child items according to group checkbox.
                    bool check = ( groupCheckBox.IsChecked != null ) ? ( !groupCheckBox.IsChecked.Value ) : true;
                    foreach( object child in item.Items ) {
                        var childCheckbox = child as CheckBox;
                        if( childCheckbox != null )
                            childCheckbox.IsChecked = check;
                    }
                    keyEventArgs.Handled = true;
                    break;
            }
        }

        /// <summary>
        ///     Handles the event when the page is loaded.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="e">The event data.</param>
        private void PageLoaded( object sender, RoutedEventArgs e ) {
            // If this page is loaded for the first time, set the mouse cursor.
            if( !_loadedOnce ) {
                // The wait cursor is shown only on the first load, when the tree is actually
                // built.
                MainWindow.WindowInstance.Cursor = Cursors.Wait;
                MainWindow.WindowInstance.ForceCursor = true;
            }
            BuildEventTree();
            UpdateUserInterface();
            if( _loadedOnce ) {
                return;
            }
            MainWindow.WindowInstance.Cursor = Cursors.Arrow;
            MainWindow.WindowInstance.ForceCursor = false;
            _loadedOnce = true;
        }

        /// <summary>
        ///     Updates the button/icon/text of this page.
        /// </summary>
        public void UpdateUserInterface() {
            // Update layout.
            EventTree.MaxHeight = MainWindow.WindowInstance.ActualHeight - 195;
            // See if we are running in real-time.
            bool runTime = ( MainWindow.MonitorSubsystem.State == MonitorState.Active ) ||
                           ( MainWindow.MonitorSubsystem.State == MonitorState.Paused );
            // Update checked status of event check boxes.
            UpdateEventStatus();
            // The tree is editable only while the subsystem is Active or Paused, but the boxes are
            // refreshed in every state.
            EventTree.IsEnabled = runTime;
        }
    }
}
