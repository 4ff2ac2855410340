/*
 * Checks two behaviours of the monitor's event types: how EventData instances order themselves
 * through CompareTo, and how TreeFactory.TreeEvents places the custom event kind for the trigger
 * page.
 */
using System;
using System.Linq;
using IntervalZero.RTX64.Monitor;
using Rtx64Monitor;
using Xunit;

namespace Tests
{
    public class MonitorTests
    {
        [Fact]
        public void EventGroupsSortByNameIgnoringCaseWithUnnamedFirst()
        {
            var groups = new[]
            {
                new EventData("thread", new MF_EVENT_KIND[0]),
                new EventData(null, new MF_EVENT_KIND[0]),
                new EventData("Clock", new MF_EVENT_KIND[0]),
                new EventData("", new MF_EVENT_KIND[0]),
            };

            // Array.Sort uses EventData's own CompareTo, so these asserts test that ordering
            // directly.
            Array.Sort(groups);

            // Null and empty names both come before named groups; their order relative to each
            // other is not asserted because they compare equal.
            Assert.True(string.IsNullOrEmpty(groups[0].Name) && string.IsNullOrEmpty(groups[1].Name));
            Assert.Equal(new[] { "Clock", "thread" }, groups.Skip(2).Select(g => g.Name));
            // A comparison against null returns 1, so any group sorts after a null reference.
            Assert.Equal(1, groups[3].CompareTo(null));
            Assert.Equal(0, new EventData("", null).CompareTo(new EventData(null, null)));
        }

        [Fact]
        public void TriggerTreeHasOneGroupForTheCustomEvents()
        {
            // Single throws unless exactly one group contains CUSTOM_EVENT, so this also proves
            // the kind is not split across groups.
            var custom = TreeFactory.TreeEvents.Single(group => group.Values.Contains(MF_EVENT_KIND.CUSTOM_EVENT));

            // The trigger page hosts its custom event list in the group whose first kind is this one.
            Assert.Equal(MF_EVENT_KIND.CUSTOM_EVENT, custom.Values[0]);
        }
    }
}
