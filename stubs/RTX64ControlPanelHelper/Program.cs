// Stand-in for the control panel's helper, which the control panel runs as administrator to make
// changes that need it: "subsystemstartuptype Auto|Manual|reset" sets the subsystem's startup type,
// or puts back its default (Manual), through the configuration library's stand-in.
using System;
using IntervalZero.RTX64.Config;

namespace RTX64ControlPanelHelper
{
    internal static class Program
    {
        internal static int Main(string[] args)
        {
            if (args.Length == 2 && string.Equals(args[0], "subsystemstartuptype", StringComparison.OrdinalIgnoreCase))
            {
                if (string.Equals(args[1], "reset", StringComparison.OrdinalIgnoreCase))
                {
                    new Subsystem().StartMode = SubsystemStartMode.Manual;
                    return 0;
                }
                if (Enum.TryParse(args[1], true, out SubsystemStartMode mode))
                {
                    new Subsystem().StartMode = mode;
                    return 0;
                }
            }
            Console.Error.WriteLine("Usage: RTX64ControlPanelHelper subsystemstartuptype Auto|Manual|reset");
            return 1;
        }
    }
}
