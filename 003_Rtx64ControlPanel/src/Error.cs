using System;
using System.Windows;
using IntervalZero.RTX64;

namespace Rtx64ControlPanel
{
    /// <summary>
    /// The control panel's message boxes, shown on the user interface thread over the main window.
    /// </summary>
    public static class Error
    {
        private static string Title => RoutedCommands.BoundWindow?.Title ?? "Control Panel";

        private static T OnUiThread<T>(Func<T> show)
        {
            var dispatcher = Application.Current?.Dispatcher;
            return dispatcher == null || dispatcher.CheckAccess() ? show() : dispatcher.Invoke(show);
        }

        public static MessageBoxResult DisplayDialog(string message, MessageBoxButton buttons, MessageBoxImage image)
        {
            return OnUiThread(() => RoutedCommands.BoundWindow != null
                ? MessageBox.Show(RoutedCommands.BoundWindow, message, Title, buttons, image)
                : MessageBox.Show(message, Title, buttons, image));
        }

        public static void DisplayError(string message)
        {
            DisplayDialog(message, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// The message with the exception's messages and stack trace, in the exception dialog.
        /// </summary>
        public static void DisplayException(string message, Exception exception)
        {
            OnUiThread(() => new ExceptionDialog
            {
                Owner = RoutedCommands.BoundWindow,
                DialogTitleText = Title,
                Message = message,
                ErrorType = MessageBoxImage.Error,
                AdditionalText = string.Empty,
                ExceptionToDisplay = exception
            }.ShowDialog());
        }

        public static void DisplaySetException(string setting, Exception exception)
        {
            DisplayException($"Error setting the {setting}.", exception);
        }

        public static void DisplayParseError(string setting, object value)
        {
            DisplayError($"\"{value}\" is not a valid value for the {setting}.");
        }

        public static void DisplayRangeError(string setting, long minimum, long maximum, string units = "")
        {
            DisplayError($"The {setting} must be from {minimum} to {maximum}{units}.");
        }

        public static void DisplayRangeError(string setting, ulong minimum, ulong maximum, string units = "")
        {
            DisplayError($"The {setting} must be from {minimum} to {maximum}{units}.");
        }

        public static string GetExtendedExceptionMessage(Exception exception)
        {
            return RTX64Exception.GetExtendedExceptionMessage(exception);
        }
    }
}
