using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using IntervalZero.RTX64;
using System.Drawing;
using System.Linq;
using MessageBox = System.Windows.MessageBox;

namespace Rtx64Monitor
{
    /// <summary>
    /// Interaction logic for ExceptionDialog.xaml
    /// </summary>
    public partial class ExceptionDialog : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// The window is this base height plus 20 per text line, capped at the screen working
        /// height less 100.
        /// </summary>
        private const double StartHeight = 260;
        private const double HeightPerLine = 20;
        private const double DialogMargin = 100;
        /// <summary>
        /// Stack trace lines beyond this count add no height. The TextBox scrolls for the rest.
        /// </summary>
        private const int MaxStackTraceLinesToShow = 5;

        private MessageBoxImage _errorType;
        private string _additionalText;
        private ImageSource _dialogIcon;
        private string _dialogTitleText;
        private string _exceptionText;
        private string _message;
        private string _stackTrace;
        private Exception _exceptionToDisplay;
        /// <summary>
        /// Maps the image to a system icon. Error and Stop share Hand's value, Warning shares
        /// Exclamation's and Information shares Asterisk's, so those cases cover them. None clears
        /// DialogIcon.
        /// </summary>
        public MessageBoxImage ErrorType
        {
            get { return _errorType; }
            set
            {
                _errorType = value;
                OnNotifyPropertyChanged();

                Icon icon = null;

                switch (value)
                {
                    case MessageBoxImage.None:
                        break;
                    case MessageBoxImage.Exclamation:
                        icon = SystemIcons.Warning;
                        break;
                    case MessageBoxImage.Question:
                        icon = SystemIcons.Question;
                        break;
                    case MessageBoxImage.Asterisk:
                        icon = SystemIcons.Information;
                        break;
                    case MessageBoxImage.Hand:
                        icon = SystemIcons.Error;
                        break;
                }

                if (icon != null)
                {
                    DialogIcon = icon.ToImageSource();
                }
                else
                {
                    DialogIcon = null;
                }
            }
        }

        /// <summary>
        ///     Gets and sets the additional text to be displayed as a custom description of the error
        /// </summary>
        public string AdditionalText
        {
            get { return _additionalText; }
            set
            {
                _additionalText = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets and sets the icon that is used for this MessageBox as a representaion of the error
        /// </summary>
        public ImageSource DialogIcon
        {
            get { return _dialogIcon; }
            set
            {
                _dialogIcon = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets and sets the message box title
        /// </summary>
        public string DialogTitleText
        {
            get { return _dialogTitleText; }
            set
            {
                _dialogTitleText = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets and sets the Exception Message
        /// </summary>
        public string ExceptionText {
            get { return _exceptionText; }
            private set
            {
                _exceptionText = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets and sets the exception message that is shown to the user.
        /// </summary>
        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets and sets the Stack Trace contents
        /// </summary>
        public string StackTrace
        {
            get { return _stackTrace; }
            set
            {
                _stackTrace = value;
                OnNotifyPropertyChanged();
            }
        }

        /// <summary>
        ///     Gets and sets the exception to display using the dialog.  This intended to allow for exceptions
        ///     to me modified prior to being shown (such as in HtrDump to show a translated error message]
        /// </summary>
        public Exception ExceptionToDisplay
        {
            get { return _exceptionToDisplay; }
            // Set Message, AdditionalText and Owner before this property, because their line
            // counts and the owner's screen are read here to size the window.
            set
            {
                _exceptionToDisplay = value;
                OnNotifyPropertyChanged();

                StackTrace = value.StackTrace;
                ExceptionText = RTX64Exception.GetExtendedExceptionMessage(value).Trim();

                // For example, 1 + 2 + 0 lines plus a 30-line trace capped at 5 gives 8, so the
                // height is 260 + 8 × 20 = 420.
                var totalLines = ExceptionText.LineCount() + Message.LineCount() + AdditionalText.LineCount() + Math.Min(StackTrace.LineCount(), MaxStackTraceLinesToShow);
                var suggestedHeight = StartHeight + (totalLines * HeightPerLine);

                var screen = Owner == null ? WpfScreen.Primary : WpfScreen.GetScreenFrom(Owner);

                // On a working area 1040 high the cap is 940, so 420 stands.
                Height = Math.Min(screen.WorkingArea.Height - DialogMargin, suggestedHeight);

                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }

        /// <summary>
        ///     Constructor that initializees Component plus sets DataContext for this length to allow for databinding
        /// </summary>
        public ExceptionDialog()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this window's own properties.
            DataContext = this;
        }

        /// <summary>
        ///     As part of InotifyPropertyChanged interface, used to broadcast data changes to bound properties
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// As part of InotifyPropertyChanged interface, used to broadcast data changes to bound properties
        /// </summary>
        /// <param name="name"></param>
        protected virtual void OnNotifyPropertyChanged([CallerMemberName] string name = "")
        {
            // CallerMemberName supplies the calling property's name, which the bindings match on.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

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

        private void CopyCommandBindingCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy is offered only when both the exception text and the stack trace are non-empty.
            // Handled stops further routing.
            e.CanExecute = !string.IsNullOrEmpty(ExceptionText) && !string.IsNullOrEmpty(StackTrace);
            e.Handled = true;
        }

        private void CopyCommandBindingExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            Clipboard.SetText(string.Format("\n{0}\n\nStackTrace:\n{1}\n", ExceptionText,
                    StackTrace));
        }

    }
}
