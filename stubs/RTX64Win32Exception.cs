// Stand-in for the subsystem's exception for failed system calls, with their error code.
namespace IntervalZero.RTX64
{
    public class RTX64Win32Exception : RTX64Exception
    {
        public RTX64Win32Exception(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}
