/*
 * Pairs a display name with a set of event kinds and orders instances by name, ignoring case under
 * the current culture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using IntervalZero.RTX64.Monitor;
using RTX64Monitor.Properties;
using MenuItem = System.Windows.Controls.MenuItem;
using ToolTip = System.Windows.Controls.ToolTip;

namespace Rtx64Monitor
{
    /// <summary>
    ///     Simple data class used to represent profiling event data
    /// </summary>
    public sealed class EventData : IComparable, IComparable<EventData>
    {
        public EventData(string name, MF_EVENT_KIND[] values)
        {
            Name = name;
            Values = values;
        }

        public string Name { get; private set; }
        public MF_EVENT_KIND[] Values { get; private set; }

        /// <summary>
        ///     Deleagate to compare
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // An argument that is not an EventData becomes null and so sorts like an empty name.
            return CompareTo(obj as EventData);
        }

        /// <summary>
        ///     Sorting comparison routine
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(EventData other)
        {
            // Null or empty names sort first. Both empty gives 0, only this one empty gives -1,
            // and only the other empty or null gives 1, so "" against "Timer" gives -1.
            if (string.IsNullOrEmpty(other?.Name) && string.IsNullOrEmpty(Name))
            {
                return 0;
            }

            if (string.IsNullOrEmpty(Name))
            {
                return -1;
            }

            if (!string.IsNullOrEmpty(other?.Name))
            {
                return string.Compare(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
            }

            return 1;
        }
    }
}
