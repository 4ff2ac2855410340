// Stand-in for the monitoring library's event kinds, events and session-file reader. The real-time
// kernel that produces events is a device and is not rebuilt: a session file holds what the monitor
// Subsystem stand-in was told while the session ran, one event a line (see MonitorEvent.ToString).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace IntervalZero.RTX64.Monitor
{
    /// <summary>
    /// The kinds of monitoring events. The kinds that can be triggers come first, below 107, the
    /// length of the trigger arrays; CUSTOM_EVENT is the slot of the user's custom events. From 113
    /// on, the kinds that only the control panel's settings offer.
    /// </summary>
    public enum MF_EVENT_KIND
    {
        MF_EVENT_CUSTOM_0 = 0,
        MF_EVENT_CUSTOM_1 = 1,
        MF_EVENT_CUSTOM_2 = 2,
        MF_EVENT_CUSTOM_3 = 3,
        MF_EVENT_CUSTOM_4 = 4,
        MF_EVENT_CUSTOM_5 = 5,
        MF_EVENT_CUSTOM_6 = 6,
        MF_EVENT_CUSTOM_7 = 7,
        MF_EVENT_CUSTOM_8 = 8,
        MF_EVENT_CUSTOM_9 = 9,
        MF_EVENT_CUSTOM_10 = 10,
        MF_EVENT_CUSTOM_11 = 11,
        CUSTOM_EVENT = 12,
        MF_EVENT_CUSTOM_12 = 13,
        MF_EVENT_CUSTOM_13 = 14,
        MF_EVENT_CUSTOM_14 = 15,
        MF_EVENT_CUSTOM_15 = 16,
        MF_EVENT_PROCESS_CREATED = 17,
        MF_EVENT_THREAD_CREATED = 18,
        MF_EVENT_THREAD_PRIORITY_CHANGED = 19,
        MF_EVENT_THREAD_PROCESSOR_CHANGED = 20,
        MF_EVENT_THREAD_SCHEDULED_IN = 21,
        MF_EVENT_THREAD_SCHEDULED_IN_DPC = 22,
        MF_EVENT_THREAD_SCHEDULED_OUT = 23,
        MF_EVENT_THREAD_SCHEDULED_OUT_DPC = 24,
        MF_EVENT_THREAD_SET_AFFINITY = 25,
        MF_EVENT_THREAD_SET_AFFINITY_INVALID = 26,
        MF_EVENT_THREAD_TERMINATED = 27,
        MF_EVENT_THREAD_TERMINATING = 28,
        MF_EVENT_STACK_EXTEND = 29,
        MF_EVENT_STACK_OVERFLOW = 30,
        MF_EVENT_STACK_UNDERFLOW = 31,
        MF_EVENT_EXCEPTION = 32,
        MF_EVENT_EXCEPTION_HANDLED = 33,
        MF_EVENT_EXCEPTION_UNHANDLED = 34,
        MF_EVENT_THREAD_EXCEPTION_ACCESS_VIOLATION = 35,
        MF_EVENT_THREAD_EXCEPTION_ALIGNMENT = 36,
        MF_EVENT_THREAD_EXCEPTION_ARITHMETIC = 37,
        MF_EVENT_THREAD_EXCEPTION_ASSERTION = 38,
        MF_EVENT_THREAD_EXCEPTION_EXEC_PAGE_FAULT = 39,
        MF_EVENT_THREAD_EXCEPTION_HWFP = 40,
        MF_EVENT_THREAD_EXCEPTION_ILLEGAL_INSTRUCTION = 41,
        MF_EVENT_THREAD_EXCEPTION_IN_PAGE_ERROR = 42,
        MF_EVENT_THREAD_EXCEPTION_NO_MEMORY = 43,
        MF_EVENT_THREAD_EXCEPTION_PAGE_GUARD = 44,
        MF_EVENT_THREAD_EXCEPTION_PRIVILEGE = 45,
        MF_EVENT_THREAD_EXCEPTION_STACK_OVERFLOW = 46,
        MF_EVENT_THREAD_USER_EXCEPTION_DISPATCHER = 47,
        MF_EVENT_THREAD_ENTER_WAIT = 48,
        MF_EVENT_THREAD_EXIT_WAIT = 49,
        MF_EVENT_THREAD_EXIT_WAIT_THREAD_INTERRUPT = 50,
        MF_EVENT_THREAD_EXIT_WAIT_THREAD_RESUME = 51,
        MF_EVENT_THREAD_EXIT_WAIT_THREAD_TIMEOUT = 52,
        MF_EVENT_THREAD_EXIT_WAIT_THREAD_UNBLOCKED = 53,
        MF_EVENT_THREAD_EXIT_WAIT_THREAD_UNCONDITIONAL = 54,
        MF_EVENT_THREAD_USER_WAIT = 55,
        MF_EVENT_THREAD_USER_WAIT_ALERTABLE = 56,
        MF_EVENT_THREAD_USER_WAIT_ALERTABLE_THREAD_INTERRUPT = 57,
        MF_EVENT_THREAD_USER_WAIT_ALERTABLE_THREAD_TIMEOUT = 58,
        MF_EVENT_THREAD_USER_WAIT_ALERTABLE_THREAD_TIMEOUT_INSTANT = 59,
        MF_EVENT_THREAD_USER_WAIT_THREAD_INTERRUPT = 60,
        MF_EVENT_THREAD_USER_WAIT_THREAD_TIMEOUT = 61,
        MF_EVENT_THREAD_USER_WAIT_THREAD_TIMEOUT_INSTANT = 62,
        MF_EVENT_THREAD_ALERT = 63,
        MF_EVENT_THREAD_ALERT_UNALERTABLE = 64,
        MF_EVENT_THREAD_INTERRUPT = 65,
        MF_EVENT_THREAD_INTERRUPT_ALERTED = 66,
        MF_EVENT_THREAD_SEMAPHORE_CREATE = 67,
        MF_EVENT_THREAD_SEMAPHORE_READ = 68,
        MF_EVENT_THREAD_SEMAPHORE_RELEASE = 69,
        MF_EVENT_THREAD_CLOCK_CREATE = 70,
        MF_EVENT_THREAD_CLOCK_TIMEOUT = 71,
        MF_EVENT_THREAD_CLOCK_TIMEOUT_PERIODIC = 72,
        MF_EVENT_ISR_TIMER = 73,
        MF_EVENT_THREAD_TIMER_CREATE = 74,
        MF_EVENT_THREAD_MUTEX_ACQUIRE = 75,
        MF_EVENT_THREAD_MUTEX_CREATE = 76,
        MF_EVENT_THREAD_MUTEX_DELETED = 77,
        MF_EVENT_THREAD_MUTEX_DESTROYED = 78,
        MF_EVENT_THREAD_MUTEX_RELEASE = 79,
        MF_EVENT_THREAD_PROCESSOR_ASSOCIATE = 80,
        MF_EVENT_THREAD_PROCESSOR_ASSOCIATE_FIXED = 81,
        MF_EVENT_THREAD_PROCESSOR_UNASSOCIATE = 82,
        MF_EVENT_THREAD_PROCESSOR_UNASSOCIATE_FIXED = 83,
        MF_EVENT_PAGE_FAULT = 84,
        MF_EVENT_THREAD_PAGE_FAULT_COPY_ON_WRITE = 85,
        MF_EVENT_THREAD_PAGE_FAULT_DEMAND_PAGE = 86,
        MF_EVENT_THREAD_PAGE_FAULT_GUARD_PAGE = 87,
        MF_EVENT_THREAD_PAGE_FAULT_INVALID_PAGE = 88,
        MF_EVENT_THREAD_PAGE_FAULT_IN_PAGE_ERROR_CANT_LOCK = 89,
        MF_EVENT_THREAD_PAGE_FAULT_IN_PAGE_ERROR_ILLEGAL_PAGE = 90,
        MF_EVENT_THREAD_PAGE_FAULT_IN_PAGE_ERROR_PAGE_NOT_FOUND = 91,
        MF_EVENT_THREAD_PAGE_FAULT_IN_PAGE_ERROR_PROTECTION = 92,
        MF_EVENT_THREAD_PAGE_FAULT_ILLEGAL_ADDRESS = 93,
        MF_EVENT_THREAD_PAGE_FAULT_NO_MORE_PAGES = 94,
        MF_EVENT_THREAD_PAGE_FAULT_NO_MORE_PAGE_RACED = 95,
        MF_EVENT_THREAD_PAGE_FAULT_PROCESS_RESOURCE_LIMIT = 96,
        MF_EVENT_THREAD_PAGE_FAULT_STACK_EXPAND = 97,
        MF_EVENT_THREAD_PAGE_FAULT_WRITE_CACHE = 98,
        MF_EVENT_THREAD_MEMORY_ALLOCATE = 99,
        MF_EVENT_THREAD_MEMORY_DEALLOCATE = 100,
        MF_EVENT_THREAD_NON_PAGED_MEMORY_ALLOCATE = 101,
        MF_EVENT_THREAD_NON_PAGED_MEMORY_DEALLOCATE = 102,
        MF_EVENT_THREAD_PC_SAMPLE = 103,
        MF_EVENT_THREAD_DPC_ENTER = 104,
        MF_EVENT_THREAD_DPC_EXIT = 105,
        MF_EVENT_GENERAL_RESERVED = 106,
        MF_EVENT_PROCESS_EXITING = 107,
        MF_EVENT_THREAD_EXITING = 108,
        MF_EVENT_SYSTEM_PAGE_FAULT = 109,
        MF_EVENT_THREAD_SYSTEM_HEAP_CREATE = 110,
        MF_EVENT_THREAD_SYSTEM_HEAP_DESTROY = 111,
        MF_EVENT_THREAD_SYSTEM_HEAP_DESTROYED = 112,
        MF_EVENT_KIND_CRITICAL_SECTION_INIT = 113,
        MF_EVENT_KIND_CRITICAL_SECTION_EXIT = 114,
        MF_EVENT_KIND_CRITICAL_SECTION_ENTER = 115,
        MF_EVENT_KIND_CRITICAL_SECTION_LEAVE = 116,
        MF_EVENT_KIND_DLL_LOAD = 117,
        MF_EVENT_KIND_DLL_UNLOAD = 118,
        MF_EVENT_KIND_EVENT_CLOSE = 119,
        MF_EVENT_KIND_EVENT_CREATE = 120,
        MF_EVENT_KIND_EVENT_OPEN = 121,
        MF_EVENT_KIND_PULSE_EVENT = 122,
        MF_EVENT_KIND_RESET_EVENT = 123,
        MF_EVENT_KIND_SET_EVENT = 124,
        MF_EVENT_KIND_SEH_EXCEPTION = 125,
        MF_EVENT_KIND_EXCEPTION_USER = 126,
        MF_EVENT_KIND_FS_CLOSE = 127,
        MF_EVENT_KIND_FS_INIT = 128,
        MF_EVENT_KIND_FS_READ = 129,
        MF_EVENT_KIND_FS_WRITE = 130,
        MF_EVENT_KIND_OBJECT_ANY_CLOSE = 131,
        MF_EVENT_KIND_OBJECT_ANY_CREATE = 132,
        MF_EVENT_KIND_OBJECT_ANY_OPEN = 133,
        MF_EVENT_KIND_OBJECT_ANY_READ = 134,
        MF_EVENT_KIND_OBJECT_ANY_READ_ASYNC = 135,
        MF_EVENT_KIND_OBJECT_ANY_WRITE = 136,
        MF_EVENT_KIND_OBJECT_ANY_WRITE_ASYNC = 137,
        MF_EVENT_KIND_SYSTEM_CLOCK = 138,
        MF_EVENT_KIND_SYSTEM_MESSAGE = 139,
        MF_EVENT_KIND_SYSTEM_RENAME = 140,
        MF_EVENT_KIND_HEAP_CLOSE = 141,
        MF_EVENT_KIND_HEAP_CREATE = 142,
        MF_EVENT_KIND_INTERRUPT_ATTACH = 143,
        MF_EVENT_KIND_INTERRUPT_DETACH = 144,
        MF_EVENT_KIND_INTERRUPT_ENABLE = 145,
        MF_EVENT_KIND_INTERRUPT_DISABLE = 146,
        MF_EVENT_KIND_INTERRUPT_LATENCY = 147,
        MF_EVENT_KIND_MEMORY_ALLOC_CONTIG = 148,
        MF_EVENT_KIND_MEMORY_ALLOC_CONTIG_MAX = 149,
        MF_EVENT_KIND_MEMORY_ALLOC_CONTIG_SPEC = 150,
        MF_EVENT_KIND_MEMORY_ALLOC_PARTITION = 151,
        MF_EVENT_KIND_MEMORY_ALLOC_POOL = 152,
        MF_EVENT_KIND_MEMORY_FREE_CONTIG = 153,
        MF_EVENT_KIND_MEMORY_FREE_PARTITION = 154,
        MF_EVENT_KIND_MEMORY_FREE_POOL = 155,
        MF_EVENT_KIND_MEMORY_SECTION_CLOSE = 156,
        MF_EVENT_KIND_MEMORY_SECTION_CREATE = 157,
        MF_EVENT_KIND_MEMORY_SYSTEM_FREE = 158,
        MF_EVENT_KIND_MEMORY_SYSTEM_USED = 159,
        MF_EVENT_KIND_MEMORY_VIEW_GET = 160,
        MF_EVENT_KIND_MEMORY_VIEW_MAP = 161,
        MF_EVENT_KIND_MEMORY_VIEW_MAP_RT = 162,
        MF_EVENT_KIND_MEMORY_VIEW_PUT = 163,
        MF_EVENT_KIND_MEMORY_VIEW_UNMAP = 164,
        MF_EVENT_KIND_MEMORY_VIEW_UNMAP_RT = 165,
        MF_EVENT_KIND_MEMORY_RT_REGIONS_QUERY = 166,
        MF_EVENT_KIND_MEMORY_RT_REGIONS_QUERY_FREE = 167,
        MF_EVENT_KIND_MEMORY_RT_REGIONS_RELEASE = 168,
        MF_EVENT_KIND_MEMORY_RT_REGIONS_SET_PROPERTIES = 169,
        MF_EVENT_KIND_MEMORY_ALLOC_PARTITION_MAX = 170,
        MF_EVENT_KIND_MEMORY_ALLOC_PARTITION_PAGED = 171,
        MF_EVENT_KIND_PROCESS_CLOSE = 172,
        MF_EVENT_KIND_PROCESS_THREAD_SELF_DELETE = 173,
        MF_EVENT_KIND_THREAD_CLOSE = 174,
        MF_EVENT_KIND_THREAD_CONTINUE = 175,
        MF_EVENT_KIND_THREAD_MAP_HEAP = 176,
        MF_EVENT_KIND_THREAD_READY = 177,
        MF_EVENT_KIND_THREAD_RESTART = 178,
        MF_EVENT_KIND_THREAD_START = 179,
        MF_EVENT_KIND_THREAD_SUSPEND = 180,
        MF_EVENT_KIND_THREAD_SWITCH = 181,
        MF_EVENT_KIND_THREAD_SWITCH_SUSPEND = 182,
        MF_EVENT_KIND_SEMAPHORE_CLOSE = 183,
        MF_EVENT_KIND_SHMEM_CLOSE = 184,
        MF_EVENT_KIND_SHMEM_CREATE = 185,
        MF_EVENT_KIND_SHMEM_OPEN = 186,
        MF_EVENT_KIND_SHUTDOWN_ASYNC = 187,
        MF_EVENT_KIND_SHUTDOWN_SYNC = 188,
        MF_EVENT_KIND_TIMER_ACTION = 189,
        MF_EVENT_KIND_TIMER_CANCEL = 190,
        MF_EVENT_KIND_TIMER_FIRE = 191,
        MF_EVENT_KIND_TIMER_SET = 192,
    }

    public class MonitorEvent
    {
        public MonitorEvent(DateTime time, uint kind, string data)
        {
            Time = time;
            Kind = kind;
            Data = data;
        }

        public DateTime Time { get; }
        public uint Kind { get; }
        public string Data { get; }

        /// <summary>
        /// The kind's display name, e.g. "Thread Mutex Create" for MF_EVENT_THREAD_MUTEX_CREATE.
        /// </summary>
        public static string GetEventTypeString(uint kind)
        {
            if (!Enum.IsDefined(typeof(MF_EVENT_KIND), (int)kind))
            {
                return $"Unknown event {kind}";
            }
            string name = ((MF_EVENT_KIND)kind).ToString().Replace("MF_EVENT_", "");
            return string.Join(" ", name.Split('_').Select(word => word.Length > 1 ? word.Substring(0, 1) + word.Substring(1).ToLowerInvariant() : word));
        }

        public override string ToString()
        {
            return $"{Time.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)}\t{GetEventTypeString(Kind)}\t{Data}";
        }

        internal string ToLine()
        {
            return $"{Time.Ticks}\t{Kind}\t{Data}";
        }

        internal static MonitorEvent Parse(string line)
        {
            string[] fields = line.Split(new[] { '\t' }, 3);
            return new MonitorEvent(new DateTime(long.Parse(fields[0], CultureInfo.InvariantCulture)), uint.Parse(fields[1], CultureInfo.InvariantCulture), fields.Length > 2 ? fields[2] : string.Empty);
        }
    }

    /// <summary>
    /// Reads the events of one session file.
    /// </summary>
    public class EventReader : IDisposable
    {
        private StreamReader _reader;

        public EventReader(string path)
        {
            _reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
        }

        /// <summary>
        /// Up to count events; null once every event has been read.
        /// </summary>
        public List<MonitorEvent> ReadEvents(int count)
        {
            if (_reader == null || _reader.EndOfStream)
            {
                return null;
            }
            var events = new List<MonitorEvent>();
            string line;
            while (events.Count < count && (line = _reader.ReadLine()) != null)
            {
                if (line.Length > 0)
                {
                    events.Add(MonitorEvent.Parse(line));
                }
            }
            return events;
        }

        public void CloseData()
        {
            _reader?.Dispose();
            _reader = null;
        }

        public void Dispose()
        {
            CloseData();
        }
    }
}
