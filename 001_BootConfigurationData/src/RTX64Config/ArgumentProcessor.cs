/*
 * Matches command-line arguments against the Commands.Comands table, gathers each matched command
 * with the arguments that follow it, then runs each command's handler and prints the returned
 * text. Help switches mark a command so that its help text is printed instead of running it. A
 * dontelevate switch turns off elevation. When a command needs administrator rights the user
 * lacks, the program relaunches its own command line with the runas verb, waits for that copy, and
 * prints what the copy wrote to TempFile. The elevated copy, marked by RelaunchedAsAdministrator,
 * writes its output and errors to that file instead of the console.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Security.Permissions;

namespace RTX64Config
{
    public class ArgumentProcessor
    {
        /// <summary>
        /// A handler receives the arguments collected after its command, plus the command's own
        /// entry, and returns the text to show.
        /// </summary>
        public delegate string ActionProc(IList<string> parameters, ICommandEntry cmd);
        public enum CommandGroup
        {
            None = 0,
            Product,
            VisualStudio,
            SubSystem,
            Tcpip,
            OSInfo,
            Devices,
            BootConfiguration
        }

        public class CommandEntry : ICommandEntry
        {
            public string ParmName { get; internal set; }
            public string Name { get; internal set; }
            public string Help { get; set; }
            public List<string> Parameters { get; set; }
            public ActionProc Proc { get; set; }
            public bool Visible { get; set; }
            public bool RequiresAdmin { get; set; }
            public bool IsSwitch { get; internal set; }
            public bool HelpRequest { get; set; }
            public CommandGroup Group { get; set; }
            /// <summary>
            /// A leading '/' or '-' makes the entry a switch, and ParmName drops that one
            /// character: "/Boot" gives IsSwitch true and ParmName "Boot", while "Boot" gives
            /// IsSwitch false and ParmName "Boot". An empty name gives IsSwitch false and an empty
            /// ParmName.
            /// </summary>
            public CommandEntry (string name, string help, ActionProc proc, bool visible, CommandGroup group, bool requiresAdmin)
            {
                if (name == null)
                    throw new ArgumentNullException("name");
                if (help == null)
                    throw new ArgumentNullException("help");
                if (proc == null)
                    throw new ArgumentNullException("proc");

                this.Name = name;
                this.Proc = proc;
                this.Help = help;
                Visible = visible;
                Group = group;
                this.RequiresAdmin = requiresAdmin;
                IsSwitch = name.Length > 0 && ArgumentProcessor.IsSwitchChar(name[0]);
                HelpRequest = false;
                ParmName = IsSwitch ? name.Substring(1) : name;
            }
        }

        public interface ICommandEntry
        {
            string ParmName { get; }
            string Name { get; }
            string Help { get; set; }
            List<string> Parameters { get; set; }
            ActionProc Proc { get; set; }
            bool Visible { get; set; }
            bool RequiresAdmin { get; set; }
            bool IsSwitch { get; }
            bool HelpRequest { get; set; }
            CommandGroup Group { get; set; }
        }

        public interface IActionCaller
        {
            List<string> Parameters { get; set; }
            ActionProc Proc { get; set; }
            CommandEntry Command { get; set; }
        }

        public class ActionCaller : IActionCaller
        {
            public List<string> Parameters { get; set; }
            public ActionProc Proc { get; set; }
            public CommandEntry Command { get; set; }
            public bool RequireAdmin { get; set; }
        }

        /// <summary>
        /// A relative path, so it resolves against the current directory; ReRunAsAdministrator
        /// gives the elevated copy the same working directory so both processes use the same file.
        /// </summary>
        const string TempFile = "RTX64ConfigElevatedOutput.txt";

        /// <summary>
        /// Reset to true at the start of each ProcessArgs call and cleared by a dontelevate switch
        /// at any position.
        /// </summary>
        public static bool AllowElevation { get; set; }
        public static bool RelaunchedAsAdministrator { get; set; }

        /// <summary>
        /// Returns how many commands ran or printed help, 0 when elevation is needed but disabled,
        /// or 1 after handing the work to an elevated copy.
        /// </summary>
        public static int ProcessArgs(string[] args)
        {
            if (args == null)
                throw new ArgumentNullException("args");

            AllowElevation = true;

            int numProcessed = 0;
            bool requireAdminFound = false;
            List<ActionCaller> actionsCalled = new List<ActionCaller>();
            bool foundHelpSwitch = false;
            //
            // Start by finding command name
            //
            for (int i = 0; i < args.Length; ++i)
            {
                // A help switch met here comes before any matched command, because a matched
                // command consumes the arguments after it; foundHelpSwitch then marks every
                // command found later.
                if (IsHelpSwitch(args[i]))
                {
                    foundHelpSwitch = true;
                    continue;
                }

                if (IsDontElevateSwitch(args[i]))
                {
                    AllowElevation = false;
                    continue;
                }

                bool found = false;
                string argName = args[i];
                // Arguments one character long, such as "/" or "x", are skipped without matching
                // anything and without an error.
                if (!String.IsNullOrEmpty(argName) && argName.Length > 1)
                {
                    bool isSwitch = IsSwitchChar(argName[0]);
                    if (isSwitch && argName.Length > 1)
                        argName = argName.Substring(1);
                    // "-Boot" becomes argName "Boot" and matches only switch entries whose
                    // ParmName is "Boot", ignoring case; a bare "boot" matches only non-switch
                    // entries.
                    foreach (CommandEntry ce in Commands.Comands.Where(cmd => cmd.IsSwitch == isSwitch).Where(cmd => String.Compare(cmd.ParmName, argName, StringComparison.CurrentCultureIgnoreCase) == 0))
                    {
                        ActionCaller tmpAction = new ActionCaller();
                        List<string> parms = new List<string>();
                        //
                        // This is a match, lets add all the rest of the parameters till we hit another expected parameter
                        //

                        for (int j = i+1; j < args.Length; j++)
                        {
                            // Every later argument is consumed by this command, and i advances so
                            // the outer loop does not read them again; any other argument,
                            // including another command name, becomes a parameter. A dontelevate
                            // switch stops the loop before i advances past it, so the outer loop
                            // reads it next. Example: "boot a /? b" gives parms ["a","b"] and
                            // HelpRequest true.
                            if (IsHelpSwitch(args[j]))
                                ce.HelpRequest = true;
                            else if(IsDontElevateSwitch(args[j]))
                            {
                                break;
                            }
                            else
                                parms.Add(args[j]);
                            ++i;
                        }

                        if (foundHelpSwitch)
                            ce.HelpRequest = true;
                        tmpAction.Command = ce;
                        tmpAction.Parameters = parms;
                        tmpAction.Proc = ce.Proc;
                        tmpAction.RequireAdmin = ce.RequiresAdmin;
                        actionsCalled.Add(tmpAction);
                        found = true;
                        // Only the first matching entry is used, and requireAdminFound records
                        // that at least one matched command needs admin rights.
                        if (!tmpAction.RequireAdmin)
                            break;
                        requireAdminFound = true;
                        break;
                    }
                    // An unknown argument ends parsing, but commands matched before it still run
                    // below.
                    if ((!found) && (args.Length != 0))
                    {
                        Console.WriteLine(Error.InvalidParameter(args[i]));
                        break;
                    }
                }
            }
            // This check comes before any command runs, so nothing executes when elevation is
            // disabled and the user is not an administrator; a message is printed for each command
            // that needs admin rights.
            if (requireAdminFound && (!AllowElevation)  && (!IsUserAdministrator()))
            {
                foreach (ActionCaller ac in actionsCalled.Where(ac => ac.RequireAdmin))
                {
                    Console.WriteLine(Error.Message("{0} requires administrator to run.", ac.Command.Name));
                    Console.WriteLine("The DontElevate switch was specified to disable elevation.");
                    Console.WriteLine("Aborting.");
                }
                return 0;
            }
            foreach(ActionCaller ca in actionsCalled)
            {
                CommandEntry cmd = ca.Command;
                if(cmd.HelpRequest)
                {
                    Console.WriteLine(cmd.Name);
                    Console.WriteLine();
                    Console.WriteLine(cmd.Help);
                }
                else
                {   try
                    {
                        // The first admin command reached without rights relaunches the whole
                        // original command line, so the elevated copy repeats every command,
                        // including any that already ran here.
                        if(cmd.RequiresAdmin && !IsUserAdministrator())
                        {
                            if(!AllowElevation)
                                continue;
                            ReRunAsAdministrator();
                            Application.Exit();
                            return 1;
                        }
                        string msg = ca.Proc(ca.Parameters, ca.Command);
                        if (RelaunchedAsAdministrator)
                        {
                            //
                            // We are running from an elevated admin console, so
                            // we will write the output to a temp file with the expectation
                            // that it will read back shortly by the non admin call.
                            //
                            if(File.Exists(TempFile))
                            {
                                File.Delete(TempFile);
                            }
                            // File.CreateText replaces the file, so after several commands it
                            // holds only the output of the last one.
                            StreamWriter w =File.CreateText(TempFile);
                            w.WriteLine(msg);
                            w.Close();
                        }
                        else
                            Console.WriteLine(msg);

                    }
                    catch(Exception ex)
                    {
                        // The elevated copy's console is hidden, so its error goes to TempFile
                        // for the parent to print, replacing any older output.
                        TextWriter output = RelaunchedAsAdministrator ? File.CreateText(TempFile) : Console.Out;
                        output.WriteLine(String.Format("Error executing {0}", cmd.Name));
                        // Prints the message of the exception and then each inner exception,
                        // outermost first. The early return means no later command runs.
                        do
                        {
                            output.WriteLine(ex.Message);
                            ex = ex.InnerException;
                        } 
                        while (ex != null);
                        if (RelaunchedAsAdministrator)
                            output.Close();
                        return numProcessed;
                    }

                }
                ++numProcessed;
            }
            // When nothing ran or printed help, lists the visible commands ordered by the
            // CommandGroup enum values and then by name.
            if (numProcessed < 1)
            {
                Console.WriteLine();
                Console.WriteLine("Valid arguments:");
                Console.WriteLine();
                foreach (ArgumentProcessor.CommandEntry cmd in Commands.Comands.Where(cmd => cmd.Visible).OrderBy(cmd => cmd.Group).ThenBy(cmd => cmd.Name))
                    Console.WriteLine(cmd.Name);
                Console.WriteLine();
                Console.WriteLine("For detail help type /? argument");
            }

            return numProcessed;
        }

        /// <summary>
        /// Builds the command line for the elevated copy: Program.LaunchedFromNonAdmin first, then
        /// every original argument except index 0, which is the executable. An argument containing
        /// a space is quoted with its inner quotes doubled, so a"b c becomes "a""b c"; other
        /// arguments pass through unchanged.
        /// </summary>
        static string BuildArgs()
        {
            StringBuilder builder = new StringBuilder();

            string[] parentArgs = Environment.GetCommandLineArgs();

            builder.Append(Program.LaunchedFromNonAdmin);

            for (int i = 1; i < parentArgs.Length; ++i)
            {
                string current = parentArgs[i];

                if (current.Contains(" "))
                {
                    // Backslashes before the closing quote are doubled, so a path such as
                    // "C:\a b\" does not escape that quote.
                    builder.AppendFormat(" \"{0}\"", Regex.Replace(current.Replace("\"", "\"\""), @"(\\+)$", "$1$1"));
                }
                else
                {
                    builder.AppendFormat(" {0}", current);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// UseShellExecute must be true for the runas verb to raise the elevation prompt. If the
        /// user declines the prompt, Start throws, and the catch below prints the exception chain.
        /// </summary>
        internal static void ReRunAsAdministrator()
        {
            Process child = new Process();
            child.EnableRaisingEvents = true;
            child.StartInfo.UseShellExecute = true;
            child.StartInfo.WorkingDirectory = Environment.CurrentDirectory;
            child.StartInfo.FileName = Application.ExecutablePath;
            child.StartInfo.Arguments = BuildArgs();
            child.StartInfo.Verb = "runas";
            child.StartInfo.CreateNoWindow = true;
            child.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

            try
            {
                // An output file left by an earlier run is deleted first, so a child that writes
                // none is reported as an error rather than shown that old output.
                File.Delete(TempFile);
                child.Start();
                // Waits at most 600000 ms, that is ten minutes. On timeout the output file is not
                // read and nothing from the copy is printed.
                if (child.WaitForExit(600000))
                {
                    StreamReader r = File.OpenText(TempFile);
                    string output = r.ReadToEnd();
                    r.Close();
                    Console.WriteLine(output);
                    child.Close();
                }
                else
                    child.Close();
            }
            catch (Exception ex)
            {
                StringBuilder b = new StringBuilder();
                b.AppendLine("Error trying to elevate");
                do
                {
                    b.AppendLine(ex.Message);
                    ex = ex.InnerException;
                } while (ex != null);

                Console.WriteLine(b.ToString());
            }
        }

        /// <summary>
        /// Returns false if any exception is thrown. Under UAC, a process running with an
        /// unelevated administrator token is also reported as not in the Administrator role.
        /// </summary>
        public static bool IsUserAdministrator()
        {
            bool isAdmin = false;
            try
            {
                WindowsIdentity user = WindowsIdentity.GetCurrent();
                if (user != null)
                {
                    WindowsPrincipal principal = new WindowsPrincipal(user);
                    isAdmin = principal.IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
            catch (UnauthorizedAccessException)
            {
                isAdmin = false;
            }
            catch (Exception)
            {
                isAdmin = false;
            }
            return isAdmin;
        }

        public static bool IsSwitchChar(char c)
        {
            return ((c == '/') || (c == '-'));

        }

        /// <summary>
        /// Matches "/?", "-?", "/help" or "-HELP", ignoring case; a lone "/" is too short to match.
        /// </summary>
        private static bool IsHelpSwitch(string str)
        {
            if (str.Length >= 2 && (IsSwitchChar(str[0])))
            {
                string newStr = str.Substring(1);
                return ((String.Compare(newStr, "help", StringComparison.CurrentCultureIgnoreCase) == 0) || (String.Compare(newStr, "?", StringComparison.CurrentCultureIgnoreCase) == 0));
            }
            return false;
        }
        /// <summary>
        /// Matches "/dontelevate" or "-DontElevate", ignoring case.
        /// </summary>
        private static bool IsDontElevateSwitch(string str)
        {
            if (str.Length >= 2 && (IsSwitchChar(str[0])))
                return (String.Compare(str.Substring(1), "dontelevate", StringComparison.CurrentCultureIgnoreCase) == 0);
            return false;
        }

        /// <summary>
        /// Compares against ParmName, so cmdName must be given without its switch character. Unlike
        /// ProcessArgs it does not filter on IsSwitch. It returns the first entry of either kind,
        /// or null when none matches.
        /// </summary>
        public static CommandEntry GetCommandEntry(string cmdName)
        {
            return Commands.Comands.FirstOrDefault(cmd => String.Compare(cmd.ParmName, cmdName, StringComparison.CurrentCultureIgnoreCase) == 0);
        }
    }
}
