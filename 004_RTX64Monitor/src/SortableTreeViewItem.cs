using System;
using System.Windows.Controls;

namespace Rtx64Monitor
{
    /// <summary>
    /// Inherits from TreeViewItem and provides an IComparable interface
    /// allowing the tree view items to be sorted alphabetically, ignoring case.
    /// </summary>
    public sealed class SortableTreeViewItem : TreeViewItem, IComparable<SortableTreeViewItem>
    {
        public int CompareTo(SortableTreeViewItem other)
        {
            // Items whose headers are not both sortable checkboxes compare as equal, so their
            // relative order is not defined by this comparison.
            if(!(this.Header is SortableCheckBox && other.Header is SortableCheckBox))
            {
                return 0;
            }

            SortableCheckBox thisSortableTreeViewItemHeader = this.Header as SortableCheckBox;
            SortableCheckBox otherSortableTreeViewHeader = other.Header as SortableCheckBox;

            return thisSortableTreeViewItemHeader.CompareTo(otherSortableTreeViewHeader);
        }
    }
}
