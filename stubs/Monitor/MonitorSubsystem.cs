// Stand-in for the monitoring library's Subsystem. It keeps the monitoring state, triggers, enabled
// events and components, and settings in StandInStore, so every program sees the same values. While a
// session runs, it records in the session's file (in LogFolder) what it is told.
using System;
using System.IO;
using System.Linq;

namespace IntervalZero.RTX64.Monitor
{
    public class Subsystem : IDisposable
    {
        public enum MonitorState
        {
            Disabled = 0,
            Enabled = 1,
            Started = 2,
            Paused = 3
        }

        [Flags]
        public enum TriggerKinds : long
        {
            None = 0,
            Enable = 1
        }

        [Flags]
        public enum MonitorComponent
        {
            None = 0,
            Network = 1
        }

        /// <summary>
        /// The length of the trigger list of the event kinds.
        /// </summary>
        public const int TriggerCount = 107;

        private const int CustomEventCount = 1000;

        public MonitorState State => StandInStore.Get("MonitorState", MonitorState.Disabled);

        public string LogFolder
        {
            get => StandInStore.Get("MonitorLogFolder", Path.Combine(Path.GetTempPath(), "MonitorSessions"));
            set => StandInStore.Set("MonitorLogFolder", value);
        }

        public bool AutoEnable
        {
            get => StandInStore.Get("MonitorAutoEnable", false);
            set => StandInStore.Set("MonitorAutoEnable", value);
        }

        public bool AutoStart
        {
            get => StandInStore.Get("MonitorAutoStart", false);
            set => StandInStore.Set("MonitorAutoStart", value);
        }

        public bool AutoRotateLogFiles
        {
            get => StandInStore.Get("MonitorAutoRotateLogFiles", false);
            set => StandInStore.Set("MonitorAutoRotateLogFiles", value);
        }

        /// <summary>
        /// The largest session file, in megabytes.
        /// </summary>
        public ulong LogSizeMax
        {
            get => StandInStore.Get("MonitorLogSizeMax", 100UL);
            set => StandInStore.Set("MonitorLogSizeMax", value);
        }

        /// <summary>
        /// The monitoring transfer buffer, in megabytes.
        /// </summary>
        public ulong MTBSize
        {
            get => StandInStore.Get("MonitorMTBSize", 4UL);
            set => StandInStore.Set("MonitorMTBSize", value);
        }

        /// <summary>
        /// The memory that monitoring may use, in megabytes like MTBSize.
        /// </summary>
        public ulong UseableRam => Utility.Utility.UseableRam() / (1024 * 1024);

        public void ResetAllMonitorProperties()
        {
            foreach (string name in new[] { "MonitorLogFolder", "MonitorAutoEnable", "MonitorAutoStart", "MonitorAutoRotateLogFiles", "MonitorLogSizeMax", "MonitorMTBSize", "MonitorSavedEvents", "MonitorSavedComponents" })
            {
                StandInStore.Delete(name);
            }
        }

        public void Enable()
        {
            if (State == MonitorState.Disabled)
            {
                SetState(MonitorState.Enabled);
            }
        }

        /// <summary>
        /// Opens a new session: a folder in LogFolder named by the time, holding the session file.
        /// </summary>
        public void Start()
        {
            RequireState("start", MonitorState.Enabled);
            string name = DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
            string folder = Path.Combine(LogFolder, name);
            Directory.CreateDirectory(folder);
            StandInStore.Set("MonitorSessionFile", Path.Combine(folder, name + ".mev"));
            SetState(MonitorState.Started);
            Record(MF_EVENT_KIND.MF_EVENT_GENERAL_RESERVED, "Session started, events: " + string.Join(" ", GetMonitorEvents()) + ", components: " + GetEnabledComponents());
        }

        public void Pause()
        {
            RequireState("pause", MonitorState.Started);
            Record(MF_EVENT_KIND.MF_EVENT_GENERAL_RESERVED, "Session paused");
            SetState(MonitorState.Paused);
        }

        public void Resume()
        {
            RequireState("resume", MonitorState.Paused);
            SetState(MonitorState.Started);
            Record(MF_EVENT_KIND.MF_EVENT_GENERAL_RESERVED, "Session resumed");
        }

        public void Stop()
        {
            RequireState("stop", MonitorState.Started, MonitorState.Paused);
            Record(MF_EVENT_KIND.MF_EVENT_GENERAL_RESERVED, "Session stopped", true);
            StandInStore.Delete("MonitorSessionFile");
            SetState(MonitorState.Enabled);
        }

        /// <summary>
        /// Deletes a session folder that holds a session file and is not being written.
        /// </summary>
        public bool DeleteSession(string folder)
        {
            if (!Directory.Exists(folder) || !Directory.EnumerateFiles(folder, "*.mev").Any())
            {
                return false;
            }
            string current = StandInStore.Get("MonitorSessionFile", string.Empty);
            if (current.Length > 0 && Path.GetFullPath(Path.GetDirectoryName(current)) == Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar))
            {
                return false;
            }
            Directory.Delete(folder, true);
            return true;
        }

        public TriggerKinds[] GetTriggers() => GetTriggerList("MonitorTriggers", TriggerCount);

        public TriggerKinds[] GetTriggersForCustomEvents() => GetTriggerList("MonitorCustomTriggers", CustomEventCount);

        public void SetTriggers(MF_EVENT_KIND kind, TriggerKinds triggers)
        {
            TriggerKinds[] all = GetTriggers();
            all[(int)kind] = triggers;
            SetTriggers(all);
        }

