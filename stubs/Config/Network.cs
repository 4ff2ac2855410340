// Stand-in for the configuration library's TCP/IP stack settings: the stack's settings and its
// network interfaces, each with its IPv4 configurations and filters, kept in StandInStore.
using System;
using System.Linq;

namespace IntervalZero.RTX64.Config
{
    public interface IConfigNetworkFilter
    {
        string FilterDriver { get; set; }
        bool FilterEnabled { get; set; }
    }

    public interface IConfigIPv4Configuration
    {
        string IPv4Address { get; }
        string Netmask { get; }
    }

    public interface IConfigNetworkInterface
    {
        string FriendlyName { get; set; }
        string Driver { get; set; }
        string DeviceInstanceID { get; set; }
        string PciBusLocation { get; set; }
        string Gateway { get; set; }
        string Ipv4Address { get; set; }
        string Netmask { get; set; }
        string Ipv6Address { get; set; }
        uint Ipv6Prefix { get; set; }
        bool LinkStatus { get; set; }
        bool Enabled { get; set; }
        uint Mtu { get; set; }
        uint InterruptIdealProcessor { get; set; }
        uint InterruptPriority { get; set; }
        uint ReceiveIdealProcessor { get; set; }
        uint ReceivePriority { get; set; }
        uint LinkStatusIdealProcessor { get; set; }
        uint LinkStatusPriority { get; set; }
        uint NumReceiveBuffers { get; set; }
        uint NumTransmitBuffers { get; set; }
        NetworkInterface.InterruptType Interrupt { get; set; }
        IConfigIPv4Configuration[] IPv4Configurations { get; }
        void AddIPConfiguration(string ipv4Address, string netmask);
        void ModifyIPConfiguration(string oldIpv4Address, string ipv4Address, string netmask);
        void DeleteIPConfiguration(string ipv4Address);
        IConfigNetworkFilter[] GetAllNetworkFilters();
        IConfigNetworkFilter CreateNetworkFilter(string filterDriver, bool enabled, uint position);
        void DeleteNetworkFilter(string filterDriver);
    }

    public class Network
    {
        /// <summary>
        /// The error code of an IPv4 address that another interface of the stack has.
        /// </summary>
        internal const int DuplicateAddressError = 0x200000A3;

        private readonly string _key;

        public Network(uint stackId)
        {
            StackId = stackId;
            // The stack's settings and RestartNeeded are kept in the key that the control panel watches.
            _key = $@"{StandInStore.SettingsKeyPath}\RTTCPIP\TCPIP{stackId:D2}\";
        }

        public uint StackId { get; }

        private T Get<T>(string name, T defaultValue) => StandInStore.Get(_key + name, defaultValue);

        private void Set<T>(string name, T value) => Store(_key + name, value);

        /// <summary>
        /// Keeps a setting of the stack or of one of its interfaces.
        /// </summary>
        internal void Store<T>(string name, T value)
        {
            StandInStore.Set(name, value);
            if (Started)
            {
                StandInStore.Set(RestartNeededName, true);
            }
        }

        private void Reset(string name) => StandInStore.Delete(_key + name);

        public bool Started => StandInStore.Get("TcpipStackStarted", false);

        /// <summary>
        /// True when settings changed while the stack ran; the stack's start clears it.
        /// </summary>
        public bool RestartNeeded => StandInStore.Get(RestartNeededName, false);

        internal string RestartNeededName => _key + "RestartNeeded";

