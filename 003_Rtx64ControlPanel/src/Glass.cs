/*
 * Keeps per-object glass margins in an attached property and uses them to extend the DWM frame
 * into a window's client area. A caller stores margins with SetGlassMargin, then calls the public
 * ExtendGlassFrame once the window is shown. That call reads the margins back from the window and
 * checks that desktop composition is on. It then makes the background transparent on both the WPF
 * and Win32 sides before passing the margins to DwmExtendFrameIntoClientArea.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

using System.Windows.Controls;

using IntervalZero.RTX64.Applications.Controls;

namespace Rtx64ControlPanel
{
   
    public class Glass : DependencyObject
    {

        public static readonly DependencyProperty MarginsProperty =
            DependencyProperty.RegisterAttached("Margins", typeof(GlassMargin), typeof(Glass),
            new UIPropertyMetadata(new GlassMargin()));

        public static GlassMargin GetGlassMargin(DependencyObject obj)
        {
            return obj.GetValue(MarginsProperty) as GlassMargin;
        }

        public static void SetGlassMargin(DependencyObject obj, GlassMargin value)
        {
            obj.SetValue(MarginsProperty, value);
        }

        public static bool ExtendGlassFrame(DependencyObject obj)
        {
            Window window = obj as Window;
            // Anything that is not a Window yields false, with no transparency or native call
            // applied.
            return (window != null && ExtendGlassFrame(window, GetGlassMargin(window)));
        }

        private static bool ExtendGlassFrame(Window window, GlassMargin margins)
        {
            // With composition off nothing is changed and false is returned, so callers must treat
            // false as "no glass" rather than an error.
            if (!NativeMethods.DwmIsCompositionEnabled())
                return false;

            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            // The handle stays zero until the window has been shown, which is why this throws
            // instead of returning false.
            if (hwnd == IntPtr.Zero)
                throw new InvalidOperationException("The Window must be shown before extending glass.");

            // Set the background to transparent from both the WPF and Win32 perspectives
            HwndSource source = HwndSource.FromHwnd(hwnd);
            if (source != null && source.CompositionTarget != null)
                source.CompositionTarget.BackgroundColor = Colors.Transparent;
            window.Background = Brushes.Transparent;

            // Copied into a local because a ref argument must be a variable and cannot be a
            // property.
            MARGINS mgns = margins.Margin;
            NativeMethods.DwmExtendFrameIntoClientArea(hwnd, ref mgns);

            return true;
        }
    }
}
