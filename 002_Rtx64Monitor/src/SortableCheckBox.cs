/*
 * Lets WPF check boxes be sorted by their Content text, compared case-insensitively under the
 * current culture; a null or non-CheckBox argument sorts before this box.
 */
using System.Windows.Controls;

namespace Rtx64Monitor
{
    public sealed class SortableCheckBox : CheckBox, System.IComparable, System.IComparable<CheckBox>
    {
        public int CompareTo(object obj)
        {
            var checkBoxObject = obj as CheckBox;
            return CompareTo(checkBoxObject);
        }

        public int CompareTo(CheckBox other)
        {
            if (other == null)
            {
                return 1;
            }
            return string.Compare(Content.ToString(), other.Content.ToString(), System.StringComparison.CurrentCultureIgnoreCase);
        }     
    }    
}
