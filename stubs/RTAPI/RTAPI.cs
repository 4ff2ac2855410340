// Stand-in for the real-time API library. The real-time kernel is a device and is not rebuilt: no
// real-time process runs and no real-time shared memory exists here.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace IntervalZero.RTX64.RTAPI.Diagnostics
{
    public class RTProcess
    {
        public string ProcessName { get; }
        public bool HasExited { get; }
        public bool IsRtkProcess { get; }

        public static List<RTProcess> EnumerateProcesses() => new List<RTProcess>();

        /// <summary>
        /// The Windows processes that stand for the given real-time processes.
        /// </summary>
        public static List<Process> EnumerateProxyProcesses(List<RTProcess> processes) => new List<Process>();

        public static bool IsRealTimeDebuggerActive() => false;
    }
}

namespace IntervalZero.RTX64.RTAPI.IO
{
    public static class RTSharedMemory
    {
        public static Stream OpenExisting(string name)
        {
            throw new FileNotFoundException($"No real-time shared memory named {name}.");
        }
    }
}
