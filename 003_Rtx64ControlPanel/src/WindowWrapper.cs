using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using IntervalZero.RTX64.Rtapi64;
using IntervalZero.RTX64.Utility.Utility;
using System.Windows.Forms;
using System.Windows.Controls.Primitives;
using IntervalZero.RTX64.Monitoring.Monitor.Client;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Wraps a raw window handle so Windows Forms dialogs can be shown with a WPF window as owner.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        public WindowWrapper(System.IntPtr handle)
        {
            Handle = handle;
        }
        public IntPtr Handle { get; private set; }
    }
}
