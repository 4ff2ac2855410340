/*
 * Runs the monitor utility's main window as a single instance and keeps its status line in step
 * with the RTX64 monitor subsystem. Loading reads the MonitorState registry value and starts a
 * registry watcher on the RTX64 control key. Watcher events, F5 and both Loaded handlers all lead
 * to UpdateUserInterfaceStatus, which then asks the hosted page to refresh through IMonitorPage.
 * The RTX64 library objects are lazily created statics that every page shares. Help opens online
 * when a background probe has reached the help site, and otherwise from the local install.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using Microsoft.Win32;
using RegistryMonitor;
using IntervalZero.RTX64;
using System.Windows.Controls;
using MessageBox = System.Windows.MessageBox;

namespace Rtx64Monitor
{
	public partial class MainWindow : Window, IComponentConnector
	{
		/// <summary>
		/// Serializes status refreshes, which can come from the UI thread and, through
		/// Dispatcher.Invoke, from the registry watcher.
		/// </summary>
		private static object UpdateUserInterfaceLockObject = new object();
		/// <summary>
		/// Held while the registry watcher and its handlers are created and started.
		/// </summary>
		private static object RegisteryMonitorCallBackLock = new object();
		private static string HelpTopicId = "1016";
		public const double WindowSizeOffset = 195.0;
		/// <summary>
		/// Backing fields for the lazily created library objects below; each is built on first
		/// access and then reused for the life of the process.
		/// </summary>
		private static IntervalZero.RTX64.Config.Subsystem _configSubsystem;
		private static IntervalZero.RTX64.Config.Product _product;
		private static IntervalZero.RTX64.Control.Subsystem _controlSubSystem;
		private static IntervalZero.RTX64.Config.Network _configRtxNetwork;
		private static IntervalZero.RTX64.Config.Device _configDevice;
		private static IntervalZero.RTX64.Monitor.Subsystem _monitorSubsystem;
		/// <summary>
		/// A named mutex, so a second copy of the program sees the first one's ownership.
		/// </summary>
		private const string MutextName = "RTX64CMonitorMutex";
		internal static Mutex SingleInstanceMutex;
		private static string _rtx64HelpUrl;

		/// <summary>
		/// Prefers the RTX64Common environment variable and falls back to the machine-wide
		/// environment in the registry when it is null, empty or whitespace.
		/// </summary>
		private static string Rtx64Common
		{
			get
			{
				string environmentVariable = Environment.GetEnvironmentVariable("RTX64Common");
				if (string.IsNullOrWhiteSpace(environmentVariable))
					environmentVariable = GetRtx64CommonRegValue();
				return environmentVariable;
			}
		}

		/// <summary>
		/// Opens the 64-bit registry view so that the value is found even from a 32-bit process,
		/// and returns an empty string when the key or value is missing.
		/// </summary>
		private static string GetRtx64CommonRegValue()
		{
			string rtx64Common;
			using (RegistryKey baseKey = RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64))
			{
				using (RegistryKey subKey = baseKey.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\Session Manager\\Environment"))
					rtx64Common = subKey != null ? (string) subKey.GetValue("RTX64Common", string.Empty) : string.Empty;
			}
			return rtx64Common;
		}

		public static MainWindow WindowInstance { get; private set; }

		/// <summary>
		/// The page shown in the frame; the navigation handlers, UpdateCurrentPage and the status
		/// refresh all read it.
		/// </summary>
		public static Page CurrentPage { get; set; }

		public static IntervalZero.RTX64.Config.Subsystem ConfigSubsystem
		{
			get
			{
				return _configSubsystem ?? (_configSubsystem = new IntervalZero.RTX64.Config.Subsystem());
			}
		}

		public static IntervalZero.RTX64.Config.Product Product
		{
			get
			{
				return _product ?? (_product = new IntervalZero.RTX64.Config.Product());
			}
		}

		public static IntervalZero.RTX64.Control.Subsystem ControlSubsystem
		{
			get
			{
				return _controlSubSystem ?? (_controlSubSystem = new IntervalZero.RTX64.Control.Subsystem());
			}
		}

		/// <summary>
		/// Read only when ConfigRtxNetwork is first created, so changing it afterwards has no
		/// effect until that property is set to null or replaced.
		/// </summary>
		public static uint StackID { get; set; }

		public static IntervalZero.RTX64.Config.Network ConfigRtxNetwork
		{
			get
			{
				return _configRtxNetwork ?? (_configRtxNetwork = new IntervalZero.RTX64.Config.Network(StackID));
			}
			set
			{
				_configRtxNetwork = value;
			}
		}

		public static IntervalZero.RTX64.Config.Device ConfigDevice
		{
			get
			{
				return _configDevice ?? (_configDevice = new IntervalZero.RTX64.Config.Device());
			}
		}

		public static IntervalZero.RTX64.Monitor.Subsystem MonitorSubsystem
		{
			get
			{
				return _monitorSubsystem ?? (_monitorSubsystem = new IntervalZero.RTX64.Monitor.Subsystem());
			}
		}

		private RegistryMonitor.RegistryMonitor RegistryMonitorStatus { get; set; }

		/// <summary>
		/// Last MonitorState value seen; the registry handler compares against it to drop change
		/// notifications that alter neither this nor LastSubsystemState.
		/// </summary>
		private uint LastMonitorStatus { get; set; }

		private IntervalZero.RTX64.Control.SubsystemState LastSubsystemState { get; set; }

		public MainWindow()
		{
			this.InitializeComponent();
			this.AttachUnhandledExceptions();
			try
			{
				// WaitOne(0) does not block: if another process already owns the mutex, the
				// exception path brings that instance's window, found by this window's title, to
				// the front and kills this process; Close runs only if Kill itself throws.
				SingleInstanceMutex = new Mutex(false, MutextName);
				if (!SingleInstanceMutex.WaitOne(0))
					throw new Exception("Failed get mutex");
			}
			catch (Exception)
			{
				try
				{
					BringToFront(this.Title);
					Process.GetCurrentProcess().Kill();
				}
				catch (Exception)
				{
				}
				this.Close();
			}
			WindowInstance = this;
		}

		private void MonitorStatusLoaded(object sender, RoutedEventArgs e)
		{
			try
			{
				// Seeds the comparison value before the watcher starts; if the value can't be read
				// or converted it counts as 0.
				this.LastMonitorStatus = Convert.ToUInt32(RTX64Registry.ReadRegistry(Registry.LocalMachine, "SYSTEM\\CurrentControlSet\\Control\\RTX64", "MonitorState"));
			}
			catch (Exception)
			{
				this.LastMonitorStatus = 0U;
			}
			this.RegisterMonitorStateChangeCallBack();
			this.UpdateUserInterfaceStatus();
		}

		public void UpdateUserInterfaceStatus()
		{
			// Each refresh sleeps 100 ms while holding the lock, so overlapping callers run one
			// after another.
			lock (UpdateUserInterfaceLockObject)
			{
				Thread.Sleep(100);
				bool running = MonitorSubsystem.State == IntervalZero.RTX64.Monitor.Subsystem.MonitorState.Running;
				// Waiting counts as enabled but not as running, so it shows "Enabled" rather than
				// a session name.
				bool enabled = MonitorSubsystem.State == IntervalZero.RTX64.Monitor.Subsystem.MonitorState.Running || MonitorSubsystem.State == IntervalZero.RTX64.Monitor.Subsystem.MonitorState.Waiting;
				TextBlock text = new TextBlock();
				if (running)
				{
					DirectoryInfo directoryInfo = new DirectoryInfo(MonitorSubsystem.LogFolder);
					DirectoryInfo[] directories;
					try
					{
						directories = directoryInfo.GetDirectories("*", SearchOption.TopDirectoryOnly);
					}
					catch (Exception ex)
					{
						MessageBox.Show(this, string.Format("Error getting monitoring folder {0}\n{1}", MonitorSubsystem.LogFolder, GetExtendedExceptionMessage(ex)), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
						UpdateCurrentPage();
						return;
					}
                    // Keeps only folder names where no character after the first is a letter or a
                    // comma, so "0012" stays but "log5" is dropped.
                    List<string> list = (from directory in directories
                                        select directory.Name).Where(x => !Regex.IsMatch(x.ToString(), ".[a-z,A-Z]")).ToList();
                    
                    if (list.Count > 0)
					{
						// Sorting is by string, not by number, so with "7" and "12" the last
						// entry, shown as the started session, is "7". If nothing matches, the
						// status text keeps its old content.
						list.Sort();
						text.Text = string.Format("Started session {0}", list[list.Count - 1]);
						this.MonitorStatus.Content = text;
					}
					// While a session runs, triggers are switched off: on the trigger page by
					// unticking its checkbox, elsewhere by resetting them in the subsystem
					// directly.
					if (MonitorSubsystem.State == IntervalZero.RTX64.Monitor.Subsystem.MonitorState.Running)
					{
						if (CurrentPage is TriggerEventsPage)
						{
							TriggerEventsPage currentPage = CurrentPage as TriggerEventsPage;
							bool? isChecked = currentPage.UseTriggerEventsCheckBox.IsChecked;
							if (isChecked.HasValue && isChecked.Value)
								currentPage.UseTriggerEventsCheckBox.IsChecked = false;
						}
						else
						{
							MonitorSubsystem.ResetAllTriggers();
							// Passes a 1000-element array whose entries all hold the enum's
							// default value.
							MonitorSubsystem.ResetTriggersForCustomEvents(new IntervalZero.RTX64.Monitor.Subsystem.TriggerKinds[1000]);
						}
					}
					UpdateCurrentPage();
					// The running path returns before UpdateLayout, which only the
					// Enabled/Disabled path calls.
					return;
				}
				text.Text = enabled ? "Enabled" : "Disabled";
				this.MonitorStatus.Content = text;
				UpdateCurrentPage();
				this.UpdateLayout();
			}
		}

		/// <summary>
		/// Does nothing when no page is shown or the page doesn't implement IMonitorPage.
		/// </summary>
		private static void UpdateCurrentPage()
		{
			IMonitorPage currentPage = CurrentPage as IMonitorPage;
			if (currentPage == null)
				return;
			currentPage.UpdateUserInterface();
		}

		private void WindowLoaded(object sender, RoutedEventArgs e)
		{
			RegisterForNetworkConnectivity();
			this.UpdateUserInterfaceStatus();
		}

		private void EnableNavigation()
		{
			foreach (UIElement child in this.NavigationStackPanel.Children)
				child.IsEnabled = true;
		}

		/// <summary>
		/// Re-enables every navigation item, then disables the one that was clicked, so the current
		/// page's link can't be clicked again.
		/// </summary>
		private void SetCurrentNavigationElement(object element)
		{
			this.EnableNavigation();
			UIElement uiElement = element as UIElement;
			if (uiElement == null)
				return;
			uiElement.IsEnabled = false;
		}

		public static string GetExtendedExceptionMessage(Exception ex)
		{
			StringBuilder stringBuilder = new StringBuilder();
			Exception baseException = ex.GetBaseException();
			string lower = baseException.Message.ToLower();
			// For access errors only the innermost message is shown, with a hint about group
			// membership; otherwise the outer message and each inner one follow in order,
			// separated by blank lines.
			if (lower.Contains("access is denied") || lower.Contains("access is not allowed") || lower.StartsWith("access to ") && lower.EndsWith("is denied."))
			{
				stringBuilder.AppendLine(baseException.Message);
				stringBuilder.AppendLine();
				stringBuilder.AppendLine("Please check your RTX64 group membership.");
				return stringBuilder.ToString();
			}
			stringBuilder.AppendLine(ex.Message);
			while (ex.InnerException != null)
			{
				ex = ex.InnerException;
				stringBuilder.AppendLine();
				stringBuilder.AppendLine(ex.Message);
			}
			return stringBuilder.ToString();
		}

		public void AttachUnhandledExceptions()
		{
			// Marks every dispatcher exception as handled, so the app survives it; it shuts down
			// only if the dialog returns true (Yes).
			Application.Current.DispatcherUnhandledException += (sender, args) => WindowInstance.Dispatcher.Invoke(() =>
			{
				bool? closeRequested = new ExceptionDialog()
				{
					Owner = WindowInstance,
					DialogTitleText = WindowInstance.Title,
					Message = "An unexpected error has occurred.",
					ErrorType = MessageBoxImage.Exclamation,
					AdditionalText = string.Format("It is recommended that you close and reopen the {0} Monitor Utility.\n\nClick Yes to close or No to continue.", "RTX64 3.4"),
					ExceptionToDisplay = args.Exception
				}.ShowDialog();
				args.Handled = true;
				if (!closeRequested.Value)
					return;
				Application.Current.Shutdown(0);
			});
		}

		private void OpenControlPanel(object sender, RoutedEventArgs e)
		{
			// Starts the Control Panel on a worker thread so that the UI is not blocked. The path
			// joins RTX64Dir and "bin\" directly, so the variable must end with a backslash.
			BackgroundWorker backgroundWorker = new BackgroundWorker();
			backgroundWorker.DoWork += (o, args) =>
			{
				Process process = new Process()
				{
					EnableRaisingEvents = true,
					StartInfo = {
						FileName = string.Format("{0}bin\\{1}", Environment.GetEnvironmentVariable("RTX64Dir"), "RTX64ControlPanel.exe"),
						Arguments = "NavigateToPageCmd /Rtx64ControlPanel;component/MonitorSettings.xaml",
						UseShellExecute = false,
						CreateNoWindow = true
					}
				};
				try
				{
					process.Start();
				}
				catch (Exception ex)
				{
					// Errors are shown through the dispatcher because this lambda runs off the UI
					// thread.
					this.Dispatcher.Invoke(() =>
					{
						MessageBox.Show(this, string.Format("{0}\n{1}", "Error opening Control Panel", GetExtendedExceptionMessage(ex)), this.Title, MessageBoxButton.OK, MessageBoxImage.Hand);
					});
				}
				// Close releases this Process object's handle; the started Control Panel keeps
				// running.
				process.Close();
			};
			backgroundWorker.RunWorkerCompleted += (o, args) =>
				BringToFront(string.Format("{0} Control Panel", "RTX64 3.4"));
			backgroundWorker.RunWorkerAsync(e);
		}

		private void RegisterMonitorStateChangeCallBack()
		{
			lock (RegisteryMonitorCallBackLock)
			{
				// Captures the current subsystem state before watching, so the first notification
				// has something to compare against.
				this.LastSubsystemState = ControlSubsystem.State;
				this.RegistryMonitorStatus = new RegistryMonitor.RegistryMonitor("HKEY_LOCAL_MACHINE\\SYSTEM\\CurrentControlSet\\Control\\RTX64");
				this.RegistryMonitorStatus.RegChanged += (sender, args) =>
				{
					uint monitorStatus;
					try
					{
						monitorStatus = Convert.ToUInt32(RTX64Registry.ReadRegistry(Registry.LocalMachine, "SYSTEM\\CurrentControlSet\\Control\\RTX64", "MonitorState"));
					}
					catch (Exception)
					{
						monitorStatus = 0U;
					}
					// Skips the refresh when neither the registry value nor the subsystem state
					// has changed since the last notification.
					if (this.LastMonitorStatus == monitorStatus && this.LastSubsystemState == ControlSubsystem.State)
						return;
					this.LastMonitorStatus = monitorStatus;
					this.LastSubsystemState = ControlSubsystem.State;
					// The watcher may raise events on its own thread; UI updates are marshalled to
					// the dispatcher unless already on it.
					if (this.CheckAccess())
						this.SafeUpdateStatus();
					else
						this.Dispatcher.Invoke(new Action(this.SafeUpdateStatus));
				};
				// On a watcher error the status is refreshed unconditionally.
				this.RegistryMonitorStatus.Error += (sender, args) =>
				{
					if (this.CheckAccess())
						this.SafeUpdateStatus();
					else
						this.Dispatcher.Invoke(new Action(this.SafeUpdateStatus));
				};
				this.RegistryMonitorStatus.Start();
			}
		}

		private void SafeUpdateStatus()
		{
			this.UpdateUserInterfaceStatus();
		}

		/// <summary>
		/// Saves settings, stops the registry watcher and gives up the single-instance mutex before
		/// the window closes.
		/// </summary>
		private void WindowClosing(object sender, CancelEventArgs e)
		{
			RTX64Monitor.Properties.Settings.Default.Save();
			if (this.RegistryMonitorStatus != null)
				this.RegistryMonitorStatus.Stop();
			if (SingleInstanceMutex != null)
				SingleInstanceMutex.ReleaseMutex();
		}

		private static void BringToFront(string title)
		{
			// Matches any window class by exact title; does nothing when no window is found.
			IntPtr windowHandle = NativeMethods.FindWindow(null, title);
			if (windowHandle == IntPtr.Zero)
				return;
			NativeMethods.SetForegroundWindow(windowHandle);
		}

		/// <summary>
		/// Maps the user's http ProgId to an executable by substring, e.g. "ChromeHTML" gives
		/// "chrome.exe". Unknown ProgIds fall back to Internet Explorer, or to the RTX64 help
		/// viewer when iexplore.exe is not under Program Files.
		/// </summary>
		private static string GetStandardBrowserPath()
		{
			string browser = "iexplore.exe";
			using (RegistryKey userChoiceKey = Registry.CurrentUser.OpenSubKey("Software\\Microsoft\\Windows\\Shell\\Associations\\UrlAssociations\\http\\UserChoice"))
			{
				object progId = userChoiceKey?.GetValue("Progid");
				if (progId != null)
				{
					string lower = progId.ToString().ToLower();
					if (lower.Contains("chrome"))
						browser = "chrome.exe";
					else if (lower.Contains("firefox"))
						browser = "firefox.exe";
					else if (lower.Contains("safari"))
						browser = "safari.exe";
					else if (lower.Contains("opera"))
						browser = "opera.exe";
				}
			}
			if (string.Compare(browser, "iexplore.exe", StringComparison.CurrentCultureIgnoreCase) != 0)
				return browser;
			if (!InternetExplorerIsInstalled())
				browser = string.Format("{0}bin\\RTX64HelpViewer.exe", Rtx64Common);
			return browser;
		}

		private static bool InternetExplorerIsInstalled()
		{
			string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			return File.Exists(string.Format("{0}\\Internet Explorer\\iexplore.exe", programFiles));
		}

		/// <summary>
		/// Runs on the thread pool. The flag becomes false when no network is available; otherwise
		/// it is set from whether the help page contains the marker text. An exception or an empty
		/// response leaves the previous value.
		/// </summary>
		private static void UpDateNetworkConnectivity()
		{
			if (!NetworkInterface.GetIsNetworkAvailable())
			{
				HaveNetworkConnection = false;
				return;
			}
			HttpWebRequest request = (HttpWebRequest) WebRequest.CreateDefault(new Uri(Rtx64HelpUrl));
			WebResponse response = null;
			try
			{
				string proxyAddress = Environment.GetEnvironmentVariable("HTTP_PROXY");
				if (!string.IsNullOrEmpty(proxyAddress))
				{
					string proxyCredentials = Environment.GetEnvironmentVariable("HTTP_PROXY_CREDENTIALS");
					WebProxy webProxy = new WebProxy()
					{
						Address = new Uri(string.Format("http://{0}", proxyAddress))
					};
					if (!string.IsNullOrEmpty(proxyCredentials))
					{
						// Credentials are read as "user:password"; anything after a second colon
						// is dropped, and a value with no colon sets no credentials.
						string[] credentialParts = proxyCredentials.Split(':');
						if (credentialParts.Length > 1)
						{
							SecureString password = new SecureString();
							foreach (char c in credentialParts[1])
								password.AppendChar(c);
							webProxy.Credentials = new NetworkCredential(credentialParts[0], password);
						}
					}
					request.Proxy = webProxy;
				}
				response = request.GetResponse();
				Stream responseStream = response.GetResponseStream();
				if (responseStream != null)
				{
					using (StreamReader reader = new StreamReader(responseStream, Encoding.UTF8))
					{
						string content = reader.ReadToEnd();
						if (!string.IsNullOrEmpty(content))
							HaveNetworkConnection = content.Contains("MadCap.Utilities.Url");
					}
				}
				response.Close();
			}
			catch (Exception)
			{
				if (response != null)
					response.Close();
			}
		}

		/// <summary>
		/// Runs one check at once and another each time network availability changes.
		/// </summary>
		public static void RegisterForNetworkConnectivity()
		{
			NetworkChange.NetworkAvailabilityChanged += async (sender, args) =>
				await Task.Factory.StartNew(new Action(UpDateNetworkConnectivity));
			Task.Factory.StartNew(new Action(UpDateNetworkConnectivity));
		}

		public static bool HaveNetworkConnection { get; set; }

		private static string Rtx64HelpUrl
		{
			get
			{
				// Cached after the first non-empty read from the registry.
				if (!string.IsNullOrEmpty(_rtx64HelpUrl))
					return _rtx64HelpUrl;
				_rtx64HelpUrl = RTX64Registry.ReadRegistry(Registry.LocalMachine, "SOFTWARE\\IntervalZero\\RTX64", "HelpUrl").ToString();
				return _rtx64HelpUrl;
			}
		}

		private static void LaunchHelp()
		{
			string arguments;
			if (HaveNetworkConnection)
			{
				arguments = string.Format("{0}{1}#{2}{3}", '"', Rtx64HelpUrl, HelpTopicId, '"');
			}
			else
			{
				string rtx64Dir = Environment.GetEnvironmentVariable("RTX64DIR");
				if (string.IsNullOrEmpty(rtx64Dir))
				{
					MessageBox.Show(WindowInstance, "The RTX64 help system is either not installed or cannot be found.");
					return;
				}
				string helpFile = Path.Combine(rtx64Dir, "help\\HTML5 Help\\RTX64_Help_CSH.htm");
				if (!File.Exists(helpFile))
				{
					MessageBox.Show(WindowInstance, "The RTX64 help system is either not installed or cannot be found.");
					return;
				}
				string helpFileUrl = string.Format("{0}{1}", "File://", helpFile);
				arguments = string.Format("{0}{1}#{2}{3}", '"', helpFileUrl, HelpTopicId, '"');
			}
			string browser = GetStandardBrowserPath() ?? "iexplorer";
			try
			{
				Process.Start(browser, arguments);
			}
			catch (Exception ex)
			{
				MessageBox.Show(WindowInstance, string.Format("Error opening Rtx64Help! {0}", ex));
			}
		}

		private void HelpMouseUp(object sender, MouseButtonEventArgs e)
		{
			LaunchHelp();
		}

		private void NavigateToManualStartStopPagePreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (CurrentPage is ManualStartStopPage)
				return;
			// Changing the frame source starts navigation; the page shown there is not switched
			// within this handler.
			this.CurrentPageFrame.Source = new Uri("/RTX64Monitor;component/ManualStartStopPage.xaml", UriKind.RelativeOrAbsolute);
			this.SetCurrentNavigationElement(sender);
		}

		private void NavigateToCollectionEventsPagePreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (CurrentPage is CollectionEventsPage)
				return;
			this.CurrentPageFrame.Source = new Uri("/RTX64Monitor;component/CollectionEventsPage.xaml", UriKind.RelativeOrAbsolute);
			this.SetCurrentNavigationElement(sender);
		}

		private void NavigateToTriggerEventsPagePreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (CurrentPage is TriggerEventsPage)
				return;
			this.CurrentPageFrame.Source = new Uri("/RTX64Monitor;component/TriggerEventsPage.xaml", UriKind.RelativeOrAbsolute);
			this.SetCurrentNavigationElement(sender);
		}

		private void NavigateToManageSessionLogsPagePreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			if (CurrentPage is ManageSessionLogsPage)
				return;
			this.CurrentPageFrame.Source = new Uri("/RTX64Monitor;component/ManageSessionLogsPage.xaml", UriKind.RelativeOrAbsolute);
			this.SetCurrentNavigationElement(sender);
		}

		/// <summary>
		/// Lets the hosted page redo its layout for the new window size.
		/// </summary>
		private void WindowSizeChanged(object sender, SizeChangedEventArgs e)
		{
			UpdateCurrentPage();
		}

		private void WindowPreviewKeyUp(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.F1:
					LaunchHelp();
					e.Handled = true;
					break;
				case Key.F5:
					// F5 forces a redraw and a full status refresh.
					this.InvalidateVisual();
					this.UpdateUserInterfaceStatus();
					e.Handled = true;
					break;
			}
		}
	}
}