        public bool AutoStart { get => Get(nameof(AutoStart), false); set => Set(nameof(AutoStart), value); }
        public bool Verbose { get => Get(nameof(Verbose), false); set => Set(nameof(Verbose), value); }
        public uint IdealProcessor { get => Get(nameof(IdealProcessor), 0U); set => Set(nameof(IdealProcessor), value); }
        public uint IpFragmentTimeout { get => Get(nameof(IpFragmentTimeout), 60U); set => Set(nameof(IpFragmentTimeout), value); }
        public uint MaxArpEntries { get => Get(nameof(MaxArpEntries), 64U); set => Set(nameof(MaxArpEntries), value); }
        public uint MaxSockets { get => Get(nameof(MaxSockets), 256U); set => Set(nameof(MaxSockets), value); }
        public uint Memory { get => Get(nameof(Memory), 4096U); set => Set(nameof(Memory), value); }
        public uint StackMTU { get => Get(nameof(StackMTU), 1500U); set => Set(nameof(StackMTU), value); }
        public uint TickInterval { get => Get(nameof(TickInterval), 10U); set => Set(nameof(TickInterval), value); }
        public uint TimerIdealProcessor { get => Get(nameof(TimerIdealProcessor), 0U); set => Set(nameof(TimerIdealProcessor), value); }
        public uint TimerPriority { get => Get(nameof(TimerPriority), 63U); set => Set(nameof(TimerPriority), value); }

        public void ResetAutoStart() => Reset(nameof(AutoStart));
        public void ResetVerbose() => Reset(nameof(Verbose));
        public void ResetIdealProcessor() => Reset(nameof(IdealProcessor));
        public void ResetIpFragmentTimeout() => Reset(nameof(IpFragmentTimeout));
        public void ResetMaxArpEntries() => Reset(nameof(MaxArpEntries));
        public void ResetMaxSockets() => Reset(nameof(MaxSockets));
        public void ResetMemory() => Reset(nameof(Memory));
        public void ResetStackMTU() => Reset(nameof(StackMTU));
        public void ResetTickInterval() => Reset(nameof(TickInterval));
        public void ResetTimerIdealProcessor() => Reset(nameof(TimerIdealProcessor));
        public void ResetTimerPriority() => Reset(nameof(TimerPriority));

        public IConfigNetworkInterface[] GetAllNetworkInterfaces()
        {
            return StandInStore.SubKeys(_key + "Interfaces").Select(id => (IConfigNetworkInterface)new NetworkInterface(this, $"{_key}Interfaces\\{id}\\")).ToArray();
        }

        /// <summary>
        /// Null when the stack has no interface of that name.
        /// </summary>
        public IConfigNetworkInterface GetNetworkInterfaceByName(string friendlyName)
        {
            return GetAllNetworkInterfaces().FirstOrDefault(i => string.Equals(i.FriendlyName, friendlyName, StringComparison.OrdinalIgnoreCase));
        }

        public IConfigNetworkInterface CreateNetworkInterface(string friendlyName, string driver, string ipv4Address, string netmask,
            string deviceInstanceId, uint receiveIdealProcessor, uint receivePriority, bool linkStatus, uint linkStatusIdealProcessor,
            uint linkStatusPriority, string gateway, string pciBusLocation, uint ipv6Prefix, uint mtu, string ipv6Address,
            uint interruptPriority, uint interruptIdealProcessor, NetworkInterface.InterruptType interrupt, uint numReceiveBuffers,
            uint numTransmitBuffers)
        {
            if (GetAllNetworkInterfaces().Any(i => string.Equals(i.FriendlyName, friendlyName, StringComparison.OrdinalIgnoreCase)))
            {
                throw new RTX64Exception($"A network interface named {friendlyName} exists already.");
            }
            var created = new NetworkInterface(this, $"{_key}Interfaces\\{Guid.NewGuid():N}\\")
            {
                FriendlyName = friendlyName,
                Driver = driver,
                DeviceInstanceID = deviceInstanceId,
                InterruptIdealProcessor = interruptIdealProcessor,
                InterruptPriority = interruptPriority,
                ReceiveIdealProcessor = receiveIdealProcessor,
                ReceivePriority = receivePriority,
                Gateway = gateway,
                PciBusLocation = pciBusLocation,
                Ipv6Prefix = ipv6Prefix,
                Mtu = mtu,
                Ipv6Address = ipv6Address,
                LinkStatus = linkStatus,
                LinkStatusIdealProcessor = linkStatusIdealProcessor,
                LinkStatusPriority = linkStatusPriority,
                Interrupt = interrupt,
                NumReceiveBuffers = numReceiveBuffers,
                NumTransmitBuffers = numTransmitBuffers
            };
            created.AddIPConfiguration(ipv4Address, netmask);
            return created;
        }

