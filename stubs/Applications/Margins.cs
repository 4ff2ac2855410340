// Stand-in for the subsystem's shared WPF controls library: the window frame margins that the
// control panel hands to Windows' desktop window manager.
using System.Runtime.InteropServices;

namespace IntervalZero.RTX64.Applications.Controls
{
    [StructLayout(LayoutKind.Sequential)]
    public struct MARGINS
    {
        public int CxLeftWidth;
        public int CxRightWidth;
        public int CyTopHeight;
        public int CyBottomHeight;
    }
}
