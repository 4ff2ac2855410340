using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BootConfigurationData;
using RTX64Config.Properties;
using static RTX64Config.ArgumentProcessor;

namespace RTX64Config
{
    /// <summary>
    /// The commands that the tool knows. Each read gives new entries, so a help request marked on an
    /// entry by one ProcessArgs call does not carry over to the next.
    /// </summary>
    internal static class Commands
    {
        internal static IEnumerable<CommandEntry> Comands => new List<CommandEntry>
        {
            new CommandEntry(Resources.BootConfiguration, Resources.BootConfigurationHelp, ShowBootConfiguration, true, CommandGroup.BootConfiguration, true),
            new CommandEntry(Resources.Log, Resources.LogHelp, WriteLog, true, CommandGroup.None, true),
        };

        /// <summary>
        /// The file that the log command writes.
        /// </summary>
        internal static string LogFilePath => Path.Combine(Path.GetTempPath(), "RTX64ConfigLog.txt");

        /// <summary>
        /// With no parameter the boot entries; else the element tree of each object named by alias,
        /// name or GUID.
        /// </summary>
        private static string ShowBootConfiguration(IList<string> parameters, ICommandEntry cmd)
        {
            if (parameters.Count == 0)
            {
                return new BootConfiguration().GetBootList();
            }
            StringBuilder builder = new StringBuilder();
            foreach (string name in parameters)
            {
                using (BootConfigManager manager = new BootConfigManager(name))
                {
                    builder.AppendLine(manager.ToString());
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Writes what each other visible command prints, or the error it gives, into one file.
        /// </summary>
        private static string WriteLog(IList<string> parameters, ICommandEntry cmd)
        {
            StringBuilder builder = new StringBuilder();
            foreach (CommandEntry entry in Comands.Where(entry => entry.Visible && entry.Name != cmd.Name))
            {
                builder.AppendLine(entry.Name);
                try
                {
                    builder.AppendLine(entry.Proc(new List<string>(), entry));
                }
                catch (Exception ex)
                {
                    for (; ex != null; ex = ex.InnerException)
                    {
                        builder.AppendLine(ex.Message);
                    }
                }
                builder.AppendLine();
            }
            File.WriteAllText(LogFilePath, builder.ToString());
            return Error.Message("The log was written to {0}", LogFilePath);
        }
    }
}
