using System;
using System.Security.Principal;
using BootConfigurationData;
using IntervalZero.RTX64.Config;
using Microsoft.Win32;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// What the user may do, from the user's rights, the subsystem's state and the registry.
    /// </summary>
    public static class Security
    {
        private const string SubsystemKey = @"SYSTEM\CurrentControlSet\Control\RTX64";
        private const string TcpIpKey = @"SOFTWARE\IntervalZero\RTX64\RTTCPIP";

        /// <summary>
        /// The boot configuration changes only with a restart of the computer, so it is read once.
        /// </summary>
        private static readonly Lazy<bool> BootConfigured = new Lazy<bool>(() =>
        {
            try
            {
                // The subsystem's boot entry gives Windows fewer processors than the computer has.
                using (var current = new BootConfigManager("{current}"))
                {
                    return current.ToString().Contains("BcdOSLoaderInteger_NumberOfProcessors");
                }
            }
            catch (Exception)
            {
                return false;
            }
        });

        public static bool IsUserAdministrator
        {
            get
            {
                try
                {
                    return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// True when the user may change the subsystem's settings, which the registry keeps.
        /// </summary>
        public static bool IsUserRtx64Administrator
        {
            get
            {
                try
                {
                    using (Registry.LocalMachine.CreateSubKey(SubsystemKey, RegistryKeyPermissionCheck.ReadWriteSubTree))
                    {
                        return true;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The running Windows was started from the subsystem's boot entry.
        /// </summary>
        public static bool InRtxBootConfig => BootConfigured.Value;

        /// <summary>
        /// Processors are set aside for the subsystem.
        /// </summary>
        public static bool IsSubSystemConfigured => RoutedCommands.ConfigSubsystem.RtssProcessorsRequested > 0;

        /// <summary>
        /// The subsystem is being started, stopped or restarted.
        /// </summary>
        public static bool IsSubSytemInTransition =>
            RoutedCommands.StartSubsystemCmd.IsRunning() || RoutedCommands.RestartStartSubsystemCmd.IsRunning();

        public static bool IsRttcpIpInstalled
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(TcpIpKey))
                {
                    return key != null;
                }
            }
        }

        public static bool CanCommandExecute => IsUserRtx64Administrator && !IsSubSytemInTransition;

        public static bool CanStackCommandExecute => CanCommandExecute && IsRttcpIpInstalled;

        public static bool IsRdtCapable => RoutedCommands.ConfigSubsystem.RDT != RDTState.Offline;

        public static bool IsRdtCatCapable => IsRdtCapable && RoutedCommands.ConfigSubsystem.CATMode != RDTFeatureMode.NotSupported;

        public static bool IsRdtMbaCapable => IsRdtCapable && RoutedCommands.ConfigSubsystem.MBAMode != RDTFeatureMode.NotSupported;
    }
}
