using System.Windows;
using IntervalZero.RTX64.Monitor;
using IntervalZero.RTX64.Monitor.Subsystem;

namespace Rtx64Monitor
{
    /// <summary>
    /// Associates a name with a set of subsystem event kinds.
    /// </summary>
    public sealed class EventData
    {
        /// <summary>
        /// Values keeps the caller's array reference, so later changes to that array show here.
        /// </summary>
        public EventData(string name, MF_EVENT_KIND[] values)
        {
            Name = name;
            Values = values;
        }
        public string Name { get; private set; }

        public MF_EVENT_KIND[] Values { get; private set; }
    }
}
