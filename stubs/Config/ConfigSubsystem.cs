// Stand-in for the subsystem's configuration library: the subsystem's settings, kept in
// StandInStore. A setting changed while the subsystem runs takes effect at its next start, and a
// processor or power setting at the computer's, which RestartNeeded tells.
using System;
using IntervalZero.RTX64.Control;

namespace IntervalZero.RTX64.Config
{
    public enum RestartKind
    {
        None = 0,
        RestartSubSystem = 1,
        RestartSystem = 2
    }

    public enum RDTState
    {
        Disabled = 0,
        Enabled = 1,
        Offline = 2
    }

    public enum RDTFeatureMode
    {
        Disabled = 0,
        NotSupported = 1,
        FlatMode = 2,
        CLOSMode = 3,
        // The same two modes under the names that other callers use.
        EnabledFlatPolicy = FlatMode,
        EnabledClosPolicy = CLOSMode,
        PlatformQoS = FlatMode,
        CoS = CLOSMode
    }

    public enum SubsystemStartMode
    {
        Manual = 0,
        Auto = 1
    }

    public class Subsystem
    {
        /// <summary>
        /// The settings and RestartNeeded are kept in the key that the control panel watches.
        /// </summary>
        internal const string Key = StandInStore.SettingsKeyPath + "\\";

        internal const string RestartNeededName = Key + "RestartNeeded";

        private static T Get<T>(string name, T defaultValue) => StandInStore.Get(Key + name, defaultValue);

        private static void Set<T>(string name, T value, RestartKind restart = RestartKind.RestartSubSystem)
        {
            StandInStore.Set(Key + name, value);
            // A computer restart is needed whatever the subsystem's state; a subsystem restart only
            // while it runs.
            bool running = new Control.Subsystem().State == SubsystemState.Started;
            if ((restart == RestartKind.RestartSystem || running) && restart > StandInStore.Get(RestartNeededName, RestartKind.None))
            {
                StandInStore.Set(RestartNeededName, restart);
            }
        }

        private static void Reset(string name)
        {
            StandInStore.Delete(Key + name);
        }

        /// <summary>
        /// What the changed settings need before they take effect; the subsystem's start clears it.
        /// </summary>
        public RestartKind RestartNeeded => StandInStore.Get(RestartNeededName, RestartKind.None);

        public RDTFeatureMode CATMode { get => Get(nameof(CATMode), RDTFeatureMode.FlatMode); set => Set(nameof(CATMode), value); }
        public RDTFeatureMode MBAMode { get => Get(nameof(MBAMode), RDTFeatureMode.FlatMode); set => Set(nameof(MBAMode), value); }
        public RDTState RDT { get => Get(nameof(RDT), RDTState.Disabled); set => Set(nameof(RDT), value); }
        public ulong DefaultTimeQuantum { get => Get(nameof(DefaultTimeQuantum), 0UL); set => Set(nameof(DefaultTimeQuantum), value); }
        public uint HALTimerPeriod { get => Get(nameof(HALTimerPeriod), 100U); set => Set(nameof(HALTimerPeriod), value); }
        public uint LocalMemoryPoolInitialSize { get => Get(nameof(LocalMemoryPoolInitialSize), 8192U); set => Set(nameof(LocalMemoryPoolInitialSize), value); }
        public uint LocalMemoryPoolExpansionSize { get => Get(nameof(LocalMemoryPoolExpansionSize), 4096U); set => Set(nameof(LocalMemoryPoolExpansionSize), value); }
        public uint WatchdogTimeout { get => Get(nameof(WatchdogTimeout), 1000U); set => Set(nameof(WatchdogTimeout), value); }
        public uint WindowsEnergyPerformanceBias { get => Get(nameof(WindowsEnergyPerformanceBias), 6U); set => Set(nameof(WindowsEnergyPerformanceBias), value, RestartKind.RestartSystem); }
        public bool DisableLocalMemoryExpansion { get => Get(nameof(DisableLocalMemoryExpansion), false); set => Set(nameof(DisableLocalMemoryExpansion), value); }
        public bool DisableLocalMemoryShrink { get => Get(nameof(DisableLocalMemoryShrink), false); set => Set(nameof(DisableLocalMemoryShrink), value); }
        public bool DisableSpeedStep { get => Get(nameof(DisableSpeedStep), true); set => Set(nameof(DisableSpeedStep), value, RestartKind.RestartSystem); }
        public bool ExceptionBehavior { get => Get(nameof(ExceptionBehavior), false); set => Set(nameof(ExceptionBehavior), value); }
        public bool FreeStackOnTerminateThread { get => Get(nameof(FreeStackOnTerminateThread), false); set => Set(nameof(FreeStackOnTerminateThread), value); }
        public bool FreezeFaultingProcessOnException { get => Get(nameof(FreezeFaultingProcessOnException), false); set => Set(nameof(FreezeFaultingProcessOnException), value); }
        public bool PriorityInversionEnabled { get => Get(nameof(PriorityInversionEnabled), true); set => Set(nameof(PriorityInversionEnabled), value); }
        public bool UseLocalMemory { get => Get(nameof(UseLocalMemory), false); set => Set(nameof(UseLocalMemory), value); }
        public bool UseStructuredExceptionHandling { get => Get(nameof(UseStructuredExceptionHandling), true); set => Set(nameof(UseStructuredExceptionHandling), value); }
        public bool WatchdogEnabled { get => Get(nameof(WatchdogEnabled), false); set => Set(nameof(WatchdogEnabled), value); }

