/*
 * Backs the main window's command set with shared static state: lazily created configuration,
 * control and monitoring objects, along with watchers that keep the home page current as things
 * change. BindCommandsToWindow records the main window in BoundWindow and attaches the command
 * bindings; the exception handler, USB handler and force-stop dialog all use that window later, so
 * it must be called first. Background watchers poll service states, react to protection-key USB
 * events, forward registry change notifications and check whether the online help page can be
 * reached. Before the subsystem is stopped, the running real-time and proxy processes are listed
 * and filtered, and the user must agree to force them closed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using IntervalZero.RTX64.Config;
using IntervalZero.RTX64.RTAPI.Diagnostics;
using Microsoft.Win32;
using System.Reflection;
using IntervalZero.RTX64.Monitor;
using System.Collections.Generic;
using System.Windows.Controls;
using System.ComponentModel;
using IntervalZero.RTX64.Control;
using System.ServiceProcess;
using System.Management;
using System.Linq;
using IntervalZero.RTX64.RTAPI.IO;

namespace Rtx64ControlPanel
{
      public static partial class RoutedCommands
      {

            #region Vars

            /// <summary>
            /// Caches the help address read from the registry; Rtx64HelpUrl fills it on first use
            /// and reads again only while it is null or empty.
            /// </summary>
            private static string _Rtx64HelpUrl;
            private const string ActivationCommandLineUtilityName = "RTX64ActivationGUI.exe";
            /// <summary>
            /// Timeout and utility-name constants used by command handlers in other parts of this
            /// partial class.
            /// </summary>
            private const int StackTimeout = 120;
            private const string AnalyzerUtilityName = "RTX64Config.exe";
            private const string Rtx64HelpViewer = "rtx64helpviewer.exe";
            private const int MaxTcpipTimeout = -1;
            private static IntervalZero.RTX64.Config.Subsystem _configSubsystem;
            private static IntervalZero.RTX64.Config.Product _product;
            private static IntervalZero.RTX64.Control.Subsystem _controlSubSystem;          // subsystem control
            public static IntervalZero.RTX64.Config.Network _configRtxNetwork;             // RTX network
            private static IntervalZero.RTX64.Config.Device _configDevice;
            private static IntervalZero.RTX64.Monitor.Subsystem _monitorSubsystem;
            private static bool _errorStoppingStack;
            private static bool _errorStartingStack;
            private static bool _initialized;

            /// <summary>
            /// Caches the folder of this assembly once BasePath has computed it.
            /// </summary>
            private static string _basePath;

            #endregion

            #region Activation Command Line Utility

            /// <summary>
            /// Full path to the activation utility, built from the Program Files folder, a fixed
            /// Common\bin subfolder and the executable name, so it follows the machine's Program
            /// Files location.
            /// </summary>
            private static string ActivationUtilityPath
            {
                  get { return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"IntervalZero\Common\bin"), ActivationCommandLineUtilityName); }
            }

            /// <summary>
            /// is the main application window activated
            /// </summary>
            /// <returns>true if window is in focus</returns>
            public static bool ApplicationIsActivated()
            {
                  // Gets the window that currently has focus anywhere on the desktop, which may
                  // belong to another process.
                  var activatedHandle = NativeMethods.GetForegroundWindow();
                  if (activatedHandle == IntPtr.Zero)
                  {
                        return false;       // No window is currently activated
                  }

                  var procId = Process.GetCurrentProcess().Id;
                  int activeProcId;
                  // Gets the id of the process that owns the focused window, so it can be compared
                  // with this process's id.
                  NativeMethods.GetWindowThreadProcessId(activatedHandle, out activeProcId);

                  // A dialog or secondary window of this process also counts as active, because
                  // only the owning process id is compared and not the window handle.
                  return activeProcId == procId;      // Return whether or not the activated window is part of this application
            }

            #endregion

            /// <summary>
            /// Reads the help address from HKLM once and caches it; an empty value is read again on
            /// the next call.
            /// </summary>
            private static string Rtx64HelpUrl
            {
                  get
                  {
                        if (!string.IsNullOrEmpty(_Rtx64HelpUrl))
                              return _Rtx64HelpUrl;

                        // ToString on the registry result turns the stored value into the address
                        // that UpDateNetworkConnectivity requests.
                        _Rtx64HelpUrl = IntervalZero.RTX64.RTX64Registry.ReadRegistry(Registry.LocalMachine, @"SOFTWARE\IntervalZero\RTX64", "HelpUrl").ToString();

                        return _Rtx64HelpUrl;
                  }
            }

            /// <summary>
            /// Whether the online help can be reached
            /// </summary>
            public static bool HaveNetworkConnection { get; set; }

            /// <summary>
            /// Set once the main window is displayed
            /// </summary>
            public static MainWindow BoundWindow { get; set; }

            /// <summary>
            /// contains the htmlHelp File Name to jump to for wpf pages, the .chm is identified in 
            /// Product.UserGuideFile. use . not / as the directory separator
            /// </summary>
            public static string HelpPage { get; set; }

            /// <summary>
            /// contains the help file name to jump to for html5 pages
            /// </summary>
            public static string Html5HelpPage { get; set; }

            /// <summary>
            /// Fixed title text; the version is part of the string and does not come from the
            /// product configuration.
            /// </summary>
            public static string WindowTitle 
            {
                  get { return string.Format("{0} Control Panel", "RTX64 3.7"); }
            }

            #region Singletons

            /// <summary>
            /// RTX64 Servicecs.  These classes give you programatic control of RTX64
            /// </summary>
            public static IntervalZero.RTX64.Config.Subsystem ConfigSubsystem
            {
                  // Each singleton below is created on first access and the same instance is
                  // returned after that.
                  get { return _configSubsystem ?? (_configSubsystem = new IntervalZero.RTX64.Config.Subsystem()); }
            }
            public static IntervalZero.RTX64.Config.Product Product
            {
                  get { return _product ?? (_product = new IntervalZero.RTX64.Config.Product()); }
            }
            public static IntervalZero.RTX64.Control.Subsystem ControlSubsystem
            {
                  get { return _controlSubSystem ?? (_controlSubSystem = new IntervalZero.RTX64.Control.Subsystem()); }
            }

            /// <summary>
            /// what is the current network stack there can be only one real-time TCP/IP stack.
            /// But you can name the underlying windows adapters anything you want.
            /// </summary>
            public static uint StackID { get; set; }

            /// <summary>
            /// this class provides rtx tcpip configuration
            /// </summary>
            public static IntervalZero.RTX64.Config.Network ConfigRtxNetwork
            {
                  // The network object is built with the StackID at the time of first access; a
                  // later change to StackID has no effect on it until the setter replaces the
                  // instance, for example with null so the next read rebuilds it.
                  get { return _configRtxNetwork ?? (_configRtxNetwork = new IntervalZero.RTX64.Config.Network(StackID)); }
                  // Lets callers swap or clear the cached network configuration, such as after
                  // choosing a different stack.
                  set { _configRtxNetwork = value; }
            }

            /// <summary>
            /// provides RTX device configuration
            /// </summary>
            public static IntervalZero.RTX64.Config.Device ConfigDevice
            {
                  get { return _configDevice ?? (_configDevice = new IntervalZero.RTX64.Config.Device()); }
            }

            /// <summary>
            /// provids control over rtx monitoring.
            /// </summary>
            public static IntervalZero.RTX64.Monitor.Subsystem MonitorSubsystem
            {
                  get { return _monitorSubsystem ?? (_monitorSubsystem = new IntervalZero.RTX64.Monitor.Subsystem()); }
            }
            #endregion


            /// <summary>
            /// stack automatically is started when subsystem is started, if configuration part true
            /// user can start and stop stack manually
            /// </summary>
            private static bool _startingFromStack;

            /// <summary>
            /// The page now shown in the main frame; the USB and service watchers only refresh the
            /// UI when it is the home page.
            /// </summary>
            public static Page CurrentPage { get; set; }

            #region Utilities

            /// <summary>
            /// Watches the real-time control key under HKLM and forwards its change notifications
            /// through RegistryValueChangedEvent.
            /// </summary>
            public static void RegisterForRegistryChanges()
            {
                  // A second call does nothing, so only one monitor exists and each subscriber
                  // gets one notification per change.
                  if (RegistryMonitorStatus != null) return;
                  // The monitor is given the key as a path beginning with the hive name instead of
                  // a RegistryKey object.
                  RegistryMonitorStatus = new RegistryMonitor.RegistryMonitor(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\RTX64");
                  RegistryMonitorStatus.RegChanged += RegValueChanged;
                  RegistryMonitorStatus.Start();
            }

            /// <summary>
            /// Forwards the monitor's sender and arguments unchanged to subscribers; with no
            /// subscribers the notification is dropped.
            /// </summary>
            private static void RegValueChanged(object o, EventArgs e)
            {
                  if (RegistryValueChangedEvent != null)
                        RegistryValueChangedEvent(o, e);
            }
            /// <summary>
            /// Raised on each change the registry monitor reports.
            /// </summary>
            public static event EventHandler RegistryValueChangedEvent;
            /// <summary>
            /// Locate the utilities directory
            /// </summary>
            public static string BasePath
            {
                  get
                  {
                        if (string.IsNullOrEmpty(_basePath))
                        {
                              // Uses the folder holding this assembly, so utilities found through
                              // BasePath must sit next to the control panel executable.
                              _basePath = Path.GetDirectoryName(Assembly.GetAssembly(typeof(RoutedCommands)).Location);
                        }
                        return _basePath;
                  }
            }

            /// <summary>
            /// Null until RegisterForRegistryChanges runs and again after
            /// UnRegisterForRegistryEvents; the null check keeps registration to one monitor.
            /// </summary>
            private static RegistryMonitor.RegistryMonitor RegistryMonitorStatus { get; set; }

            /// <summary>
            /// Field order matches the order of the three 32-bit integers read from the shared
            /// control block; reordering the fields here or the reads below would mix up the
            /// values.
            /// </summary>
            public struct TcpStackControl
            {
                  public int isStackInitialized; // if non-zero the stack is initialized, else uninitialized
                  /// <summary>
                  /// Read as stored in the shared block; no code here acts on this value.
                  /// </summary>
                  public int ShutDownFlag;       // tcp/ip engine to startup or shutdown.  TRUE is SHUTDOWN, FALSE is STARTUP?
                  /// <summary>
                  /// WaitforRTTCP_IPAttachedProcessToExit polls this count until it drops to zero.
                  /// </summary>
                  public int nAttachedProcesses; // number of real-time applications actively attached to the stack; the tcp/ip engine only terminates when this value is 0
            };

            /// <summary>
                     /// Open and read the TCP/IP shared memory control block to return the number of attached real-time applications, if any
                     /// </summary>
            public static TcpStackControl TcpIp_Stack_Shared_Memory_Region_To_TcpStackControl()
            {
                  // open the shared memory region for the RtxTcpStackSharedMemory memory
                  var result = new TcpStackControl();
                  // Serializes reads of the shared control block among threads that lock
                  // StackLock.
                  lock (StackLock)
                  {
                        try
                        {
                              // Opens the named real-time shared memory region that must already
                              // exist; if it is missing or cannot be read, the catch leaves every
                              // field of the result at zero.
                              using (BinaryReader binaryReader = new BinaryReader(RTSharedMemory.OpenExisting("RTXTCPSTACKCONTROL")))
                              {
                                    // The three values are read in sequence from the start of the
                                    // region, four bytes each.
                                    result.isStackInitialized = binaryReader.ReadInt32();
                                    result.ShutDownFlag = binaryReader.ReadInt32(); // this should always be zero; if not zero, then the tcp/ip stack was not shutdown properly
                                    result.nAttachedProcesses = binaryReader.ReadInt32(); // if non-zero the tcp/ip engine failed to terminate properly; and this number represents the number of applications
                              }
                        }
                        catch
                        {
                              //failed
                        }
                  }
                  // Returns either the values read or an all-zero structure, and callers cannot
                  // tell the two apart, so a missing region looks like an initialized-free stack
                  // with no attached processes.
                  return result;
            }


            /// <summary>
            /// Wait for a number of milliseconds for the real-time TCP/IP stack to determine the attach count is 0
            /// </summary>
            /// <returns>true if achieved terminate, false if not</returns>
            public static bool WaitforRTTCP_IPAttachedProcessToExit(int timeout)
            {
                  // Wall-clock start time; the timeout is measured against it.
                  DateTime timeStart = DateTime.Now;
                  bool bTCPIPAppsRunning;
                  do
                  {
                        // read contorl structure and determine the attached count nAttachedProcesses is zero or greater; if 0 then good
                        var controlValue = TcpIp_Stack_Shared_Memory_Region_To_TcpStackControl();
                        // A zero count, including the zero returned when the shared region cannot
                        // be opened, ends the loop at once and the method returns true.
                        bTCPIPAppsRunning = controlValue.nAttachedProcesses > 0;
                        // Polls every 100 ms and checks the timeout only after each sleep; with a
                        // timeout of 500 the method gives up after about five or six sleeps if the
                        // count stays above zero, and a zero timeout still sleeps once before
                        // returning false.
                        if (bTCPIPAppsRunning)  // minimize sleeps in 100ms increments
                        {
                              System.Threading.Thread.Sleep(100);

                              // determine if we've timed out
                              if (DateTime.Now - timeStart > new TimeSpan(0, 0, 0, 0, timeout))
                                    return false;
                        }

                  } while (bTCPIPAppsRunning);

                  // Reached only once a read shows no attached processes.
                  return true;
            }
            #endregion

            #region Attaching Stuff

            /// <summary>
            /// Attach unhandled exception handler to dispatcher
            /// </summary>
            public static void AttachUnhandledExceptions() {
                  // Catches exceptions thrown on the UI dispatcher and shows them in a dialog
                  // instead of letting the application end.
                  Application.Current.DispatcherUnhandledException += delegate(object sender, DispatcherUnhandledExceptionEventArgs args){
                        // Runs the dialog on the main window's dispatcher; BoundWindow must
                        // already be set by BindCommandsToWindow or this line fails.
                        BoundWindow.Dispatcher.Invoke(new Action(() => {
                                    // ShowDialog blocks until the user answers; Yes returns true,
                                    // and the additional text tells the user that Yes closes the
                                    // application.
                                    var result = new ExceptionDialog
                                    {
                                          Owner = BoundWindow,
                                          DialogTitleText = BoundWindow.Title,
                                          Message = "An unexpected error has occurred.",
                                          ErrorType = MessageBoxImage.Exclamation,
                                          AdditionalText = string.Format("It is recommended that you close and reopen the {0} Control Panel.\n\nClick Yes to close or No to continue.", "RTX64 3.7"),
                                          ExceptionToDisplay = args.Exception
                                    }.ShowDialog();

                                    // Marking the exception handled keeps the application running
                                    // when the user chooses to continue.
                                    args.Handled = true;

                                    // Yes starts a shutdown; the lines that follow still run
                                    // within this delegate.
                                    if (result.Value) {
                                          Application.Current.Shutdown();
                                    }

                                    // Clears the routed command state through the Extensions
                                    // helper after the error.
                                    Extensions.ClearRoutedCommands();

                                    // Gives focus back to the main window and goes back one page
                                    // if the frame has history, moving the user off the page that
                                    // was active when the error happened.
                                    BoundWindow.Focus();
                                    if (BoundWindow.PageFrame.CanGoBack)
                                          BoundWindow.PageFrame.GoBack();
                              }
                        ));
                  };
            }

            /// <summary>
            /// attach commands to window
            /// </summary>
            public static void BindCommandsToWindow(MainWindow window)
            {
                  // Records the window first; other handlers, dialogs and watchers in this class
                  // use BoundWindow as owner and dispatcher.
                  BoundWindow = window;

                  // Adds every binding in one call, grouped by the tab that uses them; a command
                  // with no binding listed here is not handled by this window.
                  window.CommandBindings.AddRange( new[]
                  {
                        /* window */
                        LaunchActivationUtilityCmdBinding, // CommandBinding = interface between command and handling code
                        LaunchControlPanelCmdBinding,
                        OpenHelpCmdBinding,
                        LaunchShellCmdBinding,
                        LaunchRelativeCmdBinding,
                        NavigateToPageCmdBinding,
                        StartSubSystemCommandBinding,
                        StartStackCmdBinding,
                        LaunchRtx64AnalyzerCmdBinding,
                        /* subsystem tab */
                        SubsystemStartupTypeCmdBinding,
                        HalTimerPeriodCmdBinding,
                        DefaultTimeQuantumCmdBinding,
                        FreeStackOnTerminateThreadCmdBinding,
                        PriorityInversionenabledCmdBinding,
                        RestartSubsystemCmdBinding,
                        ResetPageDefaultsCmdBinding,
                        RequestLocalMemoryCmdBinding,
                        MemoryAutoShrinkCmdBinding,
                        MemoryAutoExpandCmdBinding,
                        LocalMemoryPoolInitialSizeCmdBinding,
                        LocalMemoryPoolExpandSizeCmdBinding,
                        TerminateFaultingProcessOnExceptionCmdBinding,
                        StopatFirstExceptionBehaviorCmdBinding,
                        WatchdogTimeOutCmdBinding,
                        EnableWatchdogTimeOutBinding,
                        RestartComputerCmdBinding,
                        /* stack tab */
                        RestartStackCmdBinding,
                        StackMemoryAllocationCmdBinding,
                        StackTickIntervalCmdBinding,
                        StackMaxSocketsCmdBinding,
                        StackMTUCmdBinding,
                        StackVerboseModeCmdBinding,
                        StackPriorityCmdBinding,
                        StackTimerIdealProcessorCmdBinding,
                        StackIdealProcessorCmdBinding,
                        StartStackWithSubSystemCmdBinding,
                        /* monitoring tab */
                        MonitorMtbSizeCmdBinding,
                        MonitorLogSizeMaxCmdBinding,
                        MonitorEnableCmdBinding,
                        MonitorAutoStartCmdBinding,
                        MonitorAutoRotateLogFilesCmdBinding,
                        MonitorLogFolderCmdBinding,
                        EnableSpeedStepCmdBinding,
                        MonitorEnableEventCmdBinding,
                        UseStructuredExceptionHandlingCmdBinding,                   
                        /* tcp ip tab */
                        SetNetworkInterfaceFriendlyNameCmdBinding,
                        SetNetworkInterfaceInteruptIdealProcessorCmdBinding,
                        SetNetworkInterfaceReceiveIdealProcessorCmdBinding,
                        SetNetworkInterfaceLinkStatusIdealProcessorCmdBinding,
                        SetNetworkInterfaceDriverCmdBinding,
                        SetNetworkInterfaceIpV4AddressCmdBinding,
                        SetNetworkInterfaceNetMaskCmdBinding,
                        SetNetworkInterfaceGatewayCmdBinding,
                        SetNetworkInterfacePciBusLocationCmdBinding,
                        SetNetworkInterfaceInterruptPriorityCmdBinding,
                        SetNetworkInterfaceMtuCmdBinding,
                        SetNetworkInterfaceIpV6AddressCmdBinding,
                        SetNetworkInterfaceIpv6PrefixCmdBinding,
                        SetNetworkInterfaceReceivePriorityCmdBinding,
                        SetNetworkInterfaceNumReceiveBuffersCmdBinding,
                        SetNetworkInterfaceNumTransmitBuffersCmdBinding,
                        SetNetworkInterfaceInterrupTypeCmdBinding,
                        SetNetworkInterfaceLinkStatusCmdBinding,
                        SetNetworkInterfaceLinkStatusPriorityCmdBinding,
                        StackMaxArpEntriesCmdBinding,
                        StackIpFragmentTimeoutCmdBinding,
                        RemoveIpv4ConfigurationCmdBinding,
                        AddIpv4ConfigurationCmdBinding,
                        ModifyIpv4ConfigurationCmdBinding,
                        CatPriorityCmdBinding,
                        MbaPriorityCmdBinding,
                        RdtEnableCommandCmdBinding,
                        /* Developer */
                        SearchPathCmdBinding,
                        WindowsEnergyPerformanceBiasCmdBinding,
                        /* monitoring components */
                        ToggleMonitoringComponentCmdBinding,
                        MonitorEnableAllEventsCmdBinding
                  });
            }
            #endregion

            #region CheckForOnlineHelp

            /// <summary>
            /// Determines if we can see the network and retrieve the help page
            /// </summary>
            public static void RegisterForNetworkConnectivity()
            {
                  // Every change in network availability triggers a new help-page check on a
                  // background task, so the UI thread never waits on the HTTP request.
                  System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged += async delegate(object sender, System.Net.NetworkInformation.NetworkAvailabilityEventArgs args)
                  {
                        // The await only completes the async handler after the check finishes; the
                        // result goes to HaveNetworkConnection and is not returned.
                        await Task.Factory.StartNew(() =>
                        {
                              UpDateNetworkConnectivity();
                        });
                  };
                  // Performs an initial check right away, because the availability event only
                  // fires on later changes.
                  Task.Factory.StartNew(UpDateNetworkConnectivity);
            }

            private static void UpDateNetworkConnectivity()
            {
                  // Without any network interface up, there is no request and the flag is cleared
                  // at once.
                  if (System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() == false)
                  {
                        HaveNetworkConnection = false;
                        return;
                  }

                  // The request goes to the address from the registry; an empty or invalid value
                  // throws here, outside the try block below.
                  var request = (HttpWebRequest)WebRequest.CreateDefault(new Uri(Rtx64HelpUrl));
                  WebResponse response = null;
                  try
                  {
                        // HTTP_PROXY is host and port, or a full address; the http scheme is
                        // added when it has none.
                        var proxyString = Environment.GetEnvironmentVariable("HTTP_PROXY");
                        // The proxy is only set when HTTP_PROXY is present; otherwise the request
                        // uses the default proxy settings.
                        if (!string.IsNullOrEmpty(proxyString))
                        {
                              // Credentials are given as user:password in HTTP_PROXY_CREDENTIALS.
                              var proxyCredentialString = Environment.GetEnvironmentVariable("HTTP_PROXY_CREDENTIALS");
                              var proxyConfig = new WebProxy { Address = new Uri(proxyString.Contains("://") ? proxyString : string.Format("http://{0}", proxyString)) };
                              if (!string.IsNullOrEmpty(proxyCredentialString))
                              {
                                    // Splits on every colon; the first token is the user name and
                                    // the second token is the password.
                                    var tokens = proxyCredentialString.Split(':');
                                    // With no colon there is no password token, and no credentials
                                    // are set.
                                    if (tokens.Length > 1)
                                    {
                                          // The password characters are copied one by one into a
                                          // SecureString for NetworkCredential.
                                          var secString = tokens[1];
                                          var secureString = new System.Security.SecureString();
                                          foreach (var c in secString)
                                          {
                                                secureString.AppendChar(c);
                                          }
                                          proxyConfig.Credentials = new NetworkCredential(tokens[0], secureString);
                                    }
                              }
                              // The proxy is attached only to this request, not set process-wide.
                              request.Proxy = proxyConfig;
                        }
                        // Throws on a network failure or an HTTP error status; the catch leaves
                        // HaveNetworkConnection as it was.
                        response = request.GetResponse();
                        var stream = response.GetResponseStream();
                        if (stream != null)
                        {
                              using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                              {
                                    string html = reader.ReadToEnd();
                                    if (!string.IsNullOrEmpty(html))
                                    {
                                          // The flag is true only if the returned page contains a
                                          // marker string that the help page is expected to
                                          // include, so a captive portal or error page that
                                          // returns HTML still counts as no connection; an empty
                                          // body leaves the flag as it was.
                                          HaveNetworkConnection = html.Contains("MadCap.Utilities.Url");
                                    }
                              }
                        }
                        // Closes the response on success; the catch closes it on failure.
                        response.Close();
                  }
                  catch (Exception)
                  {
                        if (response != null)
                              response.Close();
                  }
            }

            /// <summary>
            /// Holds the running WMI watcher so UnRegisterForUsbEvents can stop and dispose it.
            /// </summary>
            private static ManagementEventWatcher UsbEventWatcher { get; set; }

            /// <summary>
            /// Watch for insertion/removal of RTX protection keys
            /// </summary>
            public static void RegisterForUsbEvents()
            {
                  // Connects to the standard CIMV2 WMI namespace with privileges enabled for the
                  // event subscription.
                  var nativeScope = new ManagementScope(@"root\CIMV2") { Options = { EnablePrivileges = true } };

                  try
                  {
                        // __InstanceOperationEvent covers creation, deletion and modification of
                        // USB controller-device associations, and WMI polls for them once per
                        // second.
                        var nativeEventQuery = new WqlEventQuery
                        {
                              EventClassName = "__InstanceOperationEvent",
                              WithinInterval = new TimeSpan(0, 0, 0, 1),
                              Condition = @"TargetInstance ISA 'Win32_USBControllerdevice'"
                        };

                        // Creating the watcher or starting it can throw ManagementException; the
                        // catch then leaves USB events unwatched without notifying the user.
                        UsbEventWatcher = new ManagementEventWatcher(nativeScope, nativeEventQuery);
                        // The event handler runs on a WMI thread, not the UI thread. It first
                        // searches every embedded object in the event, such as TargetInstance, for
                        // any property whose lowercased text contains one of two device
                        // identifiers, and returns if none match, so other USB devices are
                        // ignored.
                        UsbEventWatcher.EventArrived += delegate(object sender, EventArrivedEventArgs args)
                        {
                              // only react to the protection keys
                              if (!args.NewEvent.Properties.Cast<PropertyData>().Where(prop => prop.Value is ManagementBaseObject).
                                    Select(prop => prop.Value as ManagementBaseObject).Any(mb => mb.Properties.Cast<PropertyData>().Any(subprop => subprop.Value != null &&
                                          (subprop.Value.ToString().ToLower().Contains("vid_0529&pid_0001") || subprop.Value.ToString().ToLower().Contains("vid_0529&pid_0003")))))
                                    return;

                              // force refresh home page key properties
                              if (BoundWindow == null) return;
                              // Only the home page shows license information, so other pages are
                              // not refreshed.
                              if (!(CurrentPage is Home)) return;

                              var home = CurrentPage as Home;

                              // Clearing the static license cache makes the next update query the
                              // license again instead of reusing old results.
                              Home.RtLics = null; // force reset of current license info
                              // The home page's async update does the actual refresh of license
                              // and key information.
                              home.UpdateLicensedProductsAsync();
                        };
                        // Starts listening for events asynchronously; this call returns
                        // immediately.
                        UsbEventWatcher.Start();
                  }
                  catch (ManagementException)
                  {
                        // window blew up
                  }
            }

            /// <summary>
            /// Stops and releases the WMI watcher; the null check makes repeated calls, or calls
            /// without a registered watcher, do nothing.
            /// </summary>
            public static void UnRegisterForUsbEvents()
            {
                  if (UsbEventWatcher == null) return;
                  UsbEventWatcher.Stop();
                  UsbEventWatcher.Dispose();
                  UsbEventWatcher = null;
            }

            /// <summary>
            /// Public so UnRegisterForServiceEvents can request cancellation; it is replaced each
            /// time RegisterForServiceEvents runs.
            /// </summary>
            public static BackgroundWorker ServiceWatcherWorker;

            /// <summary>
            /// Starts a background loop that polls three Windows services and refreshes the home
            /// page when they all reach the same running or stopped state.
            /// </summary>
            public static void RegisterForServiceEvents()
            {
                  ServiceWatcherWorker = new BackgroundWorker { WorkerSupportsCancellation = true };
                  ServiceWatcherWorker.DoWork += delegate(object sender, DoWorkEventArgs e)
                                                       {
                                                             // The order of names matches serviceStates index by
                                                             // index.
                                                             var serviceNames = new[] { "Rtx_Halext", "Rtx_Rtss", "RtxServer" };
                                                             // Must equal the number of names above; it drives
                                                             // the loop and the all-running or all-stopped test.
                                                             const int numServices = 3;
                                                             // Starting from Stopped means a first round with all
                                                             // three services stopped finds no change and does
                                                             // not refresh the page, while any running service
                                                             // counts as a change.
                                                             var serviceStates = new[] 
                                                             {                                                                    
                                                                   ServiceControllerStatus.Stopped, 
                                                                   ServiceControllerStatus.Stopped,
                                                                   ServiceControllerStatus.Stopped
                                                             };

                                                             // Each round checks the three services with a 300 ms
                                                             // pause after each, then pauses 100 ms, so a round
                                                             // takes about one second unless cancellation is
                                                             // pending.
                                                             do
                                                             {
                                                                   // The counts are reset each round, so only the
                                                                   // current round decides whether all services agree.
                                                                   var serviceRunCount = 0;
                                                                   var servicePauseCount = 0;
                                                                   var serviceChanged = false;

                                                                   for (var i = 0; i < numServices; i++)
                                                                   {
                                                                         // Each service gets a new controller, disposed after
                                                                         // its check; a missing service throws on Refresh or
                                                                         // Status and is reported through
                                                                         // Error.DisplayException every round it is still
                                                                         // missing.
                                                                         using (var rtxService = new ServiceController(serviceNames[i]))
                                                                         {
                                                                               try
                                                                               {
                                                                                     rtxService.Refresh();
                                                                                     // Pending and paused states count as neither running
                                                                                     // nor stopped, so no refresh happens while a service
                                                                                     // is in transition.
                                                                                     switch (rtxService.Status)
                                                                                     {
                                                                                           case ServiceControllerStatus.Running:
                                                                                                 serviceRunCount++;
                                                                                                 break;
                                                                                           case ServiceControllerStatus.Stopped:
                                                                                                 servicePauseCount++;
                                                                                                 break;
                                                                                     }

                                                                                     // The state is remembered only when it differs, so
                                                                                     // serviceChanged stays false in rounds where nothing
                                                                                     // moves.
                                                                                     if (serviceStates[i] == rtxService.Status) continue;
                                                                                     serviceChanged = true;
                                                                                     serviceStates[i] = rtxService.Status;
                                                                               }
                                                                               catch (Exception x)
                                                                               {
                                                                                     Error.DisplayException("Error monitoring service states", x);
                                                                               }
                                                                               finally
                                                                               {
                                                                                     // The sleep still happens in finally after an error
                                                                                     // or a continue, but is skipped once cancellation
                                                                                     // has been requested, so shutdown is not delayed.
                                                                                     if (!ServiceWatcherWorker.CancellationPending)
                                                                                     {
                                                                                           System.Threading.Thread.Sleep(300);
                                                                                     }
                                                                               }
                                                                         }
                                                                   }

                                                                   // refresh the home page once all services are running or all are stopped
                                                                   if (serviceChanged)
                                                                   {
                                                                         // A refresh needs both a change this round and
                                                                         // agreement; with two services running and one
                                                                         // starting, runCount 2 is not 3, so the page waits
                                                                         // for a later round.
                                                                         if (serviceRunCount == numServices || servicePauseCount == numServices)
                                                                         {
                                                                               if (CurrentPage is Home)
                                                                               {
                                                                                     var page = CurrentPage as Home;
                                                                                     // The worker thread normally has no access to the
                                                                                     // page, so the dispatcher branch below is the usual
                                                                                     // path.
                                                                                     if (page.CheckAccess())
                                                                                     {
                                                                                           try
                                                                                           {
                                                                                                 page.UpDateSubSystemState();
                                                                                                 page.UpdateMonitoringState();
                                                                                                 page.UpDateStackState();
                                                                                                 page.InvalidateVisual();
                                                                                           }
                                                                                           catch
                                                                                           {
                                                                                                 // window blew up
                                                                                           }
                                                                                     }
                                                                                     else
                                                                                     {
                                                                                           // Invoke blocks the worker until the UI thread has
                                                                                           // run the update, so the next round cannot overlap a
                                                                                           // refresh still in progress.
                                                                                           page.Dispatcher.Invoke(
                                                                                                 new Action(() =>
                                                                                                            {
                                                                                                                  try
                                                                                                                  {
                                                                                                                        page.UpDateSubSystemState();
                                                                                                                        page.UpdateMonitoringState();
                                                                                                                        page.UpDateStackState();
                                                                                                                        page.InvalidateVisual();
                                                                                                                  }
                                                                                                                  catch
                                                                                                                  {
                                                                                                                        // window blew up
                                                                                                                  }                                           
                                                                                                            }
                                                                                                 ));
                                                                                     }
                                                                               }
                                                                         }
                                                                   }

                                                                   // Skips the pause once cancellation is pending so
                                                                   // the loop ends promptly.
                                                                   if (!ServiceWatcherWorker.CancellationPending)
                                                                   {
                                                                         System.Threading.Thread.Sleep(100);
                                                                   }

                                                             } while (!ServiceWatcherWorker.CancellationPending);
                                                       };
                  // The loop runs on a thread-pool thread until UnRegisterForServiceEvents
                  // requests cancellation.
                  ServiceWatcherWorker.RunWorkerAsync();
            }

            /// <summary>
            /// Runs an optional action and then invalidates a page on the page's own thread;
            /// anything that is not a Page is ignored.
            /// </summary>
            internal static void InvalidatePage(object pageObject, Action action = null)
            {
                  var page = pageObject as Page;
                  if (page == null) return;
                  // On the UI thread the action and invalidation run at once, before the method
                  // returns.
                  if (page.CheckAccess())
                  {
                        // ReSharper disable AccessToModifiedClosure
                        if (action != null) action();
                        // ReSharper restore AccessToModifiedClosure
                        page.InvalidateVisual();
                        return;
                  }

                  // From another thread the work is queued with BeginInvoke and runs later, so the
                  // caller continues before the action has run.
                  page.Dispatcher.BeginInvoke(new Action(() =>
                  {
                        // ReSharper disable AccessToModifiedClosure
                        if (action != null) action();
                        // ReSharper restore AccessToModifiedClosure
                        page.InvalidateVisual();
                  }));
            }

            #endregion

            #region UnRegister

            /// <summary>
            /// Stops and disposes the registry monitor and clears it, so a later
            /// RegisterForRegistryChanges can create a new one.
            /// </summary>
            public static void UnRegisterForRegistryEvents()
            {
                  if (RegistryMonitorStatus == null) return;
                  RegistryMonitorStatus.Stop();
                  RegistryMonitorStatus.Dispose();
                  RegistryMonitorStatus = null;
            }

            /// <summary>
            /// Only asks the worker to stop; the loop sees the request at its next check and
            /// finishes that round first, so this call returns before the worker has ended.
            /// </summary>
            public static void UnRegisterForServiceEvents()
            {
                  if (ServiceWatcherWorker != null)
                  {
                        ServiceWatcherWorker.CancelAsync();
                  }
            }

            #endregion

            #region Analyzer

            /// <summary>
            /// The analyzer utility is expected in the same folder as this assembly.
            /// </summary>
            private static string AnalyzerUtilityPath
            {
                  get { return Path.Combine(BasePath, AnalyzerUtilityName); }
            }

            /// <summary>
            /// Chooses a browser executable for opening help pages from the user's default http
            /// handler, falling back to a help viewer when the default browser cannot be used.
            /// </summary>
            private static string GetStandardBrowserPath()
            {
                  // Used when no user choice is recorded or its ProgId matches none of the names
                  // checked below.
                  var browserPath = "iexplore.exe";
                  // The per-user UserChoice key records the ProgId of the default http handler; a
                  // missing key gives null and the default stays in place.
                  using (var userChoiceKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice"))
                  {
                        var progIdValue = userChoiceKey?.GetValue("Progid");
                        if (progIdValue != null)
                        {
                              // Matching is by substring in the lowercased ProgId, checked in a
                              // fixed order, so the first name found decides the result.
                              var progId = progIdValue.ToString().ToLower();
                              if (progId.Contains("chrome"))
                              {
                                    browserPath = "chrome.exe";
                              }
                              else if (progId.Contains("firefox"))
                              {
                                    browserPath = "firefox.exe";
                              }
                              else if (progId.Contains("safari"))
                              {
                                    browserPath = "safari.exe";
                              }
                              else if (progId.Contains("opera"))
                              {
                                    browserPath = "opera.exe";
                              }
                        }
                  }

                  // Only the fallback browser case checks whether that browser exists.
                  if (string.Compare(browserPath, "iexplore.exe", StringComparison.CurrentCultureIgnoreCase) == 0)
                  {
                        // Looks for the fallback browser under Program Files. If it is missing,
                        // the help viewer path is formed by placing the RTX64Common environment
                        // value directly before bin, so that value must end in a backslash; for
                        // example C:\Common\ gives C:\Common\bin\RTX64HelpViewer.exe.
                        if (!InternetExplorerIsInstalled())
                        {
                              // Use help viewer
                              browserPath = string.Format("{0}bin\\RTX64HelpViewer.exe", Environment.GetEnvironmentVariable("RTX64Common"));
                        }
                  }

                  // Returns a bare executable name, which must be resolved through the search path
                  // when started, or a full path to the help viewer.
                  return browserPath;
            }

            private static bool InternetExplorerIsInstalled()
            {
                  var programFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                  // Checks one fixed location under the Program Files folder for this process.
                  return File.Exists(string.Format("{0}\\Internet Explorer\\iexplore.exe", programFilePath));
            }

            #endregion

            #region Stack

            /// <summary>
            /// Returns true when the subsystem is configured or the stack is not installed
            /// </summary>
            private static bool IsStackInstalledAndConfigured
            {
                  // Also true when the real-time TCP/IP component is not installed, so a machine
                  // without the stack is not blocked by this check.
                  get { return Security.IsSubSystemConfigured || !Security.IsRttcpIpInstalled; }
            }

            /// <summary>
            /// Returns true when the stack is started
            /// </summary>
            private static bool IsStackRunning
            {
                  // ConfigRtxNetwork.Started is only checked after the installed-and-configured
                  // test passes, so the network object is not created before then.
                  get { return IsStackInstalledAndConfigured && ConfigRtxNetwork.Started; }
            }

            ///  <summary>
            /// Builds the running process list
            /// </summary>
            /// <param name="rtProcessList">The rt process list.</param>
            /// <param name="windowsProcessList">The windows process list.</param>
            /// <returns>false if there was a problem accessing the process information</returns>
            public static bool BuildRunningProcessList(out List<RTProcess> rtProcessList, out List<Process> windowsProcessList)
            {
                  // build real-time process list
                  rtProcessList = RTProcess.EnumerateProcesses();

                  // map real-time list to windows processes
                  windowsProcessList = RTProcess.EnumerateProxyProcesses(rtProcessList);

                  // remove any rt processes that have exited and any kernel processes
                  var rtProcessListToRemove = new List<RTProcess>();
                  // Reset before the scan so the flag reflects only the processes found in this
                  // call.
                  _rtNalIsRunning = false;
                  // Entries to drop are collected first and removed after the loop, because
                  // removing from a list while enumerating it throws.
                  foreach (var rtProcess in rtProcessList)
                  {
                        // Processes that have already exited are dropped, and so are processes
                        // flagged as RTK, so neither is shown or counted toward a forced stop.
                        if (rtProcess.HasExited)
                        {
                              rtProcessListToRemove.Add(rtProcess);
                              continue;
                        }

                        if (rtProcess.IsRtkProcess)
                        {
                              rtProcessListToRemove.Add(rtProcess);
                              continue;
                        }

                        // minimize user confusion by hiding services
                        var bHide = false;
                        var bNal = false;
                        // A process is hidden when its name ends with any entry of HiddenProcess,
                        // compared without case.
                        foreach (var cmd in HiddenProcess) 
                        {
                              if (rtProcess.ProcessName.ToLower().EndsWith(cmd.ToLower())) 
                              {
                                    bHide = true;
                              }
                              // Checks the same name against HiddenProcess[1] on each pass of the
                              // inner loop; a match sets bNal, which feeds _rtNalIsRunning.
                              if (rtProcess.ProcessName.ToLower().EndsWith(HiddenProcess[1].ToLower())) 
                              {
                                    bNal = true;
                              }
                        }
                        // True once any real-time process visited is the NAL.
                        _rtNalIsRunning |= bNal;
                        // Hidden processes are removed from the list but still update
                        // _rtNalIsRunning above.
                        if (bHide)
                        {
                              rtProcessListToRemove.Add(rtProcess);
                              continue;
                        } 
                        
                  }

                  // clean up Rt list by removing unwanted entries
                  foreach (var p in rtProcessListToRemove)
                  {
                        // After this, the real-time list holds only running, visible user
                        // processes.
                        rtProcessList.Remove(p);
                  }


                  // remove any windows proxy processes that have exited or is driving control panel
                  var winProcessListToRemove = new List<Process>();
                  // The control panel's own process is taken out of the proxy list, so stopping
                  // the subsystem never asks to close this application.
                  var current = Process.GetCurrentProcess();
                  foreach (var process in windowsProcessList)
                  {
                        try
                        {
                              // HasExited can throw for processes this user cannot query, which
                              // leads to the catch blocks below.
                              if (process.HasExited)
                              {
                                    winProcessListToRemove.Add(process);
                                    continue;
                              }
                              if (process.Id == current.Id)
                              {
                                    winProcessListToRemove.Add(process);
                              }
                        }
                        catch (Win32Exception w32X)
                        {
                              // Error 5 is access denied, for which the user is told to restart
                              // with administrator rights; any other Win32 error shows the process
                              // name and extended message.
                              winProcessListToRemove.Add(process);
                              Error.DisplayDialog(
                                    w32X.NativeErrorCode == 5
                                          ? "The RTX64 Subsystem cannot be stopped.\nThere was an error getting process information. Access is denied.\n\nPlease relaunch the utility with Administrator permissions."
                                          : string.Format("The RTX64 Subsystem cannot be stopped.\nError getting process information for {0}.\n\n{1}", process.ProcessName,
                                                Error.GetExtendedExceptionMessage(w32X)),
                                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                              // Returns at the first failure, so both lists are then only partly
                              // filtered and should not be used by the caller.
                              return false; // this is bad!
                        }
                        catch (Exception x) // need to know any other exception as well
                        {
                              // Any other exception also ends the scan with a dialog, so an
                              // unexpected failure blocks the stop instead of being ignored.
                              winProcessListToRemove.Add(process);
                              Error.DisplayDialog(string.Format("The RTX64 Subsystem cannot be stopped.\nError getting process information for {0}.\n\n{1}", process.ProcessName,
                                    Error.GetExtendedExceptionMessage(x)),
                                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                              return false; // this is bad!
                        }
                  }

                  // clean up WinProcess list
                  foreach (var p in winProcessListToRemove)
                  {
                        // Windows proxy processes that exited, or that are this application, are
                        // removed after the loop for the same reason as in the real-time list.
                        windowsProcessList.Remove(p);
                  }

                  // True means both lists now hold only processes a forced stop would end.
                  return true;
            }
            #region terminate subsystem

            /// <summary>
            /// is the debugger running
            /// </summary>
            private static bool IsDebuggerRunning()
            {
                  // Asks the real-time process API whether its debugger is attached; a stop is
                  // refused while it is.
                  return RTProcess.IsRealTimeDebuggerActive();
            }


            /// <summary>
            /// Allow a subsystem to stop if ok
            /// </summary>
            internal static bool AllowSubSystemToStop()
            {
                  // Any state other than Started allows the stop without checks or dialogs.
                  if (ControlSubsystem.StateEx == SubsystemState.Started)
                  {
                        // the subsystem is up and running; shut it down
                        if (IsDebuggerRunning())
                        {
                              Error.DisplayError("The RTX64 Subsystem cannot be stopped while the RTX64 Debugger is running.  Please end the debugging session before stopping the subsystem.");
                              return false;
                        }

                        // enumerate rt and windows processes
                        List<RTProcess> rtProcessList;
                        List<Process> windowsProcessList;
                        // A failed process scan has already shown its own dialog, so this returns
                        // false without another message. Next, a total over
                        // MaxProcessesToForceStop is refused; for example 200 real-time plus 25
                        // proxy processes is 225, which is more than 220.
                        if (!BuildRunningProcessList(out rtProcessList, out windowsProcessList)) return false;

                        // first make sure we're not force shutting down too many processes
                        if (rtProcessList.Count + windowsProcessList.Count > MaxProcessesToForceStop)
                        {
                              // The limit in this message must be kept equal to
                              // MaxProcessesToForceStop.
                              Error.DisplayError("The RTX64 Subsystem cannot be stopped, as there are too many real-time and/or proxy processes currently running. Please reduce the number of running real-time and/or proxy processes to 220 or fewer and try again");
                              return false;
                        }

                        // if we need to stop any processes we will need consent
                        if (rtProcessList.Count == 0 && windowsProcessList.Count == 0) return true;

                        // shutdown the subsystem??
                        var result = new ForceStopSubSystem
                        {
                              Owner = BoundWindow,
                              WinProcesses = windowsProcessList,
                              RtProcesses = rtProcessList
                        }.ShowDialog();

                        // The user's answer in the force-stop dialog decides; closing it without
                        // an answer gives null, treated as no.
                        if (result == null) return false;
                        return result.Value;
                  }
                  // Reached when the subsystem is not in the Started state, so there is nothing to
                  // stop and nothing to confirm.
                  return true;
            }

            /// <summary>
            /// Synchronizes with the home page dispatcher when called from another thread
            /// </summary>
            internal static void UpdateStartSubSystemGUI()
            {
                  // Does nothing when the home page is not shown.
                  if (!(CurrentPage is Home)) return;

                  var home = CurrentPage as Home;

                  // On the home page's own thread nothing needs to wait, so it returns at once.
                  if (home.CheckAccess())
                  {
                        return;
                  }

                  // Invoking an empty delegate blocks the caller until the home page's dispatcher
                  // thread has run it, which is the only effect of this call.
                  home.Dispatcher.Invoke(new Action(() => { }));
            }

            /// <summary>
            /// Upper bound on the real-time plus proxy processes a forced stop will close;
            /// AllowSubSystemToStop refuses above it.
            /// </summary>
            private const int MaxProcessesToForceStop = 220; // if this number changes or rtx changes, then update documentation as well
            #endregion

            public static bool ERRORStartingSubSystem;

            #endregion

      }
}
