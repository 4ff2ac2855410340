/*
 * Converts a recorded RTX64 monitoring session into text files on a background worker, and lets
 * the user pick the session, the output file and a session folder to delete. Picking a .monx or
 * .mev session also proposes a .txt output path beside it. The convert command then gives the
 * session path to the worker, which reads events in batches, writes one line per event and rolls
 * over to numbered files past a size limit. The paths and the worker are static, so another
 * instance of this page sees the same state, and PageLoaded restores the busy controls. When the
 * worker ends, the completion handler reports any error, opens the output through the shell and
 * resets the controls on whichever page is current.
 */
using IntervalZero.RTX64.Monitor;
using Microsoft.Win32;
using RTX64Monitor;
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Control = System.Windows.Forms.Control;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using MessageBox = System.Windows.MessageBox;
using DialogResult = System.Windows.Forms.DialogResult;
using System.Text;
using System.Runtime.CompilerServices;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Threading;
using System.IO.Compression;

namespace Rtx64Monitor
{
    public partial class ManageSessionLogsPage : IMonitorPage, INotifyPropertyChanged
    {
        /// <summary>
        /// Written on the worker thread and read by the completion handler; empty means the last
        /// conversion raised no error.
        /// </summary>
        static private string ErrorString { get; set; }

        /// <summary>
        /// Starting folder for the save dialog until an output file is chosen; unlike the other
        /// paths it is per instance and starts as the user's Documents folder.
        /// </summary>
        private string _sessionLogOutputFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

        /// <summary>
        /// 512,000,000; once the running count passes this, the worker closes the current output
        /// file and starts a numbered one.
        /// </summary>
        private const int MaxLogFileSize = 512 * 1000 * 1000;

        public ManageSessionLogsPage()
        {
            InitializeComponent();
            // Registers this instance so _worker_RunWorkerCompleted can find the page now shown
            // and reset its controls.
            MainWindow.CurrentPage = this;
        }

        /// <summary>
        /// Signature used to queue ChangeFolderBrowserBoxTitle through Dispatcher.BeginInvoke with
        /// the title as its argument.
        /// </summary>
        public delegate void ChangeTitleDelegate(string title);
        /// <summary>
        /// FolderBrowserDialog has no title property. This is posted with BeginInvoke before
        /// ShowDialog, so it runs once the modal dialog is pumping messages. A timer then renames
        /// every window in this process whose title differs from the main window's title. It
        /// keeps polling every 500 ms for up to 5 seconds or until a rename happens.
        /// </summary>
        private void ChangeFolderBrowserBoxTitle(string title)
        {
            // Set on the timer thread and read by the polling loop below.
            var titleChanged = false;
            string mainWindowTitle = MainWindow.WindowInstance.Title;
            // Runs on a thread-pool thread at each tick; errors are swallowed, so a failed tick
            // just waits for the next one.
            TimerCallback timerCallback = delegate (object e)
            {
                // One buffer is reused for every handle; LINQ runs Select and then Where for each
                // element in turn, so the filter always reads the title of the handle just
                // queried.
                var windowTitle = new StringBuilder(1024);

                try
                {
                    var processId = Process.GetCurrentProcess().Id;
                    // Skips untitled windows (length 0) and the main window, matched on its title
                    // ignoring case; every other titled window of the process gets the new title.
                    foreach (var handle in EnumerateProcessWindowHandles(processId)
                    .Select(handle => new { handle, len = NativeMethods.GetWindowText(handle, windowTitle, windowTitle.Capacity) })
                    .Where(o => (o.len > 0 && string.Compare(windowTitle.ToString(), mainWindowTitle, StringComparison.CurrentCultureIgnoreCase) != 0))
                    .Select(x => x.handle))
                    {
                        NativeMethods.SetWindowText(handle, title);
                        titleChanged = true;
                    }
                }
                catch (Exception)
                {

                }

            };

            Timer timer = null;

            try
            {
                var t = DateTime.Now;
                // First tick after 500 ms, then every 500 ms.
                timer = new Timer(timerCallback, null, 500, 500);
                // Pumps messages instead of blocking, because this runs on the UI thread inside
                // the dialog's modal loop; a rename on the first tick ends it after about 0.5 s,
                // otherwise it gives up after 5 s.
                while (!titleChanged && (DateTime.Now - t).TotalSeconds < 5.0)
                {
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(0);
                }

            }
            catch (Exception)
            {

            }
            finally
            {
                // Disposing stops further ticks, so no window is renamed once the wait is over.
                timer?.Dispose();
            }
        }
        /// <summary>
        /// Gathers the windows that EnumThreadWindows reports for every thread of the process; the
        /// callback returns true so enumeration goes on through each thread's windows.
        /// </summary>
        private static IEnumerable<IntPtr> EnumerateProcessWindowHandles(int processId)
        {
            var handles = new List<IntPtr>();

            foreach (ProcessThread thread in Process.GetProcessById(processId).Threads)
                NativeMethods.EnumThreadWindows(thread.Id,
                    (hWnd, lParam) => { handles.Add(hWnd); return true; }, IntPtr.Zero);

            return handles;
        }