        /// <summary>
        /// Sets the triggers of each event kind, by its position in the list.
        /// </summary>
        public void SetTriggers(TriggerKinds[] triggers)
        {
            SetTriggerPositions("MonitorTriggers", TriggerCount, triggers);
        }

        public void ResetTriggers(MF_EVENT_KIND kind, TriggerKinds triggers)
        {
            TriggerKinds[] all = GetTriggers();
            all[(int)kind] &= ~triggers;
            SetTriggerList("MonitorTriggers", all);
        }

        public void ResetAllTriggers()
        {
            SetTriggerList("MonitorTriggers", new TriggerKinds[TriggerCount]);
        }

        public void SetTriggersForCustomEvents(TriggerKinds[] triggers)
        {
            SetTriggerPositions("MonitorCustomTriggers", CustomEventCount, triggers);
        }

        /// <summary>
        /// Puts the custom events' triggers back to the given ones.
        /// </summary>
        public void ResetTriggersForCustomEvents(TriggerKinds[] triggers)
        {
            SetTriggerList("MonitorCustomTriggers", triggers);
        }

        /// <summary>
        /// The enabled event kinds: those of the running monitoring, or with saved true the ones
        /// that monitoring is enabled with.
        /// </summary>
        public MF_EVENT_KIND[] GetMonitorEvents(bool saved = false)
        {
            return StandInStore.GetList(EventsName(saved), 0).Select(kind => (MF_EVENT_KIND)kind).ToArray();
        }

        public void EnableMonitorEvents(MF_EVENT_KIND kind, bool saved = false)
        {
            SetMonitorEvents(GetMonitorEvents(saved).Union(new[] { kind }), saved);
        }

        public void DisableMonitorEvents(MF_EVENT_KIND kind, bool saved = false)
        {
            SetMonitorEvents(GetMonitorEvents(saved).Except(new[] { kind }), saved);
        }

        public void EnableMonitorEvents(bool saved)
        {
            SetMonitorEvents(Enum.GetValues(typeof(MF_EVENT_KIND)).Cast<MF_EVENT_KIND>(), saved);
        }

        public void DisableMonitorEvents(bool saved)
        {
            SetMonitorEvents(new MF_EVENT_KIND[0], saved);
        }

        public MonitorComponent GetEnabledComponents(bool saved = false)
        {
            return StandInStore.Get(saved ? "MonitorSavedComponents" : "MonitorComponents", MonitorComponent.None);
        }

        public void EnableComponents(MonitorComponent components, bool enable, bool saved = false)
        {
            MonitorComponent current = GetEnabledComponents(saved);
            StandInStore.Set(saved ? "MonitorSavedComponents" : "MonitorComponents", enable ? current | components : current & ~components);
            Record(MF_EVENT_KIND.MF_EVENT_GENERAL_RESERVED, $"Components {components} {(enable ? "enabled" : "disabled")}");
        }

        public void Dispose()
        {
        }

        private static string EventsName(bool saved) => saved ? "MonitorSavedEvents" : "MonitorEvents";

        private void SetMonitorEvents(System.Collections.Generic.IEnumerable<MF_EVENT_KIND> kinds, bool saved)
        {
            long[] values = kinds.Distinct().OrderBy(kind => kind).Select(kind => (long)kind).ToArray();
            StandInStore.SetList(EventsName(saved), values);
            Record(MF_EVENT_KIND.MF_EVENT_GENERAL_RESERVED, "Events enabled: " + string.Join(" ", values));
        }

        private static TriggerKinds[] GetTriggerList(string name, int length)
        {
            return StandInStore.GetList(name, length).Select(value => (TriggerKinds)value).ToArray();
        }

        /// <summary>
        /// Sets the given positions of the list; the others keep their triggers.
        /// </summary>
        private void SetTriggerPositions(string name, int length, TriggerKinds[] triggers)
        {
            TriggerKinds[] all = GetTriggerList(name, length);
            Array.Copy(triggers, all, Math.Min(triggers.Length, all.Length));
            SetTriggerList(name, all);
        }

        private void SetTriggerList(string name, TriggerKinds[] triggers)
        {
            StandInStore.SetList(name, triggers.Select(trigger => (long)trigger).ToArray());
            Record(MF_EVENT_KIND.MF_EVENT_GENERAL_RESERVED, "Triggers set: " + string.Join(" ", triggers.Select((trigger, kind) => new { trigger, kind }).Where(t => t.trigger != TriggerKinds.None).Select(t => t.kind)));
        }

        private void RequireState(string action, params MonitorState[] states)
        {
            if (!states.Contains(State))
            {
                throw new RTX64Exception($"Cannot {action} monitoring while it is {State}.");
            }
        }

        private static void SetState(MonitorState state)
        {
            StandInStore.Set("MonitorState", state);
        }

        /// <summary>
        /// Appends an event to the running session's file, or with evenPaused to a paused one's.
        /// </summary>
        private void Record(MF_EVENT_KIND kind, string data, bool evenPaused = false)
        {
            string file = StandInStore.Get("MonitorSessionFile", string.Empty);
            if (file.Length > 0 && (State == MonitorState.Started || (evenPaused && State == MonitorState.Paused)))
            {
                File.AppendAllText(file, new MonitorEvent(DateTime.Now, (uint)kind, data).ToLine() + Environment.NewLine);
            }
        }
    }
}
