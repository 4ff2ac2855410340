/*
 * Declares Win32 functions through P/Invoke from user32, kernel32, advapi32 and dwmapi. They cover
 * restoring a window and finding the foreground window's process, the token calls used to enable a
 * process privilege, Windows shutdown through ExitWindowsEx, and the DWM calls that test
 * composition and extend the window frame. The class is partial.
 */
using System;
using System.Runtime.InteropServices;
using IntervalZero.RTX64.Applications.Controls;

namespace Rtx64Monitor
{
    /// <summary>
    /// The Windows functions that the control panel calls beside the monitor's.
    /// </summary>
    internal static partial class NativeMethods
    {
        /// <summary>
        /// Only SW_RESTORE is declared; it is passed to ShowWindow to restore a minimized window.
        /// </summary>
        internal enum ShowWindowCommands
        {
            Restore = 9
        }

        /// <summary>
        /// Matches the Win32 TOKEN_PRIVILEGES structure with exactly one privilege: the count, the
        /// 64-bit LUID and its attributes. Pack = 1 keeps the fields together, as 16 bytes with no
        /// padding.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        internal struct TokPriv1Luid
        {
            public int Count;
            public long Luid;
            public int Attr;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ShowWindow(IntPtr hWnd, ShowWindowCommands nCmdShow);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// Returns the window's thread id and gives the owning process id as an out value, so a
        /// caller can compare the foreground window's process with another process.
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        [DllImport("kernel32.dll")]
        internal static extern IntPtr GetCurrentProcess();

        /// <summary>
        /// SetLastError = true lets Marshal.GetLastWin32Error report why the call failed.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool OpenProcessToken(IntPtr processHandle, int desiredAccess, ref IntPtr tokenHandle);

        /// <summary>
        /// CharSet.Unicode binds to the wide-character variant of the function.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool LookupPrivilegeValue(string host, string name, ref long luid);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool AdjustTokenPrivileges(IntPtr tokenHandle, bool disableAllPrivileges, ref TokPriv1Luid newState, int bufferLength, IntPtr previousState, IntPtr returnLength);

        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ExitWindowsEx(int flags, int reason);

        /// <summary>
        /// With PreserveSig = false, a failing HRESULT is thrown as an exception, and the BOOL out
        /// value becomes the return value.
        /// </summary>
        [DllImport("dwmapi.dll", PreserveSig = false)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DwmIsCompositionEnabled();

        [DllImport("dwmapi.dll", PreserveSig = false)]
        internal static extern void DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS margins);
    }
}
