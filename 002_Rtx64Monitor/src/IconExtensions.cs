using System;
using System.Windows;
using System.Windows.Media;

namespace Rtx64Monitor
{
    internal static class IconExtensions
    {
        public static ImageSource ToImageSource(this System.Drawing.Icon icon)
        {
            // GetHbitmap creates a GDI bitmap that the garbage collector does not track. It is
            // deleted once the BitmapSource has been built from it.
            IntPtr bmpHandle;
            using (var bitmap = icon.ToBitmap())
                bmpHandle = bitmap.GetHbitmap();
            ImageSource ims = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(bmpHandle, IntPtr.Zero, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            NativeMethods.DeleteObject(bmpHandle);
            return ims;

        }


        public static int LineCount(this string str)
        {
            // Splitting on '\n' counts a trailing newline as an extra empty line. "a\nb\n" gives
            // 3; null or empty gives 0.
            return string.IsNullOrEmpty(str) ? 0 : str.Split(new[] { '\n' }).Length;
        }
    }
}
