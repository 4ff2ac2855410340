using System;

namespace RTX64Config
{
    /// <summary>
    /// The texts of the errors that the tool prints.
    /// </summary>
    internal static class Error
    {
        internal static string InvalidParameter(string parameter)
        {
            return Message("Invalid argument: {0}", parameter);
        }

        internal static string Message(string format, params object[] args)
        {
            return String.Format(format, args);
        }
    }
}
