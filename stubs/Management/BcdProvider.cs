// Stand-in for WMI's BCD provider (root\WMI: BcdStore, BcdObject and the Bcd*Element classes), which
// exists only on Windows. The boot store is read, never written, from the plain text file that the
// environment variable BCDSTORE_FILE names (SampleBcdStore.txt shows the format); with no file the store is empty.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace System.Management
{
    public class BcdStore
    {
        public BcdStore(ManagementScope scope, string filePath)
        {
            Scope = scope;
            FilePath = filePath;
        }

        public ManagementScope Scope { get; }
        public string FilePath { get; }

        /// <summary>
        /// Throws when the store has no object of that id, as the provider does.
        /// </summary>
        public bool OpenObject(string id, out ManagementBaseObject bcdObject)
        {
            BcdObject found = new BcdObject(Scope, id, FilePath);
            bcdObject = new ManagementBaseObject("BcdObject",
                new PropertyData("Id", found.Id, CimType.String),
                new PropertyData("StoreFilePath", FilePath, CimType.String),
                new PropertyData("Type", found.Type, CimType.UInt32));
            return true;
        }
    }

    public class BcdObject
    {
        private readonly List<ManagementBaseObject> _elements;

        public BcdObject(ManagementScope scope, string id, string storeFilePath)
        {
            BcdStoreFile.Entry entry;
            if (id == null || !BcdStoreFile.Load().TryGetValue(id, out entry))
            {
                throw new InvalidOperationException("Not found: " + id);
            }
            Id = entry.Id;
            Type = entry.Type;
            StoreFilePath = storeFilePath;
            _elements = entry.Elements;
        }

        public string Id { get; }
        public uint Type { get; }
        public string StoreFilePath { get; }

        public bool EnumerateElements(out ManagementBaseObject[] elements)
        {
            elements = _elements.ToArray();
            return true;
        }

        public bool GetElement(uint type, out ManagementBaseObject element)
        {
            element = _elements.FirstOrDefault(e => (uint)e.GetPropertyValue("Type") == type);
            return element != null;
        }
    }

    /// <summary>
    /// Reads the store file: "object {id} 0xTYPE" starts an object, and each line after it is one of
    /// its elements, "0xTYPE kind value", where kind is string, integer, boolean, object, objectlist
    /// (ids separated by spaces) or device ("device-type|path|additional options"). "current {id}"
    /// names the loader that Windows was started from.
    /// </summary>
    internal static class BcdStoreFile
    {
        internal const string PathVariable = "BCDSTORE_FILE";

        private const string CurrentLoaderId = "{fa926493-6f1c-4193-a414-58f0b2456d1e}";

        internal class Entry
        {
            public string Id;
            public uint Type;
            public List<ManagementBaseObject> Elements = new List<ManagementBaseObject>();
        }

        internal static Dictionary<string, Entry> Load()
        {
            var objects = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);
            string path = Environment.GetEnvironmentVariable(PathVariable);
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return objects;
            }

            Entry current = null;
            string currentLoader = null;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] parts = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (parts[0] == "current")
                {
                    currentLoader = parts[1];
                }
                else if (parts[0] == "object")
                {
                    current = new Entry { Id = parts[1], Type = (uint)ParseNumber(parts[2]) };
                    objects[current.Id] = current;
                }
                else
                {
                    current.Elements.Add(CreateElement(current.Id, (uint)ParseNumber(parts[0]), parts[1], parts.Length > 2 ? parts[2] : string.Empty));
                }
            }
            // The well-known id of the loader that Windows was started from.
            if (currentLoader != null && objects.TryGetValue(currentLoader, out Entry loader))
            {
                objects[CurrentLoaderId] = loader;
            }
            return objects;
        }

        private static ulong ParseNumber(string text)
        {
            return text.StartsWith("0x", StringComparison.OrdinalIgnoreCase)
                ? ulong.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture)
                : ulong.Parse(text, CultureInfo.InvariantCulture);
        }

        private static ManagementBaseObject CreateElement(string objectId, uint type, string kind, string value)
        {
            PropertyData data;
            switch (kind)
            {
                case "string":
                    data = new PropertyData("String", value, CimType.String);
                    break;
                case "integer":
                    data = new PropertyData("Integer", ParseNumber(value), CimType.UInt64);
                    break;
                case "boolean":
                    data = new PropertyData("Boolean", bool.Parse(value), CimType.Boolean);
                    break;
                case "object":
                    data = new PropertyData("Id", value, CimType.String);
                    break;
                case "objectlist":
                    data = new PropertyData("Ids", value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), CimType.String);
                    break;
                case "device":
                    string[] fields = value.Split('|');
                    var device = new ManagementBaseObject("BcdDeviceData",
                        new PropertyData("DeviceType", (uint)ParseNumber(fields[0]), CimType.UInt32),
                        new PropertyData("Path", fields.Length > 1 ? fields[1] : null, CimType.String),
                        new PropertyData("AdditionalOptions", fields.Length > 2 && fields[2].Length > 0 ? fields[2] : null, CimType.String));
                    data = new PropertyData("Device", device, CimType.Object);
                    break;
                default:
                    throw new InvalidDataException("Unknown element kind: " + kind);
            }
            string className = "Bcd" + char.ToUpperInvariant(kind[0]) + kind.Substring(1) + "Element";
            return new ManagementBaseObject(className.Replace("Objectlist", "ObjectList"),
                new PropertyData("ObjectId", objectId, CimType.String),
                new PropertyData("StoreFilePath", string.Empty, CimType.String),
                new PropertyData("Type", type, CimType.UInt32),
                data);
        }
    }
}
