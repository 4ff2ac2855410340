/*
 * A user control that shows one text value either as read-only text or as an editable box with a
 * browse button, switching between the two through EditMode and keeping both views filled through
 * Text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Interaction logic for BrowseEditText.xaml
    /// </summary>
    public partial class BrowseEditText : UserControl
    {
        private bool _editMode;

		public bool EditMode
		{
			get { return _editMode; }
			set
			{
                // Edit mode sticks only when Security.IsUserAdministrator is true, so other users
                // always get the read-only view. Hidden keeps each control's layout space, so the
                // control does not resize when toggled.
                _editMode = value && Security.IsUserAdministrator;
                TextBlockText.Visibility = _editMode ? Visibility.Hidden : Visibility.Visible;
                TextEditText.Visibility = _editMode ? Visibility.Visible : Visibility.Hidden;
                BrowseButton.Visibility = _editMode ? Visibility.Visible : Visibility.Hidden;
                if (_editMode)
                {
                    // Focus moves to whichever view is showing, within this control's focus scope.
                    FocusManager.SetFocusedElement(TextEditText, this);
                }
                else
                {
                    FocusManager.SetFocusedElement(TextBlockText, this);
                }
			}
		}
        private string _text;
		public string Text
		{
			get { return _text; }
			set 
			{ 
                _text = value;
                // Both views get the value so that switching modes later shows the same text
                // without copying between them.
                TextBlockText.Text = Text;
                TextEditText.Text = Text;
            }
		}

        public BrowseEditText()
        {
            InitializeComponent();
            // Running the setter here applies the read-only visibility and focus as soon as the
            // page is built.
            EditMode = false;
        }
    }
}