        public void DeleteNetworkInterface(string friendlyName)
        {
            var deleted = (NetworkInterface)GetNetworkInterfaceByName(friendlyName)
                          ?? throw new RTX64Exception($"There is no network interface named {friendlyName}.");
            StandInStore.DeleteSubKey(deleted.Key.TrimEnd('\\'));
        }
    }

    public class NetworkInterface : IConfigNetworkInterface
    {
        /// <summary>
        /// Numbered as the control panel's interrupt type tags.
        /// </summary>
        public enum InterruptType
        {
            AtDPCLevel = 0,
            LineBased = 1,
            Msi = 2,
            MsiX = 3
        }

        private readonly Network _network;

        internal NetworkInterface(Network network, string key)
        {
            _network = network;
            Key = key;
        }

        internal string Key { get; }

        private T Get<T>(string name, T defaultValue) => StandInStore.Get(Key + name, defaultValue);

        private void Set<T>(string name, T value) => _network.Store(Key + name, value);

        public string FriendlyName { get => Get(nameof(FriendlyName), string.Empty); set => Set(nameof(FriendlyName), value); }
        public string Driver { get => Get(nameof(Driver), string.Empty); set => Set(nameof(Driver), value); }
        public string DeviceInstanceID { get => Get(nameof(DeviceInstanceID), string.Empty); set => Set(nameof(DeviceInstanceID), value); }
        public string PciBusLocation { get => Get(nameof(PciBusLocation), string.Empty); set => Set(nameof(PciBusLocation), value); }
        public string Gateway { get => Get(nameof(Gateway), "0.0.0.0"); set => Set(nameof(Gateway), value); }
        public string Ipv6Address { get => Get(nameof(Ipv6Address), string.Empty); set => Set(nameof(Ipv6Address), value); }
        public uint Ipv6Prefix { get => Get(nameof(Ipv6Prefix), 64U); set => Set(nameof(Ipv6Prefix), value); }
        public bool LinkStatus { get => Get(nameof(LinkStatus), true); set => Set(nameof(LinkStatus), value); }
        public bool Enabled { get => Get(nameof(Enabled), true); set => Set(nameof(Enabled), value); }
        public uint Mtu { get => Get(nameof(Mtu), 1500U); set => Set(nameof(Mtu), value); }
        public uint InterruptIdealProcessor { get => Get(nameof(InterruptIdealProcessor), 0U); set => Set(nameof(InterruptIdealProcessor), value); }
        public uint InterruptPriority { get => Get(nameof(InterruptPriority), 0U); set => Set(nameof(InterruptPriority), value); }
        public uint ReceiveIdealProcessor { get => Get(nameof(ReceiveIdealProcessor), 0U); set => Set(nameof(ReceiveIdealProcessor), value); }
        public uint ReceivePriority { get => Get(nameof(ReceivePriority), 0U); set => Set(nameof(ReceivePriority), value); }
        public uint LinkStatusIdealProcessor { get => Get(nameof(LinkStatusIdealProcessor), 0U); set => Set(nameof(LinkStatusIdealProcessor), value); }
        public uint LinkStatusPriority { get => Get(nameof(LinkStatusPriority), 0U); set => Set(nameof(LinkStatusPriority), value); }
        public uint NumReceiveBuffers { get => Get(nameof(NumReceiveBuffers), 256U); set => Set(nameof(NumReceiveBuffers), value); }
        public uint NumTransmitBuffers { get => Get(nameof(NumTransmitBuffers), 256U); set => Set(nameof(NumTransmitBuffers), value); }
        public InterruptType Interrupt { get => Get(nameof(Interrupt), InterruptType.LineBased); set => Set(nameof(Interrupt), value); }

        /// <summary>
        /// The interface's first IPv4 configuration.
        /// </summary>
        public string Ipv4Address
        {
            get => IPv4Configurations.FirstOrDefault()?.IPv4Address ?? string.Empty;
            set => ModifyIPConfiguration(Ipv4Address, value, Netmask);
        }

        public string Netmask
        {
            get => IPv4Configurations.FirstOrDefault()?.Netmask ?? string.Empty;
            set => ModifyIPConfiguration(Ipv4Address, Ipv4Address, value);
        }

