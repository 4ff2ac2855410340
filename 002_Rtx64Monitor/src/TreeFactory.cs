/*
 * Builds the check-box tree used to choose monitor event kinds. It has a root "Monitoring Events"
 * node, one child per group in TreeEvents, and under each group one leaf check box per event kind,
 * tagged with that MF_EVENT_KIND. Leaves are ordered by the display string
 * MonitorEvent.GetEventTypeString returns, and the lazily built EventDictionary maps each string
 * back to its kind. When triggerEvents is set, kinds in NonTriggerableEvents are left out.
 * TreeViewData pairs a tree item with an event kind.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using IntervalZero.RTX64.Monitor;

namespace Rtx64Monitor
{
    public static class TreeFactory
    {
        /// <summary>
        /// CreateSortableTreeViewItems drops these kinds only when it builds a trigger list; with
        /// triggerEvents false they still appear. Every kind in the System group is listed here, so
        /// in a trigger tree that group node has no children. GENERAL_RESERVED belongs to no group,
        /// so it never gets a leaf either way.
        /// </summary>
        private static readonly MF_EVENT_KIND[] NonTriggerableEvents = new[]
        {
            MF_EVENT_KIND.MF_EVENT_GENERAL_RESERVED,
            MF_EVENT_KIND.MF_EVENT_PROCESS_EXITING,
            MF_EVENT_KIND.MF_EVENT_THREAD_EXITING,
            MF_EVENT_KIND.MF_EVENT_SYSTEM_PAGE_FAULT,     //System - low level
            MF_EVENT_KIND.MF_EVENT_THREAD_SYSTEM_HEAP_CREATE,
            MF_EVENT_KIND.MF_EVENT_THREAD_SYSTEM_HEAP_DESTROY,
            MF_EVENT_KIND.MF_EVENT_THREAD_SYSTEM_HEAP_DESTROYED
        };

        /// <summary>
        /// Groups of event kinds; each entry becomes one child node of the root, with the group
        /// name as its check box text and its kinds as leaves. CreateSortableTreeViewItems sorts
        /// this shared array in place, so its order after the first call is no longer the order
        /// written here.
        /// </summary>
        public static readonly EventData[] TreeEvents = new[]
        {
            new EventData("General",
                    new[]
                    {
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_0,
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_1,
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_2,
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_3,
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_4,
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_5,
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_6,
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_7,
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_8,
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_9,
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_10,
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_11,
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_12,
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_13,
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_14,
                        MF_EVENT_KIND.MF_EVENT_CUSTOM_15
                    })
            ,new EventData("Thread", new[]
            {
                MF_EVENT_KIND.MF_EVENT_PROCESS_CREATED,
                MF_EVENT_KIND.MF_EVENT_PROCESS_EXITING,
                MF_EVENT_KIND.MF_EVENT_THREAD_CREATED,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXITING,
                MF_EVENT_KIND.MF_EVENT_THREAD_PRIORITY_CHANGED,
                MF_EVENT_KIND.MF_EVENT_THREAD_PROCESSOR_CHANGED,
                MF_EVENT_KIND.MF_EVENT_THREAD_SCHEDULED_IN,
                MF_EVENT_KIND.MF_EVENT_THREAD_SCHEDULED_IN_DPC,
                MF_EVENT_KIND.MF_EVENT_THREAD_SCHEDULED_OUT,
                MF_EVENT_KIND.MF_EVENT_THREAD_SCHEDULED_OUT_DPC,
                MF_EVENT_KIND.MF_EVENT_THREAD_SET_AFFINITY,
                MF_EVENT_KIND.MF_EVENT_THREAD_SET_AFFINITY_INVALID,
                MF_EVENT_KIND.MF_EVENT_THREAD_TERMINATED,
                MF_EVENT_KIND.MF_EVENT_THREAD_TERMINATING
            })
            ,new EventData("Stack", new[]
            {
                MF_EVENT_KIND.MF_EVENT_STACK_EXTEND,
                MF_EVENT_KIND.MF_EVENT_STACK_OVERFLOW,
                MF_EVENT_KIND.MF_EVENT_STACK_UNDERFLOW
            })
            ,new EventData("Exception", new[]
            {
                MF_EVENT_KIND.MF_EVENT_EXCEPTION,
                MF_EVENT_KIND.MF_EVENT_EXCEPTION_HANDLED,
                MF_EVENT_KIND.MF_EVENT_EXCEPTION_UNHANDLED,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXCEPTION_ACCESS_VIOLATION,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXCEPTION_ALIGNMENT,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXCEPTION_ARITHMETIC,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXCEPTION_ASSERTION,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXCEPTION_EXEC_PAGE_FAULT,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXCEPTION_HWFP,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXCEPTION_ILLEGAL_INSTRUCTION,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXCEPTION_IN_PAGE_ERROR,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXCEPTION_NO_MEMORY,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXCEPTION_PAGE_GUARD,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXCEPTION_PRIVILEGE,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXCEPTION_STACK_OVERFLOW,
                MF_EVENT_KIND.MF_EVENT_THREAD_USER_EXCEPTION_DISPATCHER
            })
            ,new EventData("Thread Wait", new[]
            {
                MF_EVENT_KIND.MF_EVENT_THREAD_ENTER_WAIT,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXIT_WAIT,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXIT_WAIT_THREAD_INTERRUPT,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXIT_WAIT_THREAD_RESUME,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXIT_WAIT_THREAD_TIMEOUT,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXIT_WAIT_THREAD_UNBLOCKED,
                MF_EVENT_KIND.MF_EVENT_THREAD_EXIT_WAIT_THREAD_UNCONDITIONAL,
                MF_EVENT_KIND.MF_EVENT_THREAD_USER_WAIT,
                MF_EVENT_KIND.MF_EVENT_THREAD_USER_WAIT_ALERTABLE,
                MF_EVENT_KIND.MF_EVENT_THREAD_USER_WAIT_ALERTABLE_THREAD_INTERRUPT,
                MF_EVENT_KIND.MF_EVENT_THREAD_USER_WAIT_ALERTABLE_THREAD_TIMEOUT,
                MF_EVENT_KIND.MF_EVENT_THREAD_USER_WAIT_ALERTABLE_THREAD_TIMEOUT_INSTANT,
                MF_EVENT_KIND.MF_EVENT_THREAD_USER_WAIT_THREAD_INTERRUPT,
                MF_EVENT_KIND.MF_EVENT_THREAD_USER_WAIT_THREAD_TIMEOUT,
                MF_EVENT_KIND.MF_EVENT_THREAD_USER_WAIT_THREAD_TIMEOUT_INSTANT,
                MF_EVENT_KIND.MF_EVENT_THREAD_ALERT,
                MF_EVENT_KIND.MF_EVENT_THREAD_ALERT_UNALERTABLE,
                MF_EVENT_KIND.MF_EVENT_THREAD_INTERRUPT,
                MF_EVENT_KIND.MF_EVENT_THREAD_INTERRUPT_ALERTED
            })
            ,new EventData("Semaphore", new[]
            {
                MF_EVENT_KIND.MF_EVENT_THREAD_SEMAPHORE_CREATE,
                MF_EVENT_KIND.MF_EVENT_THREAD_SEMAPHORE_READ,
                MF_EVENT_KIND.MF_EVENT_THREAD_SEMAPHORE_RELEASE
            })
            ,new EventData("Clock", new[]
            {
                MF_EVENT_KIND.MF_EVENT_THREAD_CLOCK_CREATE,
                MF_EVENT_KIND.MF_EVENT_THREAD_CLOCK_TIMEOUT,
                MF_EVENT_KIND.MF_EVENT_THREAD_CLOCK_TIMEOUT_PERIODIC
            })
            ,new EventData("Timer", new[]
            {
                MF_EVENT_KIND.MF_EVENT_ISR_TIMER,
                MF_EVENT_KIND.MF_EVENT_THREAD_TIMER_CREATE
            })
            ,new EventData("Mutex", new[]
            {
                MF_EVENT_KIND.MF_EVENT_THREAD_MUTEX_ACQUIRE,
                MF_EVENT_KIND.MF_EVENT_THREAD_MUTEX_CREATE,
                MF_EVENT_KIND.MF_EVENT_THREAD_MUTEX_DELETED,
                MF_EVENT_KIND.MF_EVENT_THREAD_MUTEX_DESTROYED,
                MF_EVENT_KIND.MF_EVENT_THREAD_MUTEX_RELEASE
            })
            ,new EventData("Processor", new[]
            {
                MF_EVENT_KIND.MF_EVENT_THREAD_PROCESSOR_ASSOCIATE,
                MF_EVENT_KIND.MF_EVENT_THREAD_PROCESSOR_ASSOCIATE_FIXED,
                MF_EVENT_KIND.MF_EVENT_THREAD_PROCESSOR_UNASSOCIATE,
                MF_EVENT_KIND.MF_EVENT_THREAD_PROCESSOR_UNASSOCIATE_FIXED
            })
            ,new EventData("Page Fault",new[]
            {
                MF_EVENT_KIND.MF_EVENT_PAGE_FAULT,
                MF_EVENT_KIND.MF_EVENT_THREAD_PAGE_FAULT_COPY_ON_WRITE,
                MF_EVENT_KIND.MF_EVENT_THREAD_PAGE_FAULT_DEMAND_PAGE,
                MF_EVENT_KIND.MF_EVENT_THREAD_PAGE_FAULT_GUARD_PAGE,
                MF_EVENT_KIND.MF_EVENT_THREAD_PAGE_FAULT_INVALID_PAGE,
                MF_EVENT_KIND.MF_EVENT_THREAD_PAGE_FAULT_IN_PAGE_ERROR_CANT_LOCK,
                MF_EVENT_KIND.MF_EVENT_THREAD_PAGE_FAULT_IN_PAGE_ERROR_ILLEGAL_PAGE,
                MF_EVENT_KIND.MF_EVENT_THREAD_PAGE_FAULT_IN_PAGE_ERROR_PAGE_NOT_FOUND,
                MF_EVENT_KIND.MF_EVENT_THREAD_PAGE_FAULT_IN_PAGE_ERROR_PROTECTION,
                MF_EVENT_KIND.MF_EVENT_THREAD_PAGE_FAULT_ILLEGAL_ADDRESS,
                MF_EVENT_KIND.MF_EVENT_THREAD_PAGE_FAULT_NO_MORE_PAGES,
                MF_EVENT_KIND.MF_EVENT_THREAD_PAGE_FAULT_NO_MORE_PAGE_RACED,
                MF_EVENT_KIND.MF_EVENT_THREAD_PAGE_FAULT_PROCESS_RESOURCE_LIMIT,
                MF_EVENT_KIND.MF_EVENT_THREAD_PAGE_FAULT_STACK_EXPAND,
                MF_EVENT_KIND.MF_EVENT_THREAD_PAGE_FAULT_WRITE_CACHE
            })
            ,new EventData("Memory", new[]
            {
                MF_EVENT_KIND.MF_EVENT_THREAD_MEMORY_ALLOCATE,
                MF_EVENT_KIND.MF_EVENT_THREAD_MEMORY_DEALLOCATE
            })
            ,new EventData("Non-page Memory", new[]
            {
                MF_EVENT_KIND.MF_EVENT_THREAD_NON_PAGED_MEMORY_ALLOCATE,
                MF_EVENT_KIND.MF_EVENT_THREAD_NON_PAGED_MEMORY_DEALLOCATE
            })
            ,new EventData("PC Sampling", new[]
            {
                MF_EVENT_KIND.MF_EVENT_THREAD_PC_SAMPLE
            })
            ,new EventData("Threaded DPC", new[]
            {
                MF_EVENT_KIND.MF_EVENT_THREAD_DPC_ENTER,
                MF_EVENT_KIND.MF_EVENT_THREAD_DPC_EXIT
            })
            ,new EventData("Custom Events", new[]
            {
                MF_EVENT_KIND.CUSTOM_EVENT
            })
            ,new EventData("System", new[]
            {
                MF_EVENT_KIND.MF_EVENT_THREAD_SYSTEM_HEAP_CREATE,
                MF_EVENT_KIND.MF_EVENT_THREAD_SYSTEM_HEAP_DESTROY,
                MF_EVENT_KIND.MF_EVENT_THREAD_SYSTEM_HEAP_DESTROYED,
                MF_EVENT_KIND.MF_EVENT_SYSTEM_PAGE_FAULT
            })
        };

        /// <summary>
        /// Contains list of all events. Created once at first use.
        /// </summary>
        private static Dictionary<string, MF_EVENT_KIND> _eventDictionary;
        /// <summary>
        /// Maps each display string from MonitorEvent.GetEventTypeString back to its MF_EVENT_KIND
        /// for every value of the enum, so leaves sorted by name can recover their kind.
        /// </summary>
        private static Dictionary<string, MF_EVENT_KIND> EventDictionary
        {
            get
            {
                // Built on the first read and reused afterwards; later reads return the same
                // dictionary.
                if (_eventDictionary != null)
                {
                    return _eventDictionary;
                }

                _eventDictionary = new Dictionary<string, MF_EVENT_KIND>();
                // Dictionary.Add throws ArgumentException on a repeated key, so each kind must
                // format to a distinct string for this first read to succeed.
                foreach (MF_EVENT_KIND mfEventKind in System.Enum.GetValues(typeof(MF_EVENT_KIND)))
                {
                    _eventDictionary.Add(MonitorEvent.GetEventTypeString((uint)mfEventKind), mfEventKind);
                }

                return _eventDictionary;
            }
        }

        /// <summary>
        /// Returns a list holding only the root node; the root's children are the group nodes, and
        /// their children are the leaf check boxes. Pass true to build the trigger tree, which
        /// omits NonTriggerableEvents. Each call builds new items.
        /// </summary>
        public static List<SortableTreeViewItem> CreateSortableTreeViewItems(bool triggerEvents)
        {
            var treeViewItems = new List<SortableTreeViewItem>();

            // The root check box is two-state and gets a hand cursor; the group check boxes keep
            // the CheckBox defaults.
            var rootTreeViewItem = new SortableTreeViewItem
            {
                Header = new SortableCheckBox
                {
                    Content = "Monitoring Events",
                    IsThreeState = false
                },
                Cursor = System.Windows.Input.Cursors.Hand
            };

            treeViewItems.Add(rootTreeViewItem);

            // Sorts the static array itself, not a copy, using EventData's own comparison. The
            // root's children therefore follow that order, and TreeEvents stays reordered for
            // every other reader.
            System.Array.Sort(TreeEvents);
            foreach (var treeEvent in TreeEvents)
            {
                // One node per group, added even when every kind in it is filtered out below.
                var subTreeViewItem = new SortableTreeViewItem
                {
                    Header = new SortableCheckBox
                    {
                        Content = treeEvent.Name
                    }
                };

                //Sort events names. 
                var listOfEvents = treeEvent.Values.Select(mfEventKind => MonitorEvent.GetEventTypeString((uint)mfEventKind)).ToList();
                // Sorts with the default string comparer, which is culture-sensitive. The kinds
                // are turned into names first so the leaves follow the names the user reads rather
                // than the enum's numeric order.
                listOfEvents.Sort();

                //Add events to sub tree view
                foreach (string eventName in listOfEvents)
                {
                    MF_EVENT_KIND mfEventKind;
                    // A name with no dictionary entry is skipped without error, so that event gets
                    // no leaf.
                    if (EventDictionary.TryGetValue(eventName, out mfEventKind))
                    {
                        //Do not add non-triggerable events to trigger list
                        if (triggerEvents && NonTriggerableEvents.Contains(mfEventKind))
                        {
                            // Example: in the trigger tree the Thread group's 14 kinds shrink to
                            // 12, because PROCESS_EXITING and THREAD_EXITING are non-triggerable;
                            // System drops all 4.
                            continue;
                        }

                        // The leaf sets no Content; the event kind travels only in Tag.
                        var innerTreeViewItem = new SortableCheckBox
                        {
                            Tag = mfEventKind
                        };

                        subTreeViewItem.Items.Add(innerTreeViewItem);                    
                    }
                }

                // The group is attached to the root only after all its leaves have been added.
                rootTreeViewItem.Items.Add(subTreeViewItem);
            }

            // Uses SortableTreeViewItem.CompareTo on the headers; with the single root item in the
            // list, the order is unchanged.
            treeViewItems.Sort();
            return treeViewItems;
        }
    }


    /// <summary>
    /// Pairs a tree item with an event kind; both properties can be reassigned after construction.
    /// </summary>
    public sealed class TreeViewData
    {
        public SortableTreeViewItem Item { get; set; }
        public MF_EVENT_KIND MonitorEventKind { get; set; }

        public TreeViewData(SortableTreeViewItem item, MF_EVENT_KIND monitorEventKind)
        {
            Item = item;
            MonitorEventKind = monitorEventKind;
        }
    }
}
