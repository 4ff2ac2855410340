/*
 * Pairs a tree item with the monitor event kind it represents; both values are set once, at
 * construction.
 */
using IntervalZero.RTX64.Monitor;

namespace Rtx64Monitor
{
    public sealed class TreeViewData
    {
        public TreeViewData(SortableTreeViewItem item, MF_EVENT_KIND monitorEventKind)
        {
            Item = item;
            MonitorEventKind = monitorEventKind;
        }

        public SortableTreeViewItem Item { get; private set; }
        public MF_EVENT_KIND MonitorEventKind { get; private set; }
    }
}
