/*
 * Displays an exception with an optional message, extra text, icon and stack trace, binding to its
 * own properties through DataContext = this. Each property setter raises PropertyChanged so the
 * bound view updates. Setting ExceptionToDisplay fills ExceptionText and StackTrace and resizes
 * the window from the line counts of all the texts, so Message, AdditionalText and Owner should be
 * set before it. The copy command puts the exception text and stack trace on the clipboard, and
 * the Yes and No buttons set DialogResult.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Rtx64Monitor
{
    /// <summary>
    ///   Interaction logic for ExceptionDialog.xaml
    /// </summary>
    public partial class ExceptionDialog : Window, INotifyPropertyChanged
    {
        private MessageBoxImage _errorType;
        private string _additionalText;
        private ImageSource _dialogIcon;
        private string _dialogTitleText;
        private string _exceptionText;
        private string _message;
        private string _stackTrace;
        private Exception _exceptionToDisplay;

        /// <summary>
        /// Height starts at 260 and grows by 20 per text line, capped at the screen's working
        /// height less 100. At most 5 stack trace lines are counted.
        /// </summary>
        private const double StartHeight = 260;
        private const double HeightPerLine = 20;
        private const double DialogMargin = 100;
        private const int MaxStackTraceLinesToShow = 5;

        /// <summary>
        /// Picks a system icon for the kind of message. MessageBoxImage.Information, Warning, Error
        /// and Stop share values with the names matched here, so they map as well. None and any
        /// other value clear the icon.
        /// </summary>
        public MessageBoxImage ErrorType
        {
            get { return _errorType; }
            set
            {
                _errorType = value;
                OnNotifyPropertyChanged("ErrorType");

                Icon originalIcon = null;
                switch (value)
                {
                    case MessageBoxImage.Asterisk:
                        originalIcon = SystemIcons.Information;
                        break;
                    case MessageBoxImage.Exclamation:
                        originalIcon = SystemIcons.Warning;
                        break;
                    case MessageBoxImage.Question:
                        originalIcon = SystemIcons.Question;
                        break;
                    case MessageBoxImage.Hand:
                        originalIcon = SystemIcons.Error;
                        break;
                    case MessageBoxImage.None:
                        break;
                    default:
                        break;
                }

                if (originalIcon != null)
                {
                    // DialogIcon holds a WPF ImageSource, so the GDI+ icon is converted first.
                    DialogIcon = originalIcon.ToImageSource();
                }
                else
                {
                    DialogIcon = null;
                }
            }
        }

        public string AdditionalText
        {
            get { return _additionalText; }
            set
            {
                _additionalText = value;
                OnNotifyPropertyChanged("AdditionalText");
            }
        }

        public ImageSource DialogIcon
        {
            get { return _dialogIcon; }
            set
            {
                _dialogIcon = value;
                OnNotifyPropertyChanged("DialogIcon");
            }
        }

        public string DialogTitleText
        {
            get { return _dialogTitleText; }
            set
            {
                _dialogTitleText = value;
                OnNotifyPropertyChanged("DialogTitleText");
            }
        }

        public string ExceptionText
        {
            get { return _exceptionText; }
            set
            {
                _exceptionText = value;
                OnNotifyPropertyChanged("ExceptionText");
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnNotifyPropertyChanged("Message");
            }
        }

        public string StackTrace
        {
            get { return _stackTrace; }
            set
            {
                _stackTrace = value;
                OnNotifyPropertyChanged("StackTrace");
            }
        }

        /// <summary>
        /// Expects a non-null exception. For example, 2 lines of exception text, 1 line of message,
        /// no additional text and a 12-line stack trace count as 2+1+5=8 lines. That gives
        /// 260+8*20=420, which is used unless the working area is shorter than 520.
        /// </summary>
        public Exception ExceptionToDisplay
        {
            get { return _exceptionToDisplay; }
            set
            {
                _exceptionToDisplay = value;
                OnNotifyPropertyChanged("ExceptionToDisplay");
                // StackTrace can be null for an exception that was never thrown, and the line
                // count below allows for that.
                StackTrace = value.StackTrace;
                ExceptionText = IntervalZero.RTX64.RTX64Exception.GetExtendedExceptionMessage(value).Trim();
                var messageLines = ExceptionText == null ? 0 : ExceptionText.LineCount();
                messageLines += Message == null ? 0 : Message.LineCount();
                messageLines += AdditionalText == null ? 0 : AdditionalText.LineCount();
                messageLines += StackTrace == null ? 0 : Math.Min(StackTrace.LineCount(), MaxStackTraceLinesToShow);
                var newHeight = StartHeight + messageLines * HeightPerLine;
                // Without an Owner, the primary screen sets the height limit.
                var screen = Owner == null ? WpfScreen.Primary : WpfScreen.GetScreenFrom(Owner);
                Height = Math.Min(screen.WorkingArea.Height - DialogMargin, newHeight);
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        public ExceptionDialog()
        {
            InitializeComponent();
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each setter passes its name explicitly; if a setter relied on the CallerMemberName
        /// default instead, the compiler would supply that setter's property name.
        /// </summary>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Setting DialogResult closes a dialog opened with ShowDialog and returns this value to
        /// the caller.
        /// </summary>
        private void YesButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void NoButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        private void CopyCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy is offered only when both the exception text and the stack trace are non-empty.
            e.CanExecute = !string.IsNullOrEmpty(ExceptionText) && !string.IsNullOrEmpty(StackTrace);
            e.Handled = true;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        private void CopyCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The clipboard text frames the exception text with blank lines and puts a StackTrace
            // heading before the trace.
            Clipboard.SetText($"\n{ExceptionText}\n\nStackTrace:\n{StackTrace}\n");
        }
    }
}
