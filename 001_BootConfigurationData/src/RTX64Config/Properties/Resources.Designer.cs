namespace RTX64Config.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RTX64Config.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string BootConfiguration {
            get {
                return ResourceManager.GetString("BootConfiguration", resourceCulture);
            }
        }
        
        internal static string BootConfigurationHelp {
            get {
                return ResourceManager.GetString("BootConfigurationHelp", resourceCulture);
            }
        }
        
        internal static string BootStart {
            get {
                return ResourceManager.GetString("BootStart", resourceCulture);
            }
        }
        
        internal static string BootStartHelp {
            get {
                return ResourceManager.GetString("BootStartHelp", resourceCulture);
            }
        }
        
        internal static string DefaultTimeQuantum {
            get {
                return ResourceManager.GetString("DefaultTimeQuantum", resourceCulture);
            }
        }
        
        internal static string DefaultTimeQuantumHelp {
            get {
                return ResourceManager.GetString("DefaultTimeQuantumHelp", resourceCulture);
            }
        }
        
        internal static string Device {
            get {
                return ResourceManager.GetString("Device", resourceCulture);
            }
        }
        
        internal static string DeviceHelp {
            get {
                return ResourceManager.GetString("DeviceHelp", resourceCulture);
            }
        }
        
        internal static string DontElevate {
            get {
                return ResourceManager.GetString("DontElevate", resourceCulture);
            }
        }
        
        internal static string DontElevateHelp {
            get {
                return ResourceManager.GetString("DontElevateHelp", resourceCulture);
            }
        }
        
        internal static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }
        
        internal static string FilterHelp {
            get {
                return ResourceManager.GetString("FilterHelp", resourceCulture);
            }
        }
        
        internal static string FreeStack {
            get {
                return ResourceManager.GetString("FreeStack", resourceCulture);
            }
        }
        
        internal static string FreeStackHelp {
            get {
                return ResourceManager.GetString("FreeStackHelp", resourceCulture);
            }
        }
        
        internal static string FreezeProcess {
            get {
                return ResourceManager.GetString("FreezeProcess", resourceCulture);
            }
        }
        
        internal static string FreezeProcessHelp {
            get {
                return ResourceManager.GetString("FreezeProcessHelp", resourceCulture);
            }
        }
        
        internal static string GACedRennoLixAssemblies {
            get {
                return ResourceManager.GetString("GACedRennoLixAssemblies", resourceCulture);
            }
        }
        
        internal static string GACedRennoLixAssembliesHelp {
            get {
                return ResourceManager.GetString("GACedRennoLixAssembliesHelp", resourceCulture);
            }
        }
        
        internal static string HALTimer {
            get {
                return ResourceManager.GetString("HALTimer", resourceCulture);
            }
        }
        
        internal static string HALTimerHelp {
            get {
                return ResourceManager.GetString("HALTimerHelp", resourceCulture);
            }
        }
        
        internal static string History {
            get {
                return ResourceManager.GetString("History", resourceCulture);
            }
        }
        
        internal static string HistoryHelp {
            get {
                return ResourceManager.GetString("HistoryHelp", resourceCulture);
            }
        }
        
        internal static string Info {
            get {
                return ResourceManager.GetString("Info", resourceCulture);
            }
        }
        
        internal static string InfoHelp {
            get {
                return ResourceManager.GetString("InfoHelp", resourceCulture);
            }
        }
        
        internal static string InstalledDotNetVersions {
            get {
                return ResourceManager.GetString("InstalledDotNetVersions", resourceCulture);
            }
        }
        
        internal static string InstalledDotNetVersionsHelp {
            get {
                return ResourceManager.GetString("InstalledDotNetVersionsHelp", resourceCulture);
            }
        }
        
        internal static string InstalledUpdates {
            get {
                return ResourceManager.GetString("InstalledUpdates", resourceCulture);
            }
        }
        
        internal static string InstalledUpdatesHelp {
            get {
                return ResourceManager.GetString("InstalledUpdatesHelp", resourceCulture);
            }
        }
        
        internal static string Interface {
            get {
                return ResourceManager.GetString("Interface", resourceCulture);
            }
        }
        
        internal static string InterfaceHelp {
            get {
                return ResourceManager.GetString("InterfaceHelp", resourceCulture);
            }
        }
        
        internal static string RennoLixRegistry {
            get {
                return ResourceManager.GetString("RennoLixRegistry", resourceCulture);
            }
        }
        
        internal static string RennoLixRegistryHelp {
            get {
                return ResourceManager.GetString("RennoLixRegistryHelp", resourceCulture);
            }
        }
        
        internal static string LocalMemory {
            get {
                return ResourceManager.GetString("LocalMemory", resourceCulture);
            }
        }
        
        internal static string LocalMemoryHelp {
            get {
                return ResourceManager.GetString("LocalMemoryHelp", resourceCulture);
            }
        }
        
        internal static string Log {
            get {
                return ResourceManager.GetString("Log", resourceCulture);
            }
        }
        
        internal static string LogHelp {
            get {
                return ResourceManager.GetString("LogHelp", resourceCulture);
            }
        }
        
        internal static string Minidump {
            get {
                return ResourceManager.GetString("Minidump", resourceCulture);
            }
        }
        
        internal static string MinidumpHelp {
            get {
                return ResourceManager.GetString("MinidumpHelp", resourceCulture);
            }
        }
        
        internal static string MSInfo32 {
            get {
                return ResourceManager.GetString("MSInfo32", resourceCulture);
            }
        }
        
        internal static string MSInfo32Help {
            get {
                return ResourceManager.GetString("MSInfo32Help", resourceCulture);
            }
        }
        
        internal static string OSInfo {
            get {
                return ResourceManager.GetString("OSInfo", resourceCulture);
            }
        }
        
        internal static string OSInfoHelp {
            get {
                return ResourceManager.GetString("OSInfoHelp", resourceCulture);
            }
        }
        
        internal static string PriorityInversion {
            get {
                return ResourceManager.GetString("PriorityInversion", resourceCulture);
            }
        }
        
        internal static string PriorityInversionHelp {
            get {
                return ResourceManager.GetString("PriorityInversionHelp", resourceCulture);
            }
        }
        
        internal static string Processors {
            get {
                return ResourceManager.GetString("Processors", resourceCulture);
            }
        }
        
        internal static string ProcessorsHelp {
            get {
                return ResourceManager.GetString("ProcessorsHelp", resourceCulture);
            }
        }
        
        internal static string ProductInfo {
            get {
                return ResourceManager.GetString("ProductInfo", resourceCulture);
            }
        }
        
        internal static string ProductInfoHelp {
            get {
                return ResourceManager.GetString("ProductInfoHelp", resourceCulture);
            }
        }
        
        internal static string RemoteDebug {
            get {
                return ResourceManager.GetString("RemoteDebug", resourceCulture);
            }
        }
        
        internal static string RemoteDebugHelp {
            get {
                return ResourceManager.GetString("RemoteDebugHelp", resourceCulture);
            }
        }
        
        internal static string RTX64Registry {
            get {
                return ResourceManager.GetString("RTX64Registry", resourceCulture);
            }
        }
        
        internal static string RTX64RegistryHelp {
            get {
                return ResourceManager.GetString("RTX64RegistryHelp", resourceCulture);
            }
        }
        
        internal static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
        
        internal static string StartHelp {
            get {
                return ResourceManager.GetString("StartHelp", resourceCulture);
            }
        }
        
        internal static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        internal static string StatusHelp {
            get {
                return ResourceManager.GetString("StatusHelp", resourceCulture);
            }
        }
        
        internal static string Stop {
            get {
                return ResourceManager.GetString("Stop", resourceCulture);
            }
        }
        
        internal static string StopatFirstExceptionBehavior {
            get {
                return ResourceManager.GetString("StopatFirstExceptionBehavior", resourceCulture);
            }
        }
        
        internal static string StopatFirstExceptionBehaviorHelp {
            get {
                return ResourceManager.GetString("StopatFirstExceptionBehaviorHelp", resourceCulture);
            }
        }
        
        internal static string StopHelp {
            get {
                return ResourceManager.GetString("StopHelp", resourceCulture);
            }
        }
        
        internal static string Tcpip {
            get {
                return ResourceManager.GetString("Tcpip", resourceCulture);
            }
        }
        
        internal static string TcpipHelp {
            get {
                return ResourceManager.GetString("TcpipHelp", resourceCulture);
            }
        }
        
        internal static string UseStructuredExceptionHandling {
            get {
                return ResourceManager.GetString("UseStructuredExceptionHandling", resourceCulture);
            }
        }
        
        internal static string UseStructuredExceptionHandlingHelp {
            get {
                return ResourceManager.GetString("UseStructuredExceptionHandlingHelp", resourceCulture);
            }
        }
        
        internal static string VisualStudio {
            get {
                return ResourceManager.GetString("VisualStudio", resourceCulture);
            }
        }
        
        internal static string VisualStudioHelp {
            get {
                return ResourceManager.GetString("VisualStudioHelp", resourceCulture);
            }
        }
        
        internal static string WatchdogTimeout {
            get {
                return ResourceManager.GetString("WatchdogTimeout", resourceCulture);
            }
        }
        
        internal static string WatchdogTimeoutHelp {
            get {
                return ResourceManager.GetString("WatchdogTimeoutHelp", resourceCulture);
            }
        }
    }
}
