/*
 * Exposes a raw window handle through the Windows Forms IWin32Window interface, for APIs that
 * expect an owner window.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Controls.Primitives;

namespace Rtx64ControlPanel
{
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(System.IntPtr handle)
        {
            Handle = handle;
        }
        public IntPtr Handle { get; private set; }
    }
}
