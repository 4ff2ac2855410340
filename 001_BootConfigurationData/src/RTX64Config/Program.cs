using System;
using System.Linq;

namespace RTX64Config
{
    internal static class Program
    {
        /// <summary>
        /// Put before the arguments by ArgumentProcessor when it runs this tool again as administrator.
        /// </summary>
        internal const string LaunchedFromNonAdmin = "***Launched_From_NonAdmin***";

        /// <summary>
        /// Exits 0 when a command ran or its help was shown, 1 otherwise.
        /// </summary>
        [STAThread]
        internal static int Main(string[] args)
        {
            if (args.Contains(LaunchedFromNonAdmin))
            {
                ArgumentProcessor.RelaunchedAsAdministrator = true;
                args = args.Where(arg => arg != LaunchedFromNonAdmin).ToArray();
            }
            return ArgumentProcessor.ProcessArgs(args) > 0 ? 0 : 1;
        }
    }
}
