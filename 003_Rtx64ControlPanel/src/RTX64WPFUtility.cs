using System.Linq;
using System.Windows.Input;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Key filters of the text boxes.
    /// </summary>
    public static class RTX64WPFUtility
    {
        /// <summary>
        /// Lets only digits and dots into an IPv4 address box.
        /// </summary>
        public static void RtxUtil_PreviewTextInputLimitKeyToIPV4(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !e.Text.All(c => char.IsDigit(c) || c == '.');
        }

        public static void RtxUtil_PreviewKeyDownDiscardSpacebar(object sender, KeyEventArgs e)
        {
            e.Handled = e.Key == Key.Space;
        }
    }
}
