/*
 * Converts a monitoring session's event log into a text file on a shared background worker, and
 * also lets the user choose the session root folder and the output file, and delete a session
 * folder. ConvertClick stores the source and target paths in static fields, then starts the
 * worker. _worker_DoWork reads events in batches and writes one line per event, moving to a
 * numbered file once MaxLogFileSize is passed, and records any failure in ErrorString. The
 * completion handler reports that error or opens the result, then re-enables the page's controls.
 * Because the worker and paths are static, a conversion can outlive a page instance; PageLoaded
 * and the completion handler resynchronise the controls through MainWindow.CurrentPage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Microsoft.Win32;
using IntervalZero.RTX64.Monitor;
using MessageBox = System.Windows.MessageBox;
using Page = System.Windows.Controls.Page;
using Timer = System.Threading.Timer;
using ComboBox = System.Windows.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;

namespace Rtx64Monitor
{
    public partial class ManageSessionLogsPage : IMonitorPage
    {
        /// <summary>
        /// Set by the worker thread and read by the completion handler; an empty string means the
        /// last conversion succeeded.
        /// </summary>
        private static string ErrorString { get; set; }

        /// <summary>
        /// Source session path and target text file, set by ConvertClick before the worker starts
        /// because DoWork takes no argument.
        /// </summary>
        private static string eventLog = String.Empty;
        private static string sessionOutputFile = String.Empty;
        /// <summary>
        /// Shared by all page instances so a running conversion survives navigation; access it
        /// through Worker, which creates it on demand.
        /// </summary>
        private static BackgroundWorker _worker = null;
        /// <summary>
        /// Signalled by the completion handler when a conversion finishes.
        /// </summary>
        private static readonly AutoResetEvent _conversionComplete = new AutoResetEvent(false);
        /// <summary>
        /// Signalled on each start; CancelButtonClick consumes it with WaitOne(0), so only the
        /// first Cancel click per conversion calls CancelAsync.
        /// </summary>
        private static readonly AutoResetEvent _conversionStartEvent = new AutoResetEvent(false);
        /// <summary>
        /// Compared with a running count of characters plus two per line, not with a byte count.
        /// </summary>
        private const int MaxLogFileSize = 512000000;

        /// <summary>
        /// The event handlers are attached only when the worker is created, so they are never
        /// attached twice.
        /// </summary>
        private static BackgroundWorker Worker
        {
            get
            {
                // call constructor if the worker has been cleaned up.
                if (_worker == null)
                {
                    _worker = new BackgroundWorker();
                    // Create a background worker thread that ReportsProgress &
                    // SupportsCancellation
                    // Hook up the appropriate events.
                    _worker.WorkerReportsProgress = true;
                    _worker.WorkerSupportsCancellation = true;
                    _worker.DoWork += _worker_DoWork;
                    _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
                }
                return _worker;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread; every exit path either returns early after closing what is
        /// open, or falls through to close both the reader and the current output file.
        /// </summary>
        private static void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            ErrorString = String.Empty;

            EventReader eventReader;
            try
            {
                // On failure nothing has been opened yet, so the method returns with only
                // ErrorString set.
                eventReader = new EventReader(eventLog);
            }
            catch (Exception ex)
            {
                ErrorString = String.Format("Error creating event reader for {0}\n{1}", eventLog, MainWindow.GetExtendedExceptionMessage(ex));
                return;
            }

            TextWriter sessionLogFile;
            try
            {
                // File.CreateText creates or truncates the file; the overwrite was already
                // confirmed in ConvertClick.
                sessionLogFile = File.CreateText(sessionOutputFile);
            }
            catch (Exception ex)
            {
                ErrorString = String.Format("Error converting log file {0}." +
                                            "\nThe log file may be being converted in another window." +
                                            "\n\n{1}",
                       sessionOutputFile,
                       MainWindow.GetExtendedExceptionMessage(ex));
                eventReader.CloseData();
                return;
            }

            // Characters in the current output file, and the number of extra files created so far.
            int fileSize = 0;
            int fileCount = 0;

            // Used to build the names of the extra files in the same folder as the first one.
            FileInfo sessionOutputFileInfo = new FileInfo(sessionOutputFile);
            do
            {
                try
                {
                    // Read an event log.
                    var monitorEvents = eventReader.ReadEvents(100);
                    // A null batch ends the loop; within a batch, lines are written only until
                    // cancellation is pending, after which the do-while condition ends the outer
                    // loop.
                    if (monitorEvents == null)
                        // We be at the end of the log file.
                        break;
                    // Write each event string to the output file
                    foreach (var logString in monitorEvents.TakeWhile(monitorEvent => !Worker.CancellationPending).Select(monitorEvent => monitorEvent.ToString()))
                    {
                        fileSize += logString.Length + 2;      // Add in the carriage return and Linefeed
                        // Example: with 511,999,950 counted and a 98-character line, the count
                        // becomes 512,000,050, so that line opens run.1.txt next to run.txt, then
                        // run.2.txt, and so on.
                        if (fileSize > MaxLogFileSize)      // Start a new file past the max file size
                        {
                            // The full file is closed before its replacement is created, so a
                            // failed create leaves nothing open but the reader.
                            sessionLogFile.Close();    // Close the current file
                            fileCount++;                // Add to the file count
                                              // Construct the new file name.
                            string nextLogFile = Path.Combine(sessionOutputFileInfo.DirectoryName,
                                                                    String.Format("{0}.{1}{2}",
                                                                     Path.GetFileNameWithoutExtension(sessionOutputFileInfo.Name),
                                                                     fileCount,
                                                                     sessionOutputFileInfo.Extension));
                            try
                            {
                                sessionLogFile = File.CreateText(nextLogFile);
                            }
                            catch (Exception ex)
                            {
                                ErrorString = String.Format("Error converting log file {0}\n{1}", nextLogFile, MainWindow.GetExtendedExceptionMessage(ex));
                                eventReader.CloseData();
                                return;
                            }
                            // The line that crossed the limit is the first line of the new file,
                            // so the count restarts at its own length plus two.
                            fileSize = logString.Length + 2;      // the new file size
                        }
                        sessionLogFile.WriteLine(logString);
                    }
                }
                catch (Exception ex)
                {
                    // Any reading or writing error ends the conversion; whatever was written so
                    // far stays in the output file.
                    ErrorString = String.Format("Error parsing events.\n{0}",
                           MainWindow.GetExtendedExceptionMessage(ex));
                    break;
                }
                // Pauses briefly between batches.
                Thread.Sleep(10);
            } while (!Worker.CancellationPending);

            // Reached at the end of the log, on cancellation or after a parse error.
            eventReader.CloseData();
            sessionLogFile.Close();
        }

        /// <summary>
        /// Runs after every conversion, including failed or cancelled ones; the output file is
        /// opened only when the conversion ended without an error or a cancel.
        /// </summary>
        private static void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Signalled before any message box, so the signal is not held back while a modal box
            // is open.
            _conversionComplete.Set();
            if (!string.IsNullOrEmpty(ErrorString))
            {
                MessageBox.Show(MainWindow.WindowInstance, ErrorString, MainWindow.WindowInstance.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            Process notepadProcess = new Process
            {
                EnableRaisingEvents = true,
                StartInfo =
                {
                    FileName = sessionOutputFile,
                    UseShellExecute = true,
                    CreateNoWindow = false
                }
            };
            try
            {
                // The file is opened with the application the shell associates with its extension,
                // and only after a run that ended with no error and no cancel request.
                if (string.IsNullOrEmpty(ErrorString) && !((BackgroundWorker) sender).CancellationPending)
                    notepadProcess.Start();
            }
            catch (Exception launchex)
            {
                MainWindow.WindowInstance.Dispatcher.Invoke(new Action
                    (
                        () => MessageBox.Show(MainWindow.WindowInstance,
                                               string.Format("{0} {1}\n{2}",
                                                             "Error opening",
                                                             sessionOutputFile,
                                                             MainWindow.GetExtendedExceptionMessage(launchex)),
                                              MainWindow.WindowInstance.Title,
                                              MessageBoxButton.OK,
                                              MessageBoxImage.Error)
                        )
                    );
            }

            // The page that started the run may have been replaced; only the page currently shown,
            // if it is this kind of page, has its controls restored.
            var page = MainWindow.CurrentPage as ManageSessionLogsPage;
            if (page != null)
            {
                page.Progress.Visibility = System.Windows.Visibility.Hidden;
                page.Cancel.IsEnabled = false;
                page.Convert.IsEnabled = true;
                page.SessionOutputFile.IsEnabled = true;
                page.SetOutputFile.IsEnabled = true;
                page.SessionLogNameComboBox.IsEnabled = true;
                page.SetSessionFolder.IsEnabled = true;
                page.InvalidateVisual();
            }
        }

        /// <summary>
        /// Instance defaults: sessions come from the subsystem's log folder, and output goes to the
        /// user's Documents folder until another is chosen.
        /// </summary>
        private string _sessionLogFolder = MainWindow.MonitorSubsystem.LogFolder;
        private string _sessionLogOutputFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        private String SessionLogOutputFolder
        {
            get { return _sessionLogOutputFolder; }
            set { _sessionLogOutputFolder = value; }
        }

        private String SessionLogFolder
        {
            get { return _sessionLogFolder; }
            set { _sessionLogFolder = value; }
        }

        public ManageSessionLogsPage()
        {
            InitializeComponent();
            // Registers this instance so the static completion handler can find the live page.
            MainWindow.CurrentPage = this;
        }

        private void SessionLogNameComboBoxLoaded(object sender, System.Windows.RoutedEventArgs eventArgs)
        {
            var comboBox = sender as ComboBox;
            if (comboBox == null)
                return;
            BuildSessionLogComboBox(comboBox);
        }

        /// <summary>
        /// Lists each immediate subfolder of SessionLogFolder that directly holds at least one .mev
        /// file. The list and the output path are cleared first, so on any failure the Convert
        /// button stays disabled.
        /// </summary>
        private void BuildSessionLogComboBox(ItemsControl comboBox)
        {
            var directoryNames = new List<String>();

            SessionOutputFile.Text = "";

            comboBox.Items.Clear();
            UpDateConvertButton();

            var eventsFolder = new DirectoryInfo(SessionLogFolder);

            try
            {
                foreach (var eventsSubDir in eventsFolder.GetDirectories())
                {
                    try
                    {
                        // A subfolder that cannot be read is skipped rather than ending the scan.
                        var mevFiles = eventsSubDir.GetFiles("*.mev", SearchOption.TopDirectoryOnly);
                        if (mevFiles.Length > 0)
                            directoryNames.Add(eventsSubDir.Name);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
                // If the root folder cannot be listed, the combo box stays empty.
                return;
            }
            if (directoryNames.Count == 0)
            {
                // With no sessions, the empty controls are sized relative to the page width.
                comboBox.Width = Width - 200;
                SessionOutputFile.Width = Width - 200;
                return;
            }

            // Sorted ascending, then each name is inserted at index 0, so the list shows
            // descending order: A, B, C appears as C, B, A and C is selected.
            directoryNames.Sort();

            foreach (var titleItem in directoryNames.Select(directoryName => new TextBlock() { Text = directoryName }))
            {
                comboBox.Items.Insert(0, titleItem);
            }

            SessionLogNameComboBox.SelectedIndex = 0;
            // Example: session "Run7" with the default folder gives Documents\Run7.txt.
            SessionOutputFile.Text = Path.Combine(SessionLogOutputFolder, SessionLogNameComboBox.Text + ".txt");
            UpDateConvertButton();
        }

        private void UpDateConvertButton()
        {
            // Convert is allowed only when no conversion is running, a session is selected and an
            // output path is set.
            bool convert=!Worker.IsBusy && !String.IsNullOrEmpty(SessionLogNameComboBox.Text);

            if (String.IsNullOrEmpty(SessionOutputFile.Text))
                convert = false;

            Convert.IsEnabled = convert;
        }

        private void SessionLogNameComboBoxSelectionChanged(object sender, SelectionChangedEventArgs eventArgs)
        {
            // Cleared first, so a selection with no TextBlock item leaves no stale output path.
            SessionOutputFile.Text = String.Empty;

            if (eventArgs.AddedItems.Count < 1)
                return;

            var addedItem = eventArgs.AddedItems[0];
            if (addedItem.GetType() != typeof(TextBlock))
                return;
            var item = addedItem as TextBlock;
            if (item != null)
                SessionOutputFile.Text = Path.Combine(SessionLogOutputFolder, item.Text + ".txt");
            UpDateConvertButton();
            Focus();
        }

        private void SetSessionFolderClick(object sender, RoutedEventArgs eventArgs)
        {
            var folderBrowserDialog1 = new FolderBrowserDialog
            {
                ShowNewFolderButton = true,
                SelectedPath = SessionLogFolder,
                Description="Select the root location for RTX64 monitoring session logs. Session logs can only be created on local drives."
            };

            // Wraps the main window's handle so the WinForms dialog is owned by, and modal to, the
            // WPF window.
            IWin32Window wrapper = new WindowWrapper(new System.Windows.Interop.WindowInteropHelper(MainWindow.WindowInstance).Handle);

            var changeTitleDelegate = new ChangeTitleDelegate(ChangeFolderBrowserBoxTitle);
            // Queued rather than called, so it runs once ShowDialog's modal loop pumps the
            // dispatcher, while the dialog window exists.
            this.Dispatcher.BeginInvoke(changeTitleDelegate, Title);

            if (folderBrowserDialog1.ShowDialog(wrapper) != DialogResult.OK)
                return;

            // The chosen folder is a root of sessions: it is accepted as soon as one immediate
            // subfolder directly holds a .mev file, and the combo box is rebuilt from it.
            var eventsFolder = new DirectoryInfo(folderBrowserDialog1.SelectedPath);
            try
            {
                foreach (var eventsSubDir in eventsFolder.GetDirectories())
                {
                    try
                    {
                        var mevFiles = eventsSubDir.GetFiles("*.mev", SearchOption.TopDirectoryOnly);
                        if (mevFiles.Any())
                        {
                            SessionLogFolder = folderBrowserDialog1.SelectedPath;   // we have a good session folder.
                            BuildSessionLogComboBox(SessionLogNameComboBox);
                            return;                                                 // If we get here we are done.
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

            }
            catch (Exception ex)
            {

                MessageBox.Show(MainWindow.WindowInstance,
                                String.Format("Error iterating event folder.\n\n{0}.",
                                                          MainWindow.GetExtendedExceptionMessage(ex)),
                                Title,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }

            // Reached when no subfolder qualified or when listing the folder failed; the session
            // folder stays unchanged.
            MessageBox.Show(MainWindow.WindowInstance,
                                            String.Format("Folder {0} does not contain any event sessions.",
                                                          folderBrowserDialog1.SelectedPath),
                                            Title,
                                            MessageBoxButton.OK,
                                            MessageBoxImage.Error);
        }

        public delegate void ChangeTitleDelegate(string title);
        /// <summary>
        /// Renames the folder dialog while it is shown. A timer polls every 500 ms while this
        /// thread pumps messages, stopping on the first rename or after five seconds.
        /// </summary>
        private void ChangeFolderBrowserBoxTitle(string title)
        {
            var titleChanged = false;

            var mainWindowTitle = Title;
            // Change the title of the Browse box;
            TimerCallback callback = e =>
            {
                // Shared across the pipeline: GetWindowText fills it in Select just before Where
                // reads it for the same handle, as the query is evaluated one handle at a time.
                var windowTitle = new StringBuilder(1024);
                try
                {
                    foreach (var windowsHandle in
                                           EnumerateProcessWindowHandles(Process.GetCurrentProcess().Id)
                                           .Select(handle => new { handle, len = NativeMethods.GetWindowText(handle, windowTitle, windowTitle.Capacity) })
                                           .Where(o => o.len > 0 && (string.Compare(windowTitle.ToString(), mainWindowTitle, StringComparison.CurrentCultureIgnoreCase) != 0))
                                           .Select(x => x.handle))
                    {
                        // Every titled window of this process whose title differs from the page
                        // title, ignoring case, is renamed to it; windows already carrying that
                        // title are skipped.
                        NativeMethods.SetWindowText(windowsHandle, title);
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
                var startTime = DateTime.Now;
                timer = new Timer(callback, null, 500, 500);

                TimeSpan dif = new TimeSpan();
                while ((!titleChanged) && (dif.TotalSeconds < 5))
                {
                    // Pumps WinForms messages so the UI stays responsive while the timer callback
                    // runs on another thread.
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(0);
                    dif = DateTime.Now - startTime;
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Disposing the timer stops further polling once a window is renamed or five
                // seconds pass.
                if (timer != null)
                    timer.Dispose();
            }
        }

        /// <summary>
        /// Collects the top-level windows of every thread in the given process; the callback
        /// returns true so enumeration continues to the end.
        /// </summary>
        private static IEnumerable<IntPtr> EnumerateProcessWindowHandles(int processId)
        {
            var handles = new List<IntPtr>();

            foreach (ProcessThread thread in Process.GetProcessById(processId).Threads)
                NativeMethods.EnumThreadWindows(thread.Id,
                                 (hWnd, lParam) => { handles.Add(hWnd); return true; },
                                 IntPtr.Zero);

            return handles;
        }

        private void SetOutputFileClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Overwrite is not confirmed here, since ConvertClick asks before replacing an
            // existing file.
            var saveFileDialog1 = new SaveFileDialog
            {
                InitialDirectory = SessionLogOutputFolder,
                FileName = SessionLogNameComboBox.Text,
                DefaultExt = ".txt",
                Filter = "Text documents (.txt)|*.txt",
                CreatePrompt = true,
                Title = "Select converted log file",
                CheckFileExists = false,
                CheckPathExists = true,
                OverwritePrompt = false
            };

            // ShowDialog returns a nullable bool; only true means the user confirmed a file.
            if (saveFileDialog1.ShowDialog() is bool result && result)
            {
                SessionOutputFile.Text = saveFileDialog1.FileName;
                var folderInfo = new FileInfo(SessionOutputFile.Text);
                // Remembered so later session selections put their output in the same folder.
                SessionLogOutputFolder = folderInfo.DirectoryName;
            }
            UpDateConvertButton();
        }

        private void SessionOutputFileTextChanged(object sender, TextChangedEventArgs eventArgs)
        {
            if (!(sender is TextBox textBox))
                return;
            // The tooltip shows the full path when the box is too narrow to display it.
            textBox.ToolTip = textBox.Text;
        }

        private void ConvertClick(object sender, RoutedEventArgs eventArgs)
        {
            // The session folder is the root folder plus the selected name; EventReader receives
            // this folder path.
            eventLog = Path.Combine(SessionLogFolder, SessionLogNameComboBox.Text);
            sessionOutputFile = SessionOutputFile.Text;
            if (File.Exists(sessionOutputFile))
            {
                if (MessageBox.Show(MainWindow.WindowInstance,
                                    string.Format("{0} already exists.\n\nDo you wish to overwrite it?",
                                                   SessionOutputFile.Text),
                                    Title,
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Warning) != MessageBoxResult.Yes)
                    return;
            }

            // RunWorkerAsync throws if the worker is busy, which is why Convert stays disabled
            // while a run is active.
            Worker.RunWorkerAsync();
            // Lets CancelButtonClick tell that a run was started.
            _conversionStartEvent.Set();
            Cancel.IsEnabled = true;
            Convert.IsEnabled = false;
            SessionLogNameComboBox.IsEnabled = false;
            SetSessionFolder.IsEnabled = false;
            SetOutputFile.IsEnabled = false;
            Progress.Visibility = Visibility.Visible;
        }

        private void CancelButtonClick(object sender, RoutedEventArgs eventArgs)
        {
            // Consuming the signal means repeated Cancel clicks call CancelAsync only once per
            // run.
            if (_conversionStartEvent.WaitOne(0))
            {
                Worker.CancelAsync();
            }
            // A conversion that is still stopping keeps Convert off until it completes.
            Convert.IsEnabled = !Worker.IsBusy;
        }

        public void UpdateUserInterface()
        {
            // Keeps the page content 140 units narrower than the main window.
            MainStackPanel.MaxWidth = MainWindow.WindowInstance.Width - 140;
            this.InvalidateVisual();
        }

        private void PageLoaded(object sender, System.Windows.RoutedEventArgs eventArgs)
        {
            UpdateUserInterface();
            // A conversion started from an earlier page instance may still be running, so the
            // controls are locked again.
            if (Worker.IsBusy)
            {
                Progress.Visibility = Visibility.Visible;
                Cancel.IsEnabled = true;
                Convert.IsEnabled = false;
                SessionOutputFile.IsEnabled = false;
                SetOutputFile.IsEnabled = false;
                SessionLogNameComboBox.IsEnabled = false;
                SetSessionFolder.IsEnabled = false;
                this.InvalidateVisual();
            }
        }

        private void DeleteButtonClick(object sender,  RoutedEventArgs routedEventArgs)
        {
            // The path comes from SetDeleteSessionFolderClick, which fills it only for a folder
            // that directly holds .mev files.
            var path = DeleteSessionOutputFile.Text;
            if (String.IsNullOrWhiteSpace(path))
            {
                MessageBox.Show(MainWindow.WindowInstance, "Folder does not exist", Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                // A false result is turned into an exception so both kinds of failure reach the
                // same message box.
                if (MainWindow.MonitorSubsystem.DeleteSession(path) == false)
                    throw new Exception();
                DeleteSessionOutputFile.Text = string.Empty;
                Delete.IsEnabled = false;
                // The deleted session may have been in the conversion list, so the list is
                // rebuilt.
                BuildSessionLogComboBox(SessionLogNameComboBox);
                this.InvalidateVisual();
            }
            catch (Exception ex)
            {
                MessageBox.Show(MainWindow.WindowInstance,
                        string.Format("Unable to Delete Folder.\nCheck your access rights or close all references to this session.\n{0}", MainWindow.GetExtendedExceptionMessage(ex)),
                        Title,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
            }
        }

        private void SetDeleteSessionFolderClick(object sender, RoutedEventArgs eventArgs)
        {
            var folderBrowserDialog1 = new FolderBrowserDialog
            {
                ShowNewFolderButton = true,
                SelectedPath = SessionLogFolder,
                Description="Select the folder location for deleting RTX64 monitoring session logs. Session logs can only exist on local drives."
            };

            IWin32Window wrapper = new WindowWrapper(new System.Windows.Interop.WindowInteropHelper(MainWindow.WindowInstance).Handle);

            var changeTitleDelegate = new ChangeTitleDelegate(ChangeFolderBrowserBoxTitle);
            this.Dispatcher.BeginInvoke(changeTitleDelegate, Title);

            if (folderBrowserDialog1.ShowDialog(wrapper) != DialogResult.OK)
                return;

            // Unlike SetSessionFolderClick, the chosen folder must itself directly hold .mev
            // files, as it is one session rather than a root of sessions.
            var eventsFolder = new DirectoryInfo(folderBrowserDialog1.SelectedPath);
            try
            {
                var mevFiles = eventsFolder.GetFiles("*.mev", SearchOption.TopDirectoryOnly);
                // An empty folder and a listing error both end in the same message, and Delete
                // stays disabled.
                if (!mevFiles.Any())
                    throw new Exception();
                DeleteSessionOutputFile.Text = folderBrowserDialog1.SelectedPath;
                Delete.IsEnabled = true;
            }
            catch (Exception)
            {
                MessageBox.Show(MainWindow.WindowInstance,
                                String.Format("Folder {0} does not contain any event sessions.",
                                               folderBrowserDialog1.SelectedPath),
                                Title,
                                MessageBoxButton.OK,
                                MessageBoxImage.Error);
            }
        }
    }
}
