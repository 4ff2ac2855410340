using System;
using System.Linq;
using System.Collections.Generic;
using IntervalZero.RTX64.Monitor;

namespace Rtx64Monitor
{
    /// <summary>
    /// This class converts EventData into SortableTreeViewItems which
    /// contain nested SortableCheckBoxes, in effect creating a SortableTreeViewItem
    /// structure to be used to display a tree view, sorted alphabetically
    /// for display in the system tray balloon popup.
    /// </summary>
    public static class TreeFactory
    {
        /// <summary>
        /// This array contains all MF_EVENT_KINDs for which the event cannot be triggered.
        /// It is used where the events are displayed using the MonitorBrowser as events of these event kinds do not have a mfEvent 
        /// checkbox present in the MonitorBrowser.
        /// Events of these kinds may have a checkbox/triggerable checkbox in the tray area.
        /// </summary>
        private static readonly MF_EVENT_KIND[] NonTriggerableEvents =
        {
            MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_BATCH,
            MF_EVENT_KIND.MF_EVENT_KIND_IO_SUMMARY,
            MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_DESTROYED,
            MF_EVENT_KIND.MF_EVENT_KIND_THREAD_DESTROYED,
            MF_EVENT_KIND.MF_EVENT_KIND_DEVICE_REMOVED,
            MF_EVENT_KIND.MF_EVENT_KIND_IPC_BIND,
            MF_EVENT_KIND.MF_EVENT_KIND_IPC_UNBIND,
            MF_EVENT_KIND.MF_EVENT_KIND_IPC_BUFFERED_READ,
            MF_EVENT_KIND.MF_EVENT_KIND_IPC_BUFFERED_WRITE,
        };

        /// <summary>
        /// This array contains all the sortable areas the EventData.
        /// The structure will be used to create a series of nested
        /// SortableTreeViewItems each with individual SortableCheckBoxes.
        /// SortableTreeViewItems are used as TreeViewItems do not provide
        /// sorting facilities while SortableTreeViewItems provide a mechanism
        /// to do so.
        /// </summary>
        public static readonly EventData[] TreeEvents =
        {
            new EventData(
                "Thread Events",
                MF_EVENT_KIND.MF_EVENT_KIND_THREAD_EXIT,
                MF_EVENT_KIND.MF_EVENT_KIND_THREAD_CREATED,
                MF_EVENT_KIND.MF_EVENT_KIND_THREAD_DESTROYED
            ),
            new EventData
            (
                "Process Events",
                MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_EXIT,
                MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_CREATED,
                MF_EVENT_KIND.MF_EVENT_KIND_PROCESS_DESTROYED
            ),
            new EventData
            (
                 "Device Events",
                 MF_EVENT_KIND.MF_EVENT_KIND_DEVICE_ADDED,
                 MF_EVENT_KIND.MF_EVENT_KIND_DEVICE_REMOVED
            ),
            new EventData
            (
                 "Memory Events",
                 MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_INSUFFICIENT,
                 MF_EVENT_KIND.MF_EVENT_KIND_MEMORY_BATCH
            ),
            new EventData
            (
                "IO Events",
                MF_EVENT_KIND.MF_EVENT_KIND_IO_HIGH_DATA_RATES,
                MF_EVENT_KIND.MF_EVENT_KIND_IO_SUMMARY,
                MF_EVENT_KIND.MF_EVENT_KIND_IO_READ_PERFORMANCE_LOW_MEMORY,
                MF_EVENT_KIND.MF_EVENT_KIND_IO_WRITE_PERFORMANCE_LOW_MEMORY
            ),
            new EventData
            (
                "IPC Events",
                MF_EVENT_KIND.MF_EVENT_KIND_IPC_BIND,
                MF_EVENT_KIND.MF_EVENT_KIND_IPC_UNBIND,
                MF_EVENT_KIND.MF_EVENT_KIND_IPC_BUFFERED_READ,
                MF_EVENT_KIND.MF_EVENT_KIND_IPC_BUFFERED_WRITE,
                MF_EVENT_KIND.MF_EVENT_KIND_IPC_UNBUFFERED_READ,
                MF_EVENT_KIND.MF_EVENT_KIND_IPC_UNBUFFERED_WRITE
            )
        };

        /// <summary>
        /// This dictionary is used to lookup the enum value (MF_EVENT_KIND) from
        /// the string returned from MonitorEvent.GetEventTypeString.
        /// </summary>
        private static Dictionary<string, MF_EVENT_KIND> _eventDictionary = null;

        /// <summary>
        /// Built lazily on first use by mapping every MF_EVENT_KIND value to its type string; a
        /// duplicate string would make Add throw.
        /// </summary>
        private static Dictionary<string, MF_EVENT_KIND> EventDictionary
        {
            get
            {
                if (_eventDictionary != null)
                {
                    return _eventDictionary;
                }

                _eventDictionary = new Dictionary<string, MF_EVENT_KIND>();
                foreach (MF_EVENT_KIND enumValue in Enum.GetValues(typeof (MF_EVENT_KIND)))
                {
                    _eventDictionary.Add(MonitorEvent.GetEventTypeString((uint) enumValue), enumValue);
                }
                return _eventDictionary;
            }
        }

        /// <summary>
        /// Uses the TreeEvents to build a series of nested sortable checkboxes
        /// which represents all events defined in the SDK.
        /// 
        /// Used in addition to TreeFactory.TreeEvents to construct this structure.
        /// </summary>
        public static List<SortableTreeViewItem> CreateSortableTreeViewItems(bool triggerEvents)
        {
            // Builds one parent item per TreeEvents category, with a child checkbox for each of
            // its event kinds.
            var treeViewItems = new List<SortableTreeViewItem>();

            foreach (var eventData in TreeEvents)
            {
                var sortableTreeViewItem = new SortableTreeViewItem()
                {
                    Header = new SortableCheckBox() { Content = eventData.Name },
                };

                // Children are sorted by event type string before they are added, so they appear
                // in alphabetical order of those strings.
                var eventStrings = eventData.Values.Select(mfEventKind => MonitorEvent.GetEventTypeString((uint) mfEventKind)).ToList();
                eventStrings.Sort();

                foreach (var eventString in eventStrings)
                {
                    MF_EVENT_KIND mf_EVENT_KIND;

                    // Kinds whose string is not in the dictionary are silently left out of the
                    // tree.
                    if (EventDictionary.TryGetValue(eventString, out mf_EVENT_KIND))
                    {
                        // Don't add trigger options for events which do not support trigger events
                        if(triggerEvents && NonTriggerableEvents.Contains(mf_EVENT_KIND))
                        {
                            continue;
                        }

                        // The child carries its event kind in Tag and has no Content set here, so
                        // it cannot be compared with SortableCheckBox.CompareTo until Content is
                        // filled in.
                        sortableTreeViewItem.Items.Add(new SortableCheckBox() { Tag = mf_EVENT_KIND });
                    }
                }

                treeViewItems.Add(sortableTreeViewItem);
            }

            // Categories are sorted by their header text, ignoring case, through
            // SortableTreeViewItem.CompareTo.
            treeViewItems.Sort();

            return treeViewItems;
        }
    }
}
