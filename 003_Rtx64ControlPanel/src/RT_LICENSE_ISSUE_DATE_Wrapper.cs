/*
 * Wraps a license issue date (year, month and day as unsigned fields) so it can be ordered and
 * compared with the usual operators. It can be built implicitly from a raw issue date or from a
 * DateTime. Every comparison, equality and operator goes through one CompareTo, which orders by
 * year, then month, then day.
 */
using System;
using static IntervalZero.RTX64.Config.Product;

namespace Rtx64ControlPanel
{
    public class RT_LICENSE_ISSUE_DATE_Wrapper : IComparable<RT_LICENSE_ISSUE_DATE_Wrapper>, IComparable, IComparable<RT_LICENSE_ISSUE_DATE>
    {
        public RT_LICENSE_ISSUE_DATE IssueDate { get; private set; }

        public RT_LICENSE_ISSUE_DATE_Wrapper(RT_LICENSE_ISSUE_DATE issueDate)
        {
            this.IssueDate = issueDate;
        }

        public static implicit operator RT_LICENSE_ISSUE_DATE_Wrapper(RT_LICENSE_ISSUE_DATE issueDate)
        {
            return new RT_LICENSE_ISSUE_DATE_Wrapper(issueDate);
        }

        public static implicit operator RT_LICENSE_ISSUE_DATE_Wrapper(DateTime issueDate)
        {
            // Only the calendar date is copied, so two DateTime values on the same day but at
            // different times convert to equal wrappers.
            return new RT_LICENSE_ISSUE_DATE_Wrapper(new RT_LICENSE_ISSUE_DATE { 
                issueDateYear = (uint)issueDate.Year,
                issueDateMonth = (uint)issueDate.Month,
                issueDateDay = (uint)issueDate.Day
            });
        }

        public static bool operator >(RT_LICENSE_ISSUE_DATE_Wrapper date1, RT_LICENSE_ISSUE_DATE_Wrapper date2)
        {
            return date1.CompareTo(date2) > 0;
        }
        public static bool operator <(RT_LICENSE_ISSUE_DATE_Wrapper date1, RT_LICENSE_ISSUE_DATE_Wrapper date2)
        {
            return date1.CompareTo(date2) < 0;
        }

        public static bool operator >=(RT_LICENSE_ISSUE_DATE_Wrapper date1, RT_LICENSE_ISSUE_DATE_Wrapper date2)
        {
            return date1.CompareTo(date2) >= 0;
        }

        public static bool operator <=(RT_LICENSE_ISSUE_DATE_Wrapper date1, RT_LICENSE_ISSUE_DATE_Wrapper date2)
        {
            return date1.CompareTo(date2) <= 0;
        }

        public static bool operator ==(RT_LICENSE_ISSUE_DATE_Wrapper date1, RT_LICENSE_ISSUE_DATE_Wrapper date2)
        {
            // Equality is decided by CompareTo through Equals, so equal dates in separate wrapper
            // objects compare as equal.
            return date1.Equals(date2);
        }

        public static bool operator !=(RT_LICENSE_ISSUE_DATE_Wrapper date1, RT_LICENSE_ISSUE_DATE_Wrapper date2)
        {
            return !date1.Equals(date2);
        }

        public override bool Equals(object obj)
        {
            RT_LICENSE_ISSUE_DATE_Wrapper other = obj as RT_LICENSE_ISSUE_DATE_Wrapper;
            // A non-wrapper or null argument makes Equals return false rather than throw.
            return !ReferenceEquals(other, null) && this.CompareTo(other) == 0;
        }

        public override int GetHashCode()
        {
            return this.IssueDate.GetHashCode();
        }

        public int CompareTo(RT_LICENSE_ISSUE_DATE_Wrapper date2)
        {
            if (this.IssueDate.issueDateYear != date2.IssueDate.issueDateYear)
            {
                // The unsigned difference is cast to int, so small gaps keep their sign. For 2020
                // against 2021, the uint subtraction wraps to 4294967295, which casts to -1.
                return (int)(this.IssueDate.issueDateYear - date2.IssueDate.issueDateYear);
            }
            if (this.IssueDate.issueDateMonth != date2.IssueDate.issueDateMonth)
            {
                // The month is only consulted when the years match, and the day only when both
                // year and month match.
                return (int)(this.IssueDate.issueDateMonth - date2.IssueDate.issueDateMonth);
            }
            if (this.IssueDate.issueDateDay != date2.IssueDate.issueDateDay)
            {
                return (int)(this.IssueDate.issueDateDay - date2.IssueDate.issueDateDay);
            }
            // Zero means all three fields are equal. Equals and the ==, <= and >= operators rely
            // on this.
            return 0;
        }

        public int CompareTo(object obj)
        {
            return this.CompareTo((RT_LICENSE_ISSUE_DATE_Wrapper)obj);
        }

        public int CompareTo(RT_LICENSE_ISSUE_DATE date)
        {
            // The explicit cast invokes the implicit conversion above, building a temporary
            // wrapper around the raw date before comparing.
            return this.CompareTo((RT_LICENSE_ISSUE_DATE_Wrapper)date);
        }
    }
}
