// Stand-in for the subsystem's utility library: help topics, the command format that the monitor
// sends to the control panel, and the usable memory.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace IntervalZero.RTX64.Utility
{
    public static class Utility
    {
        private const char Separator = '\t';

        /// <summary>
        /// Opens the help page of the topic at the address that the registry's HelpUrl names; false
        /// when there is none or it can't be opened.
        /// </summary>
        public static bool OpenHelpTopic(string topic)
        {
            object helpUrl = RTX64Registry.ReadRegistry(Registry.LocalMachine, @"SOFTWARE\IntervalZero\RTX64", "HelpUrl");
            if (helpUrl == null)
            {
                return false;
            }
            try
            {
                Process.Start(new ProcessStartInfo($"{helpUrl}#{topic}") { UseShellExecute = true });
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// A command for the control panel, as Message reads it: command, parameter, and the
        /// session and user it is for (this process's, or any when forThisSession is false).
        /// </summary>
        public static string FormatCplCommand(string command, string parameter, bool forThisSession)
        {
            string session = forThisSession ? Process.GetCurrentProcess().SessionId.ToString() : "-1";
            return string.Join(Separator.ToString(), command, parameter ?? string.Empty, session, Environment.UserName);
        }

        /// <summary>
        /// The machine's physical memory in bytes.
        /// </summary>
        public static ulong UseableRam()
        {
            const string memInfo = "/proc/meminfo";
            if (File.Exists(memInfo))
            {
                string total = File.ReadLines(memInfo).First(line => line.StartsWith("MemTotal:"));
                return ulong.Parse(total.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]) * 1024;
            }
            return (ulong)new Microsoft.VisualBasic.Devices.ComputerInfo().TotalPhysicalMemory;
        }

        /// <summary>
        /// A command made by FormatCplCommand.
        /// </summary>
        public class Message
        {
            public Message(string message)
            {
                string[] fields = message.Split(Separator);
                if (fields.Length != 4)
                {
                    throw new FormatException($"Not a control panel command: {message}");
                }
                Command = fields[0];
                Parameter = fields[1];
                SessionId = int.Parse(fields[2]);
                UserId = fields[3];
            }

            public string Command { get; }
            public string Parameter { get; }
            public int SessionId { get; }
            public string UserId { get; }
        }
    }
}
