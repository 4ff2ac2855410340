using System;
using System.Windows.Controls;

namespace Rtx64Monitor
{
    /// <summary>
    /// Used with the SortableTreeViewItem which provides an IComparable interface
    /// allowing the tree view items to be sorted alphabetically, ignoring case.
    /// </summary>
    public sealed class SortableCheckBox : CheckBox, IComparable<CheckBox>
    {
        public int CompareTo(CheckBox other)
        {
            // Orders by the displayed content using the current culture and ignoring case; Content
            // must be non-null on both boxes.
            return string.Compare(Content.ToString(), other.Content.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
