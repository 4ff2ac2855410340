// Stand-in for the System.Management types that the boot configuration code calls: Mono's assembly
// throws NotImplementedException for every call. Objects are plain property bags filled by BcdProvider.cs.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    public enum ImpersonationLevel
    {
        Default = 0,
        Anonymous = 1,
        Identify = 2,
        Impersonate = 3,
        Delegate = 4
    }

    public enum CimType
    {
        None = 0,
        SInt32 = 3,
        String = 8,
        Boolean = 11,
        Object = 13,
        UInt32 = 19,
        UInt64 = 21
    }

    public class ConnectionOptions
    {
        public ImpersonationLevel Impersonation { get; set; }
        public bool EnablePrivileges { get; set; }
    }

    public class ManagementScope
    {
        public ManagementScope(string path) : this(path, new ConnectionOptions())
        {
        }

        public ManagementScope(string path, ConnectionOptions options)
        {
            Path = path;
            Options = options;
        }

        /// <summary>
        /// Path is a plain string in this stub, whereas System.Management's ManagementScope.Path is
        /// a ManagementPath; the stub also has no Connect method.
        /// </summary>
        public string Path { get; }
        public ConnectionOptions Options { get; }
    }

    public class ManagementPath
    {
        internal ManagementPath(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; }
    }

    public class PropertyData
    {
        internal PropertyData(string name, object value, CimType type)
        {
            Name = name;
            Value = value;
            Type = type;
        }

        public string Name { get; }
        public object Value { get; }
        public CimType Type { get; }
    }

    public class PropertyDataCollection : IEnumerable
    {
        private readonly List<PropertyData> _properties;

        internal PropertyDataCollection(IEnumerable<PropertyData> properties)
        {
            _properties = properties.ToList();
        }

        public PropertyData this[string propertyName]
        {
            get
            {
                PropertyData property = _properties.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
                if (property == null)
                {
                    // A missing property throws ArgumentException in this stub, whereas
                    // System.Management throws ManagementException with the error code NotFound,
                    // so a catch written for one misses the other.
                    throw new ArgumentException("Not found: " + propertyName);
                }
                return property;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _properties.GetEnumerator();
        }
    }

    public class ManagementBaseObject
    {
        internal ManagementBaseObject(string className, params PropertyData[] properties)
        {
            ClassPath = new ManagementPath(className);
            Properties = new PropertyDataCollection(properties);
        }

        public ManagementPath ClassPath { get; }
        public PropertyDataCollection Properties { get; }

        public object GetPropertyValue(string propertyName)
        {
            return Properties[propertyName].Value;
        }
    }

    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message) { }
    }

    public class WqlEventQuery
    {
        public string EventClassName { get; set; }
        public TimeSpan WithinInterval { get; set; }
        public string Condition { get; set; }
    }

    public class EventArrivedEventArgs : EventArgs
    {
        public ManagementBaseObject NewEvent { get; }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    /// <summary>
    /// Device arrival events come from Windows: none arrive here.
    /// </summary>
    public class ManagementEventWatcher
    {
        public ManagementEventWatcher(ManagementScope scope, WqlEventQuery query)
        {
        }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
        }

        public void Stop()
        {
        }

        public void Dispose()
        {
        }
    }
}
