using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Rtx64Monitor
{
    /// <summary>
    /// A display's working area, for sizing a window to fit on it.
    /// </summary>
    public class WpfScreen
    {
        private readonly Screen _screen;

        private WpfScreen(Screen screen)
        {
            _screen = screen;
        }

        public static WpfScreen Primary => new WpfScreen(Screen.PrimaryScreen);

        /// <summary>
        /// The display that holds the most of the window.
        /// </summary>
        public static WpfScreen GetScreenFrom(Window window)
        {
            return new WpfScreen(Screen.FromHandle(new WindowInteropHelper(window).Handle));
        }

        public Rect WorkingArea => new Rect(_screen.WorkingArea.X, _screen.WorkingArea.Y, _screen.WorkingArea.Width, _screen.WorkingArea.Height);
    }
}
