/*
 * Helpers for the exception dialog that turn a GDI+ icon into a WPF image and count the lines of a
 * text.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Rtx64Monitor
{
    internal static class IconExtensions
    {
        public static ImageSource ToImageSource(this Icon icon)
        {
            var bitmap = icon.ToBitmap();
            // GetHbitmap creates a GDI bitmap handle, which is freed with DeleteObject once WPF
            // has built its bitmap from it; the intermediate Bitmap is disposed as well.
            var hBitmap = bitmap.GetHbitmap();
            var wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, System.IntPtr.Zero, Int32Rect.Empty,
                                                                  BitmapSizeOptions.FromEmptyOptions());
            NativeMethods.DeleteObject(hBitmap);
            bitmap.Dispose();
            return wpfBitmap;
        }

        /// <summary>
        /// Counts the parts separated by newline characters: two lines joined by one newline give
        /// 2, an empty string gives 1, and a trailing newline adds one more.
        /// </summary>
        public static int LineCount(this string str)
        {
            return str.Split('\n').Length;
        }
    }
}
