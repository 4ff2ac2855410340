/*
 * Turns command strings parsed by Message into WPF routed commands executed against
 * RoutedCommands.BoundWindow. ProcessCommand parses the string and passes the message to
 * CommandExecute. CommandExecute drops messages from other sessions and the two shell-launch
 * commands, then looks up a command binding by name. For NavigateToPageCmd it also rewrites the
 * argument into a component path and continues only if it names a Page type in this assembly.
 * Exceptions are written to the console rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using static IntervalZero.RTX64.Utility.Utility;

namespace Rtx64ControlPanel
{
    public class ProcessMessages
    {
        private static readonly List<string> _pages = new List<string>();

        /// <summary>
        /// Builds "TypeName.xaml" for each Page-derived type in MainWindow's assembly, so
        /// MonitorSettings yields "MonitorSettings.xaml". The list is filled on first read and
        /// reused afterwards.
        /// </summary>
        private static IEnumerable<string> Pages
        {
            get
            {
                if (_pages.Count != 0) return _pages;

                foreach (var page in typeof(MainWindow)
                    .Assembly
                    .DefinedTypes
                    .Where(a => a.BaseType == typeof(System.Windows.Controls.Page))
                )
                    _pages.Add($"{page.Name}.xaml");

                return _pages;
            }
        }

        private static void CommandExecute(string command, string parameter,string sessionId, string userid)
        {
            var sess= Process.GetCurrentProcess().SessionId;
            // Compares the current process's session ID as text with the message's session ID,
            // ignoring case.
            if (string.Compare(sess.ToString(), sessionId, StringComparison.CurrentCultureIgnoreCase) != 0) return;

            var dontForward = new string[]
            {
                "LaunchShellCmd",
                "LaunchRelativeShellCmd"
            };
            var forward = true;
            foreach (var s in dontForward)
            {
                if (string.Compare(command, s, StringComparison.CurrentCultureIgnoreCase) == 0)
                    forward = false;
            }

            // Launch commands received over the message bus are not executed here.
            if (!forward) return;

            if (!GetRoutedCommand(command, out var routedCommand)) return;

            // A null parameter becomes an empty string, so the extension and prefix handling below
            // never sees null.
            var arg = parameter ?? string.Empty;

            if (string.Compare(command, "NavigateToPageCmd", StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                var fi = new FileInfo(arg);
                // Traced example: "MonitorSettings" has no extension, so it becomes
                // "MonitorSettings.xaml". arg then gets the "/Rtx64Controlpanel;component/"
                // prefix, while shortName keeps the bare name for the page check.
                if (fi.Extension.Length < 1)
                    arg = $"{arg}.xaml";
                var shortName = arg;
                if (!shortName.StartsWith("/Rtx64Controlpanel;component/", StringComparison.CurrentCultureIgnoreCase))
                    arg = $"/Rtx64Controlpanel;component/{shortName}";
                else
                    shortName = arg.Substring("/Rtx64Controlpanel;component/".Length);

                if (Pages.All(page => string.Compare(shortName, page, StringComparison.CurrentCultureIgnoreCase) != 0))
                    return; //We are changing to a page we don't understand - ignore this request
            }

            routedCommand.Execute(arg, RoutedCommands.BoundWindow);
        }

        public static void ProcessCommand(string commandString)
        {
            try
            {
                var msgSent = new Message(commandString);
                CommandExecute(msgSent.Command, msgSent.Parameter, msgSent.SessionId.ToString(), msgSent.UserId);
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Returns the first RoutedUICommand among BoundWindow's bindings whose Name matches arg,
        /// ignoring case. Returns false with routedCommand null when nothing matches.
        /// </summary>
        public static bool GetRoutedCommand(string arg, out RoutedUICommand routedCommand)
        {
            routedCommand = null;
            foreach (var internalroutedCommand in RoutedCommands
                    .BoundWindow
                    .CommandBindings
                    .OfType<CommandBinding>()
                    .Select(cmdbinding => cmdbinding.Command)
                    .OfType<RoutedUICommand>()
                    .Where(internalroutedCommand => string.Compare(internalroutedCommand.Name, arg, StringComparison.CurrentCultureIgnoreCase) == 0)
                )
            {
                routedCommand = internalroutedCommand;
                return true;
            }
            return false;
        }
    }
}
