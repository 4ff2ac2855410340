using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls;
using IntervalZero.RTX64.RTAPI.Diagnostics;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// Lists the Windows and real-time processes that keep the subsystem from stopping, and asks
    /// whether to stop them with it.
    /// </summary>
    public class ForceStopSubSystem : ConfirmDialog
    {
        private readonly ListBox _processes = new ListBox { MaxHeight = 200, Margin = new System.Windows.Thickness(0, 10, 0, 0) };

        public ForceStopSubSystem()
            : base("Stop Subsystem", "These processes use the subsystem and will be stopped with it. Do you wish to stop the subsystem?")
        {
            Body.Children.Add(_processes);
            Loaded += (sender, e) =>
            {
                foreach (string name in (WinProcesses ?? new List<Process>()).Select(process => process.ProcessName)
                         .Concat((RtProcesses ?? new List<RTProcess>()).Select(process => process.ProcessName)))
                {
                    _processes.Items.Add(name);
                }
            };
        }

        public List<Process> WinProcesses { get; set; }

        public List<RTProcess> RtProcesses { get; set; }
    }
}
