// Stand-in for the configuration library's devices: the machine's network adapters, as the devices
// that the subsystem's TCP/IP stack can be given.
using System.Linq;

namespace IntervalZero.RTX64.Config
{
    public interface IConfigDevice
    {
        string DeviceInstanceId { get; }
        string PCIBusLocation { get; }
        string Description { get; }
        string ClassGuid { get; }
    }

    public interface IConfigRtx64Device : IConfigDevice
    {
    }

    public class RTX64Device : IConfigRtx64Device
    {
        /// <summary>
        /// Windows' device class of network adapters.
        /// </summary>
        private const string NetworkAdapterClass = "{4d36e972-e325-11ce-bfc1-08002be10318}";

        internal RTX64Device(System.Net.NetworkInformation.NetworkInterface adapter)
        {
            DeviceInstanceId = adapter.Id;
            Description = adapter.Description;
        }

        public string DeviceInstanceId { get; }
        public string PCIBusLocation => string.Empty;
        public string Description { get; }
        public string ClassGuid => NetworkAdapterClass;
    }

    public class Device
    {
        public RTX64Device[] RTX64NetworkDevices =>
            System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .Where(adapter => adapter.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback)
                .Select(adapter => new RTX64Device(adapter)).ToArray();
    }
}
