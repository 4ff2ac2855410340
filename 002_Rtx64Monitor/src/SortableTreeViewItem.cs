/*
 * Orders tree items by their SortableCheckBox headers so that a list of them can be sorted
 * alphabetically; if either header is some other type, the two items count as equal.
 */
using System.Windows.Controls;

namespace Rtx64Monitor
{
    public sealed class SortableTreeViewItem : TreeViewItem, System.IComparable<SortableTreeViewItem>
    {
        public int CompareTo(SortableTreeViewItem other)
        {
            if (!(Header is SortableCheckBox) || !(other.Header is SortableCheckBox))
            {
                return 0;
            }

            var header = (SortableCheckBox) Header;
            var otherHeader = (SortableCheckBox) other.Header;

            return header.CompareTo(otherHeader);
        }

    }
}
