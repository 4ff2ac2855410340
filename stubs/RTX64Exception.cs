// Stand-in for the subsystem's shared exception library (not available off the target system).
using System;
using System.Text;

namespace IntervalZero.RTX64
{
    public class RTX64Exception : Exception
    {
        public RTX64Exception(string message) : base(message) { }

        public RTX64Exception(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// The exception's message followed by those of its inner exceptions, one a line.
        /// </summary>
        public static string GetExtendedExceptionMessage(Exception ex)
        {
            StringBuilder builder = new StringBuilder();
            for (; ex != null; ex = ex.InnerException)
            {
                builder.AppendLine(ex.Message);
            }
            return builder.ToString().TrimEnd();
        }
    }
}
