/*
 * Holds a fixed table of the control panel's pages and filters it by the words a user types.
 * Search splits the text on spaces and keeps a page only if every word appears in its name,
 * tooltip or one of its tasks, ignoring case. It returns new copies whose task lists keep only the
 * tasks that hold at least one of the words. The table is built once through Page and is only read
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// A page that a search found: its name, where it is, and the tasks done on it.
    /// </summary>
    public class SearchResult
    {
        public string Icon { get; set; }
        public string PageName { get; set; }
        public string ToolTip { get; set; }
        /// <summary>
        /// This is a resource path made of the Component prefix and the page's file name.
        /// </summary>
        public string PageLocation { get; set; }
        /// <summary>
        /// In a table entry this holds all of the page's tasks. In a search result it holds only
        /// the tasks that match a searched word.
        /// </summary>
        public List<string> Tasks { get; set; }
    }

    /// <summary>
    /// Finds the control panel's pages whose name, description or tasks hold the searched words.
    /// </summary>
    public static class SearchEngine
    {
        /// <summary>
        /// This is prepended to each file name, so "Home.xaml" becomes
        /// "/Rtx64ControlPanel;component/Home.xaml".
        /// </summary>
        private const string Component = "/Rtx64ControlPanel;component/";

        /// <summary>
        /// Search reads this table and never changes it, and its results come out in this order.
        /// </summary>
        private static readonly SearchResult[] Pages =
        {
            Page("Home", "Home.xaml", "Subsystem, stack and monitoring state, and the licensed products", "Start or stop the subsystem", "Start or stop the RT-TCP/IP Stack", "Create an analyzer report"),
            Page("Configure Subsystem", "ConfigSubsystem.xaml", "The subsystem's settings", "Change internal behavior", "Memory allocation"),
            Page("System Behavior", "Systembehavior.xaml", "How the subsystem runs", "Change the startup type", "Change the HAL timer period", "Change the default time quantum", "Use priority inversion", "Use Resource Director Technology"),
            Page("Memory Behavior", "MemoryBehavior.xaml", "The subsystem's local memory", "Use local memory", "Change the local memory pool size", "Expand or shrink local memory"),
            Page("Monitoring", "MonitorSettings.xaml", "What the monitor collects and where it writes", "Enable monitoring", "Choose the monitored events", "Change the log folder", "Change the log size"),
            Page("Watchdog", "Watchdog.xaml", "The watchdog that stops a real-time thread that runs too long", "Enable the watchdog", "Change the watchdog timeout"),
            Page("Exception Handling", "ConfigException.xaml", "What the subsystem does on an exception", "Use structured exception handling", "Stop at the first exception", "Freeze or terminate the faulting process"),
            Page("Power Management", "PowerManagement.xaml", "Processor power settings", "Enable SpeedStep", "Change the energy performance bias"),
            Page("Search Path", "SearchPath.xaml", "Where the subsystem looks for real-time applications", "Change the search path"),
            Page("Configure Stack", "ConfigureStack.xaml", "The RT-TCP/IP Stack's settings", "Stack behavior", "Stack performance", "Network interfaces"),
            Page("Stack Behavior", "configstackbehavior.xaml", "How the RT-TCP/IP Stack runs", "Start the stack with the subsystem", "Change the stack memory", "Change the number of sockets"),
            Page("Stack Performance", "ConfigStackPerformance.xaml", "The RT-TCP/IP Stack's processors and priorities", "Change the stack ideal processor", "Change the timer priority"),
            Page("Network Interfaces and Filters", "ManageInterfacesandFilters.xaml", "The network interfaces of the RT-TCP/IP Stack", "Add or remove a network interface", "Add an IPv4 configuration", "Add a filter")
        };

        /// <summary>
        /// The params array becomes a list, so a page given no tasks gets an empty list rather than
        /// null.
        /// </summary>
        private static SearchResult Page(string name, string file, string toolTip, params string[] tasks)
        {
            return new SearchResult { PageName = name, PageLocation = Component + file, ToolTip = toolTip, Tasks = tasks.ToList() };
        }

        /// <summary>
        /// The pages that hold every word of the text, each with only its tasks that hold one.
        /// </summary>
        public static List<SearchResult> Search(string text)
        {
            // Text that is empty or only spaces gives no words. All is then true for every page,
            // so every page is returned, each with no tasks because Any over no words is false.
            string[] words = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Matches a word anywhere inside a field, so "stack" matches "RT-TCP/IP Stack".
            Func<string, string, bool> holds = (field, word) => field.IndexOf(word, StringComparison.CurrentCultureIgnoreCase) >= 0;
            // For example, "stack timer" keeps only Stack Performance, whose name holds "stack"
            // and whose "Change the timer priority" task holds "timer". System Behavior drops out
            // because it holds "timer" but not "stack".
            return Pages
                .Where(page => words.All(word => holds(page.PageName, word) || holds(page.ToolTip, word) || page.Tasks.Any(task => holds(task, word))))
                .Select(page => new SearchResult
                {
                    PageName = page.PageName,
                    PageLocation = page.PageLocation,
                    ToolTip = page.ToolTip,
                    Tasks = page.Tasks.Where(task => words.Any(word => holds(task, word))).ToList()
                })
                .ToList();
        }
    }
}