        /// <summary>
        /// The processors the subsystem asks for, and those left to Windows.
        /// </summary>
        public uint RtssProcessorsRequested { get => Get(nameof(RtssProcessorsRequested), 1U); set => Set(nameof(RtssProcessorsRequested), value, RestartKind.RestartSystem); }
        public uint WindowsProcessors => (uint)Math.Max(1, Environment.ProcessorCount - (int)RtssProcessorsRequested);

        public string[] SearchPath { get => Get(nameof(SearchPath), new string[0]); set => Set(nameof(SearchPath), value); }
        public SubsystemStartMode StartMode { get => Get(nameof(StartMode), SubsystemStartMode.Manual); set => Set(nameof(StartMode), value, RestartKind.None); }

        public void ResetCATPriorityBasedFlag() => Reset(nameof(CATMode));
        public void ResetMBAMode() => Reset(nameof(MBAMode));
        public void ResetRDTDisableFlag() => Reset(nameof(RDT));
        public void ResetDefaultTimeQuantum() => Reset(nameof(DefaultTimeQuantum));
        public void ResetHALTimerPeriod() => Reset(nameof(HALTimerPeriod));
        public void ResetLocalMemoryPoolInitialSize() => Reset(nameof(LocalMemoryPoolInitialSize));
        public void ResetLocalMemoryPoolExpansionSize() => Reset(nameof(LocalMemoryPoolExpansionSize));
        public void ResetWatchdogTimeout() => Reset(nameof(WatchdogTimeout));
        public void ResetWindowsEnergyPerformanceBias() => Reset(nameof(WindowsEnergyPerformanceBias));
        public void ResetDisableLocalMemoryExpansion() => Reset(nameof(DisableLocalMemoryExpansion));
        public void ResetDisableLocalMemoryShrink() => Reset(nameof(DisableLocalMemoryShrink));
        public void ResetDisableSpeedStep() => Reset(nameof(DisableSpeedStep));
        public void ResetExceptionBehavior() => Reset(nameof(ExceptionBehavior));
        public void ResetFreeStackOnTerminateThread() => Reset(nameof(FreeStackOnTerminateThread));
        public void ResetFreezeFaultingProcessOnException() => Reset(nameof(FreezeFaultingProcessOnException));
        public void ResetPriorityInversionEnabled() => Reset(nameof(PriorityInversionEnabled));
        public void ResetUseLocalMemory() => Reset(nameof(UseLocalMemory));
        public void ResetUseStructuredExceptionHandling() => Reset(nameof(UseStructuredExceptionHandling));
        public void ResetWatchdogEnabled() => Reset(nameof(WatchdogEnabled));
        public void ResetSearchPath() => Reset(nameof(SearchPath));
    }
}
