/*
 * Shows the subsystem's search path as a list of folder rows and writes the edited list back
 * through the search path command. On load the page registers itself and its help page with
 * RoutedCommands and fills the list. Add appends a row in edit mode and selects it, and Remove
 * drops the selected row. Apply joins every row's folder with semicolons, in list order, and
 * executes the command. The three buttons are enabled only while that command can execute.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Rtx64ControlPanel
{
    public partial class SearchPath : Page
    {
        public SearchPath()
        {
            InitializeComponent();
        }

        private void SearchPathLoaded(object sender, RoutedEventArgs e)
        {
            RoutedCommands.CurrentPage = this;
            RoutedCommands.Html5HelpPage = "1002";
            UpdateSearchPathGui();
        }

        /// <summary>
        /// One row a folder of the subsystem's search path.
        /// </summary>
        public void UpdateSearchPathGui()
        {
            // Clearing first keeps a repeated call from adding the same folders twice.
            SearchPathList.Items.Clear();
            foreach (var dir in RoutedCommands.ConfigSubsystem.SearchPath)
            {
                SearchPathList.Items.Add(new ListBoxItem { Content = new BrowseEditText { Text = dir, EditMode = false } });
            }
            bool canSet = RoutedCommands.SearchPathCmd.CanExecute(null, this);
            AddButton.IsEnabled = RemoveButton.IsEnabled = ApplyButton.IsEnabled = canSet;
        }

        private void AddClick(object sender, RoutedEventArgs e)
        {
            var row = new ListBoxItem { Content = new BrowseEditText { EditMode = true } };
            SearchPathList.Items.Add(row);
            SearchPathList.SelectedItem = row;
        }

        private void RemoveClick(object sender, RoutedEventArgs e)
        {
            SearchPathList.Items.Remove(SearchPathList.SelectedItem);
        }

        /// <summary>
        /// Sets the folders of the rows, in their order, as the search path.
        /// </summary>
        private void ApplyClick(object sender, RoutedEventArgs e)
        {
            // A row in edit mode, such as one from AddClick, gives the text of its edit box, and
            // other rows give their Text.
            var dirs = SearchPathList.Items.OfType<ListBoxItem>().Select(row => (BrowseEditText)row.Content)
                .Select(folder => folder.EditMode ? folder.TextEditText.Text : folder.Text);
            RoutedCommands.SearchPathCmd.Execute(string.Join(";", dirs), RoutedCommands.BoundWindow);
        }
    }
}
