/*
 * Reboots the machine by enabling the shutdown privilege on the current process token, then asking
 * Windows to restart; any failing step returns silently without rebooting.
 */
using System;
using System.Runtime.ConstrainedExecution;


namespace Rtx64ControlPanel
{
    class Restart
    {

        public static void DoExitWin()
        {
            IntPtr hdle = NativeMethods.GetCurrentProcess();
            NativeMethods.TokPriv1Luid tkp;
            IntPtr hToken = IntPtr.Zero;
            if (!NativeMethods.OpenProcessToken(hdle, 0x20 | 0x8, ref hToken))//TOKEN_ADJUST_PRIVILEGES = 0x0020; TOKEN_QUERY = 0x0008;
            {
                return;
            }
            tkp.Count = 1;
            tkp.Luid = 0; 
            // 0x2 marks the looked-up privilege as enabled when the token is adjusted.
            tkp.Attr = 0x00000002;
            if (!NativeMethods.LookupPrivilegeValue(null, "SeShutdownPrivilege", ref tkp.Luid))
            {
                return;
            }
            if (!NativeMethods.AdjustTokenPrivileges(hToken, false, ref tkp, 0, IntPtr.Zero, IntPtr.Zero))
            {
                return;
            }
            // Called only after the privilege is enabled, because Windows refuses a reboot request
            // without it.
            NativeMethods.ExitWindowsEx(0x00000002, 0); //EWX_REBOOT = 0x00000002;  Shuts down and restarts computer.
        }
    }
}
