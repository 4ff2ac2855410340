using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;

namespace RTX64Monitor
{
    /// <summary>
    /// Helpers of the monitor's and the control panel's pages and commands.
    /// </summary>
    public static class Extensions
    {
        private static readonly object RunningLock = new object();

        /// <summary>
        /// The commands whose work is running, whatever parameter it was started or ended with.
        /// </summary>
        private static readonly HashSet<ICommand> RunningCommands = new HashSet<ICommand>();

        /// <summary>
        /// Makes WPF ask every command's CanExecute again.
        /// </summary>
        public static void InvalidateRoutedCommands()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Marks every command as no longer running, as after an error that ended their work.
        /// </summary>
        public static void ClearRoutedCommands()
        {
            lock (RunningLock)
            {
                RunningCommands.Clear();
            }
            InvalidateRoutedCommands();
        }

        /// <summary>
        /// True while the command's work runs.
        /// </summary>
        public static bool IsRunning(this ICommand command)
        {
            lock (RunningLock)
            {
                return RunningCommands.Contains(command);
            }
        }

        public static void SetIsRunning(this ICommand command, bool isRunning, object parameter = null)
        {
            lock (RunningLock)
            {
                if (isRunning)
                {
                    RunningCommands.Add(command);
                }
                else
                {
                    RunningCommands.Remove(command);
                }
            }
            // Commands are asked again on the user interface thread, whichever thread their work runs on.
            System.Windows.Application.Current?.Dispatcher.BeginInvoke(new Action(InvalidateRoutedCommands));
        }

        /// <summary>
        /// Calls the object's public method of that name, which takes no argument, if it has one.
        /// </summary>
        public static void ExecuteMethod(this object target, string methodName)
        {
            target.GetType().GetMethod(methodName, Type.EmptyTypes)?.Invoke(target, null);
        }

        /// <summary>
        /// Sets the element's property on the element's own thread.
        /// </summary>
        public static void SafeSetProperty(this DispatcherObject element, string propertyName, object value)
        {
            Action set = () => element.GetType().GetProperty(propertyName).SetValue(element, value);
            if (element.CheckAccess())
            {
                set();
            }
            else
            {
                element.Dispatcher.Invoke(set);
            }
        }

        /// <summary>
        /// A copy of a user interface element, made through its XAML.
        /// </summary>
        public static object XamlClone(this object element)
        {
            return XamlReader.Parse(XamlWriter.Save(element));
        }

        /// <summary>
        /// Shows the end of the text, such as a path's file name, when it does not fit.
        /// </summary>
        public static void SetRightJustified(this TextBox textBox)
        {
            textBox.CaretIndex = textBox.Text.Length;
            textBox.ScrollToHorizontalOffset(double.MaxValue);
        }
    }
}