        private void SessionOutputFileTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(sender is TextBox textBox))
            {
                return;
            }

            // The full path goes into the tooltip because the box may be too narrow to show it.
            textBox.ToolTip = textBox.Text;
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // WaitOne(0) does not block, and because the event auto-resets it consumes the signal
            // set at conversion start, so only the first Cancel click after a start calls
            // CancelAsync.
            if (ConversionStartEvent.WaitOne(0))
            {
                // Only a request; the worker checks CancellationPending per event and after each
                // batch, which can be up to 10 s away while it sleeps.
                Worker.CancelAsync();
            }

            Convert.IsEnabled = true;
        }

        public void UpdateUserInterface()
        {
            // Keeps the panel 140 px narrower than the main window; a window 1000 wide gives a
            // maximum of 860.
            MainStackPanel.MaxWidth = MainWindow.WindowInstance.Width - 140;
            InvalidateVisual();
        }

        private void PageLoaded(object sender, RoutedEventArgs e)
        {
            UpdateUserInterface();

            // The worker is static, so if this page is shown again during a conversion, the
            // controls are put back into the busy state that a started conversion sets.
            if (Worker.IsBusy)
            {
                Progress.Visibility = Visibility.Visible;

                Cancel.IsEnabled = true;
                Convert.IsEnabled = false;

                SessionOutputFileTextBlock.IsEnabled = false;
                SetOutputFileButton.IsEnabled = false;

                InvalidateVisual();
            }
        }

        private void DeleteButtonClick(object sender, RoutedEventArgs e)
        {
            string folderPath = DeleteSessionOutputFile.Text;
            // An empty or blank path is reported as a missing folder without calling the
            // subsystem.
            if (string.IsNullOrWhiteSpace(folderPath))
            {
                MessageBox.Show(MainWindow.WindowInstance, "Folder does not exist", this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            try
            {
                // A false result is turned into an exception so both failure paths share the
                // message below.
                if (!(MainWindow.MonitorSubsystem.DeleteSession(folderPath)))
                {
                    throw new Exception();
                }

                // Clears the path and disables Delete, so another delete needs a new folder
                // choice.
                DeleteSessionOutputFile.Text = string.Empty;
                Delete.IsEnabled = false;

                this.InvalidateVisual();
            }
            catch (Exception ex)
            {
                MessageBox.Show(MainWindow.WindowInstance, string.Format("Unable to Delete Folder.\nCheck your access rights or close all references to this session.\n{0}", MainWindow.GetExtendedExceptionMessage(ex)), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void SetDeleteSessionFolderClick(object sender, RoutedEventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.ShowNewFolderButton = true;
                dialog.SelectedPath = SessionLogFolder;
                dialog.Description = "Select the folder location for deleting RTX64 monitoring session logs. Session logs can only exist on local drives.";

                var windowInteropHelper = new System.Windows.Interop.WindowInteropHelper(MainWindow.WindowInstance);
                System.Windows.Forms.IWin32Window owner = new WindowWrapper(windowInteropHelper.Handle);
                ChangeTitleDelegate changeTitleDelegate = ChangeFolderBrowserBoxTitle;
                // Queued now but run only once ShowDialog is pumping messages, so the dialog
                // window exists when the renaming starts.
                Dispatcher.BeginInvoke(changeTitleDelegate, Title);

                if (dialog.ShowDialog(owner) != DialogResult.OK)
                {
                    return;
                }

                var directoryInfo = new DirectoryInfo(dialog.SelectedPath);

                try
                {
                    // A folder counts only if it directly holds at least one .mev file; the thrown
                    // exception and any GetFiles error, such as a missing folder, both lead to the
                    // message below.
                    if (!directoryInfo.GetFiles("*.mev", SearchOption.TopDirectoryOnly).Any())
                    {
                        throw new Exception();
                    }

                    DeleteSessionOutputFile.Text = dialog.SelectedPath;
                    DeleteSessionOutputFile.SetRightJustified();

                    Delete.IsEnabled = true;
                }
                catch (Exception)
                {
                    MessageBox.Show(MainWindow.WindowInstance, string.Format("Folder {0} does not contain any event sessions.", dialog.SelectedPath), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// An empty name tells WPF bindings that every property changed, which is why each setter
        /// below passes "".
        /// </summary>
        public void OnPropertyChanged(string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public static readonly RoutedUICommand SetMonitoringFileCmd = new RoutedUICommand("SetMonitoringFile", "SetMonitoringFileCmd", typeof(ManageSessionLogsPage));

        /// <summary>
        /// False while the command is flagged running, so a repeated click cannot open a second
        /// dialog.
        /// </summary>
        private void SetMonitoringFileCmd_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {

            e.CanExecute = true;
            if (e.Command.IsRunning())
            {
                e.CanExecute = false;
            }
        }
        private async void SetMonitoringFileCmd_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The running flag is set before the dialog work is queued and cleared inside the
            // queued action after the dialog closes, whatever the user chose.
            e.Command.SetIsRunning(true);
            await Dispatcher.BeginInvoke((Action)(() =>
            {

                using (var dialog = new System.Windows.Forms.OpenFileDialog())
                {
                    dialog.Filter = "Monitor session|*.monx|Monitor session file|*.mev";

                    dialog.InitialDirectory = SessionLogFolder;
                    dialog.Title = "Select the RTX64 monitoring session log. Session logs can only be created on local drives.";

                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        var mevFileInfo = new FileInfo(dialog.FileName);
                        // Picking C:\Logs\run.mev gives folder C:\Logs, session file
                        // C:\Logs\run.mev and proposed output C:\Logs\run.txt.
                        SessionLogFolder = mevFileInfo.DirectoryName;

                        SessionLogFile = $"{SessionLogFolder}\\{mevFileInfo.Name}";
                        SessionOutputFile = mevFileInfo.FullName.Replace(mevFileInfo.Extension, ".txt");

                        SessionFileTextBox.SetRightJustified();
                        SessionOutputFileTextBlock.SetRightJustified();
                    }
                }
                e.Command.SetIsRunning(false);
            }));
        }

        public static readonly RoutedUICommand SetOutputFileCmd = new RoutedUICommand("SetOutputFile", "SetOutputFileCmd", typeof(ManageSessionLogsPage));

        private void SetOutputFileCmd_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            if (e.Command.IsRunning())
            {
                e.CanExecute = false;
            }
        }

        private async void SetOutputFileCmd_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true);
            await Dispatcher.BeginInvoke((Action)(() =>
            {
                var fileName = string.Empty;

                // Prefers the folder and name of an output already chosen; otherwise it starts in
                // SessionLogOutputFolder and proposes the session name without extension, so
                // run.monx gives run and DefaultExt adds .txt.
                var initialDirectory = SessionLogOutputFolder;
                if (!string.IsNullOrEmpty(SessionOutputFile))
                {
                    var textFileInfo = new FileInfo(SessionOutputFile);

                    fileName = textFileInfo.Name;
                    initialDirectory = textFileInfo.DirectoryName;
                }
                else if (!string.IsNullOrEmpty(SessionLogFile))
                {
                    var sessionLogFileInfo = new FileInfo(SessionLogFile);
                    fileName = sessionLogFileInfo.Name.Replace(sessionLogFileInfo.Extension, "");
                }

                if (string.IsNullOrEmpty(initialDirectory))
                {
                    initialDirectory = "";
                }


                // OverwritePrompt is off because the convert command asks about overwriting before
                // it starts; CheckFileExists is off so a new name can be typed.
                var dialog = new SaveFileDialog
                {
                    InitialDirectory = initialDirectory,
                    FileName = fileName,
                    DefaultExt = ".txt",
                    Filter = "Text documents (.txt)|*.txt",
                    CreatePrompt = true,
                    Title = "Select converted log file",
                    CheckFileExists = false,
                    CheckPathExists = true,
                    OverwritePrompt = false
                };

                var result = dialog.ShowDialog();
                // ShowDialog returns a nullable bool; only true counts as a choice.
                if (result != null && result.Value)
                {
                    SessionOutputFile = dialog.FileName;
                    var textFileInfo = new FileInfo(SessionOutputFile);
                    // Remembered so the next browse for an output starts in the folder just
                    // chosen.
                    SessionLogOutputFolder = textFileInfo.DirectoryName;

                    SessionOutputFileTextBlock.SetRightJustified();
                }
                e.Command.SetIsRunning(false);
            }));
        }

        public static readonly RoutedUICommand ConvertMonitoringFileCmd = new RoutedUICommand("ConvertMonitoringFile", "ConvertMonitoringFileCmd", typeof(ManageSessionLogsPage));
        /// <summary>
        /// Convert needs both a session file and an output file and stays disabled while a
        /// conversion is flagged running.
        /// </summary>
        private void ConvertMonitoringFileCmd_OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            if (e.Command.IsRunning())
            {
                e.CanExecute = false;
            }
            else if (string.IsNullOrEmpty(SessionLogFile) || string.IsNullOrEmpty(SessionOutputFile))
            {
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Static copy of the session path for the worker thread, set on the UI thread just before
        /// the worker starts.
        /// </summary>
        static private string _eventLog = string.Empty;

        private async void ConvertMonitoringFileCmd_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Command.SetIsRunning(true);
            await Dispatcher.BeginInvoke((Action)(() =>
            {

                // The reader is given the session file that the user picked.
                _eventLog = SessionLogFile;

                // Declining the overwrite clears the running flag here, since no worker will run
                // to clear it.
                if (File.Exists(SessionOutputFile))
                {
                    if (MessageBox.Show(MainWindow.WindowInstance, $"{SessionOutputFile} already exists.\n\nDo you wish to overwrite it?", this.Title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) != MessageBoxResult.Yes)
                    {
                        e.Command.SetIsRunning(false);
                        return;
                    }
                }


                // After a start the running flag stays set until _worker_RunWorkerCompleted clears
                // it, keeping Convert disabled during the whole conversion.
                Worker.RunWorkerAsync();

                // Marks a conversion as in progress; CancelButtonClick consumes this signal to
                // decide whether to cancel.
                ConversionStartEvent.Set();

                Cancel.IsEnabled = true;

                Progress.Visibility = Visibility.Visible;
            }));

        }

        // We use these events to coordinate between the UI thread and the worker function.
        static private readonly AutoResetEvent ConversionComplete = new AutoResetEvent(false);

        static private readonly AutoResetEvent ConversionStartEvent = new AutoResetEvent(false);

        /// <summary>
        /// Static so every page instance shares one worker; Worker creates it on first use.
        /// </summary>
        private static BackgroundWorker _worker;

        static private string _sessionOutputFile = "";

        /// <summary>
        /// Like the session paths, the backing field is static, so the value survives across page
        /// instances.
        /// </summary>
        public string SessionOutputFile
        {
            get { return _sessionOutputFile; }
            private set
            {
                _sessionOutputFile = value;
                OnPropertyChanged("");
            }
        }

        public string SessionLogOutputFolder
        {
            get { return _sessionLogOutputFolder; }
            private set
            {
                _sessionLogOutputFolder = value; OnPropertyChanged("");
            }
        }

        static private string _sessionLogFolder = MainWindow.MonitorSubsystem.LogFolder;
        public string SessionLogFolder
        {
            get { return _sessionLogFolder; }
            private set
            {
                _sessionLogFolder = value;
                OnPropertyChanged("");
            }
        }

        static private string _sessionLogFile = "";
        public string SessionLogFile
        {
            get { return _sessionLogFile; }
            private set
            {
                _sessionLogFile = value;
                OnPropertyChanged("");
            }
        }

        // Set up a background worker to run the log file conversion.
        private BackgroundWorker Worker
        {
            get
            {
                if (_worker != null)
                {
                    return _worker;
                }

                // Built once, so handlers are attached once per worker; they read only static
                // state or MainWindow.CurrentPage, so they still work after another instance of
                // the page is shown.
                _worker = new BackgroundWorker
                {
                    WorkerReportsProgress = true,
                    WorkerSupportsCancellation = true
                };
                _worker.DoWork += _worker_DoWork;
                _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;

                return _worker;
            }
        }

        // This is the function that runs on the background thread and does the actual conversion
        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Cleared first so an error from an earlier run is not shown again.
            ErrorString = string.Empty;

            try
            {

                using (var monitorEventStore = new EventReader(_eventLog))
                {

                    TextWriter writer;

                    try
                    {
                        // Creates or truncates the output file; failure ends the run before any
                        // event is read.
                        writer = File.CreateText(SessionOutputFile);
                    }
                    catch (Exception exception)
                    {
                        ErrorString = $"Error converting log file {SessionOutputFile}.\nThe log file may be being converted in another window.\n\n{MainWindow.GetExtendedExceptionMessage(exception)}";
                        return;
                    }

                    var bytesWritten = 0;

                    var fileIndex = 0;

                    var textFileInfo = new FileInfo(SessionOutputFile);

                    do
                    {
                        Thread.Sleep(10000);    // Monitoring events are infrequent so just sleep a while.
                        try
                        {
                            // Reads up to 100 events; a null result ends the conversion normally.
                            var events = monitorEventStore.ReadEvents(100);

                            if (events == null)
                            {
                                break;
                            }

                            // TakeWhile stops in the middle of a batch once cancel is requested;
                            // each event's string form becomes its line.
                            var convertedEvents = events
                                .TakeWhile(monitorEvent => !Worker.CancellationPending)
                                .Select(monitorEvent => $"{monitorEvent}");

                            foreach (var convertedEvent in convertedEvents)
                            {
                                // Each line counts its length plus 2 for the line break. With
                                // 511,999,950 already counted, a 100-character line brings the
                                // count to 512,000,052, so the file is closed, a numbered one is
                                // opened and the count becomes 102.
                                bytesWritten += (convertedEvent.Length + 2);
                                if (bytesWritten > MaxLogFileSize)
                                {
                                    writer.Close();

                                    fileIndex++;

                                    // C:\Logs\run.txt rolls over to C:\Logs\run.1.txt, then
                                    // run.2.txt and so on.
                                    var fileName = Path.Combine(textFileInfo.DirectoryName, $"{Path.GetFileNameWithoutExtension(textFileInfo.Name)}.{fileIndex}{textFileInfo.Extension}");
                                    try
                                    {
                                        writer = File.CreateText(fileName);
                                    }
                                    catch (Exception exception)
                                    {
                                        ErrorString = $"Error converting log file {fileName}\n{MainWindow.GetExtendedExceptionMessage(exception)}";
                                        monitorEventStore.CloseData();
                                        return;
                                    }

                                    bytesWritten = convertedEvent.Length + 2;
                                }

                                writer.WriteLine(convertedEvent);

                            }

                        }

                        catch (Exception exception)
                        {
                            // Any read, conversion or write error ends the loop; the reader and
                            // writer are still closed below.
                            ErrorString = $"Error parsing events.\n{MainWindow.GetExtendedExceptionMessage(exception)}";
                            break;
                        }

                        Thread.Sleep(10);   // Give the UI thread opportunity to update.
                    }

                    while (!Worker.CancellationPending);

                    // Reached after a null batch, an error in the loop or a cancel.
                    monitorEventStore.CloseData();

                    writer.Close();

                }
            }
            catch (Exception exception)
            {
                // Catches failures outside the inner handlers, including a reader that cannot open
                // _eventLog.
                ErrorString = $"Error creating event reader for {_eventLog}\n{MainWindow.GetExtendedExceptionMessage(exception)}";
            }
        }


        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // RunWorkerAsync is called from a dispatcher action, so this handler runs on the UI
            // thread and may touch controls directly; the event is set on error and on success
            // alike.
            ConversionComplete.Set();

            if (!string.IsNullOrEmpty(ErrorString))
            {
                MessageBox.Show(MainWindow.WindowInstance, ErrorString, MainWindow.WindowInstance.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // Start process asynchronously. 
            var myProcess = new Process { EnableRaisingEvents = true, StartInfo = { FileName = SessionOutputFile, UseShellExecute = true, CreateNoWindow = false } };

            // Disposing the Process object only frees this handle; a viewer started through the
            // shell keeps running.
            using (var process = myProcess)
            {
                try
                {
                    // Only a conversion that ended without an error or a cancel is opened.
                    if (string.IsNullOrEmpty(ErrorString) && !Worker.CancellationPending)
                        process.Start();
                }

                catch (Exception launchex)
                {
                    MainWindow.WindowInstance.Dispatcher.Invoke(() => MessageBox.Show(MainWindow.WindowInstance, $"Error opening {SessionOutputFile}\n{MainWindow.GetExtendedExceptionMessage(launchex)}", MainWindow.WindowInstance.Title, MessageBoxButton.OK, MessageBoxImage.Hand));
                }

                // Uses the page now current, which may differ from the one that started the
                // conversion.
                var page = MainWindow.CurrentPage as ManageSessionLogsPage;

                // Cleared before the page check, so Convert becomes available again even when this
                // page is not shown.
                ConvertMonitoringFileCmd.SetIsRunning(false);

                if (page == null)
                {
                    return;
                }


                page.Progress.Visibility = Visibility.Hidden;
                page.Cancel.IsEnabled = false;
                page.Convert.IsEnabled = true;
                page.SessionOutputFileTextBlock.IsEnabled = true;
                page.SetOutputFileButton.IsEnabled = true;
                page.InvalidateVisual();
            }

        }
    }
}