        /// <summary>
        /// Kept as "address/netmask" entries.
        /// </summary>
        public IConfigIPv4Configuration[] IPv4Configurations =>
            Get("IPv4", new string[0]).Select(entry => entry.Split('/')).Select(parts => (IConfigIPv4Configuration)new IPv4Configuration(parts[0], parts[1])).ToArray();

        /// <summary>
        /// Throws RTX64Win32Exception with the duplicate address code when an interface of the stack
        /// has the address already.
        /// </summary>
        public void AddIPConfiguration(string ipv4Address, string netmask)
        {
            if (CheckForDuplicateIPV4s(ipv4Address, out string owner))
            {
                throw new RTX64Win32Exception(Network.DuplicateAddressError, $"The IPv4 address {ipv4Address} is used by {owner}.");
            }
            Set("IPv4", Get("IPv4", new string[0]).Concat(new[] { $"{ipv4Address}/{netmask}" }).ToArray());
        }

        public void ModifyIPConfiguration(string oldIpv4Address, string ipv4Address, string netmask)
        {
            string[] entries = Get("IPv4", new string[0]);
            int index = Array.FindIndex(entries, entry => entry.Split('/')[0] == oldIpv4Address);
            if (index < 0)
            {
                throw new RTX64Exception($"{FriendlyName} has no IPv4 address {oldIpv4Address}.");
            }
            if (ipv4Address != oldIpv4Address && CheckForDuplicateIPV4s(ipv4Address, out string owner))
            {
                throw new RTX64Win32Exception(Network.DuplicateAddressError, $"The IPv4 address {ipv4Address} is used by {owner}.");
            }
            entries[index] = $"{ipv4Address}/{netmask}";
            Set("IPv4", entries);
        }

        public void DeleteIPConfiguration(string ipv4Address)
        {
            Set("IPv4", Get("IPv4", new string[0]).Where(entry => entry.Split('/')[0] != ipv4Address).ToArray());
        }

        /// <summary>
        /// True, with the interface's name, when an interface of the stack has the address.
        /// </summary>
        public bool CheckForDuplicateIPV4s(string ipv4Address, out string friendlyName)
        {
            friendlyName = _network.GetAllNetworkInterfaces()
                .FirstOrDefault(i => i.IPv4Configurations.Any(c => c.IPv4Address == ipv4Address))?.FriendlyName;
            return friendlyName != null;
        }

        public IConfigNetworkFilter[] GetAllNetworkFilters()
        {
            return StandInStore.SubKeys(Key + "Filters").Select(id => (IConfigNetworkFilter)new NetworkFilter($"{Key}Filters\\{id}\\")).ToArray();
        }

        public IConfigNetworkFilter CreateNetworkFilter(string filterDriver, bool enabled, uint position)
        {
            return new NetworkFilter($"{Key}Filters\\{Guid.NewGuid():N}\\") { FilterDriver = filterDriver, FilterEnabled = enabled };
        }

        public void DeleteNetworkFilter(string filterDriver)
        {
            foreach (NetworkFilter filter in GetAllNetworkFilters().Where(f => f.FilterDriver == filterDriver))
            {
                StandInStore.DeleteSubKey(filter.Key.TrimEnd('\\'));
            }
        }

        private class IPv4Configuration : IConfigIPv4Configuration
        {
            public IPv4Configuration(string ipv4Address, string netmask)
            {
                IPv4Address = ipv4Address;
                Netmask = netmask;
            }

            public string IPv4Address { get; }
            public string Netmask { get; }
        }

        private class NetworkFilter : IConfigNetworkFilter
        {
            public NetworkFilter(string key)
            {
                Key = key;
            }

            public string Key { get; }

            public string FilterDriver
            {
                get => StandInStore.Get(Key + "Driver", string.Empty);
                set => StandInStore.Set(Key + "Driver", value);
            }

            public bool FilterEnabled
            {
                get => StandInStore.Get(Key + "Enabled", true);
                set => StandInStore.Set(Key + "Enabled", value);
            }
        }
    }
}
