/*
 * Builds a printable tree from Windows Boot Configuration Data read over WMI. A node for a whole
 * BCD object gets one child per element. Each element child takes its value from the WMI property
 * that matches its class. Device elements add property leaves, and most object lists open the
 * listed objects as further object nodes, so the tree recurses. Level only drives the indentation
 * ToString uses when it renders the tree as brace-delimited blocks, and Dispose tears the tree
 * down from whichever node it is called on.
 */
using System.Collections.Generic;
using System.Management;
using System;
using System.Text;

namespace BootConfigurationData
{
    internal class BCDDataElement : IDisposable
    {
        /// <summary>
        /// Namespace of the BCD WMI classes; it is only connected to when an object list has to
        /// open its listed objects.
        /// </summary>
        private static readonly string WMIRoot = @"root\WMI";
        /// <summary>
        /// Spaces of indentation per tree level; at Level 2, ToString prefixes 6 spaces.
        /// </summary>
        private static readonly int IndentSize = 3;

        /// <summary>
        /// Created on first use by MgrScope and reused for every BcdObject this element opens, one
        /// scope per element instance.
        /// </summary>
        private ManagementScope _MgrScope = null;
        /// <summary>
        /// Built lazily by SubElements, so reading SubElements or its Count never yields null.
        /// </summary>
        List<BCDDataElement> _SubElements = null;

        private ManagementScope MgrScope
        {
            get
            {
                if (_MgrScope == null)
                {
                    // Raw WMI query root
                    ConnectionOptions options = new ConnectionOptions();
                    // The connection used to open listed BCD objects asks for impersonation with
                    // privileges enabled.
                    options.Impersonation = ImpersonationLevel.Impersonate;
                    options.EnablePrivileges = true;
                    _MgrScope = new ManagementScope(WMIRoot, options);
                }
                return _MgrScope;
            }
        }

        /// <summary>
        /// Nesting depth; every child is built with level + 1, and ToString indents by Level *
        /// IndentSize.
        /// </summary>
        private int Level
        {
            get;
            set;
        }

        internal string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Holds the BcdObject, a WMI property value, a looked-up name or a name-mapped string
        /// array, depending on which constructor built the node; null keeps a childless node out of
        /// its parent's text.
        /// </summary>
        internal object Data
        {
            get;
            private set;
        }

        internal List<BCDDataElement> SubElements
        {
            get
            {
                if (_SubElements == null)
                {
                    _SubElements = new List<BCDDataElement>();
                }
                return _SubElements;
            }
        }

        protected object disposelock = new object();

        /// <summary>
        /// Node for a whole BCD object. Name starts as the object's id and is swapped for the
        /// GuidDict name when one exists. A description element then overrides it, so an entry with
        /// a description shows that text rather than its id.
        /// </summary>
        internal BCDDataElement(BcdObject bcdObject, int level)
        {
            Level = level;
            Data = bcdObject;

            // Fetch name for this Guid
            Name = bcdObject.Id;
            string bcdStoreName;
            if (BootConfigManager.GuidDict.TryGetValue(Name, out bcdStoreName))
            {
                Name = bcdStoreName;
            }

            // Enumerate subelements of bcdObject.
            ManagementBaseObject[] mgrObjects;
            bcdObject.EnumerateElements(out mgrObjects);

            // For each subelement, run another instance of BCDDataElement for it, named by the types
            // of this object's application, so an OS loader's element is not taken for the boot
            // manager's element of the same code.
            string context = BCDNameLookUp.ElementContext(bcdObject.Type);
            // When EnumerateElements yields no array, the node has no children and ToString prints
            // it on one line.
            if (mgrObjects != null)
            {
                foreach (ManagementBaseObject obj in mgrObjects)
                {
                    BCDDataElement element = new BCDDataElement(obj, level + 1, context);
                    // The check runs for each element, so if several carry this name the last one
                    // wins; a description element's Data is its string value.
                    if (element.Name == "BcdLibraryString_Description")
                    {
                        // If this subelement is BcdLibraryString_Description's...
                        Name = element.Data.ToString();
                    }
                    // Children keep WMI enumeration order, and the description element itself
                    // stays among them.
                    SubElements.Add(element);
                }
            }
        }

        /// <summary>
        /// Leaf for one property of a device object. GetKey is tried with the property name as the
        /// lookup field; on a reported match its replaced value becomes Data, otherwise the raw
        /// property value stays.
        /// </summary>
        internal BCDDataElement(ManagementBaseObject managementBaseObject, string field, int level)
        {
            Level = level;
            Name = field;
            Data = managementBaseObject.GetPropertyValue(field);

            object fieldKey = Data;
            if (BCDNameLookUp.Singleton.GetKey(ref fieldKey, field))
            {
                Data = fieldKey;
            }
        }

        /// <summary>
        /// Node for one element of a BCD object, handled by its WMI class name. Name comes from the
        /// element's Type looked up in the given context; GetKey's result is ignored, so whatever
        /// it leaves in typeKey is printed. A class outside the switch leaves Data null, which
        /// hides the node from its parent's text.
        /// </summary>
        internal BCDDataElement(ManagementBaseObject managementBaseObject, int level, string context)
        {
            Level = level;

            object typeKey = managementBaseObject.GetPropertyValue("Type");
            BCDNameLookUp.Singleton.GetKey(ref typeKey, context);
            Name = typeKey.ToString();

            string bcdStoreName;
            // Fetch data
            switch (managementBaseObject.ClassPath.ClassName)
            {
                case ("BcdDeviceElement"):
                    Data = managementBaseObject.GetPropertyValue("Device");
                    // The device object is split into three leaves, each printed as Name =
                    // "value".
                    SubElements.Add(new BCDDataElement(Data as ManagementBaseObject, "AdditionalOptions", level + 1));
                    SubElements.Add(new BCDDataElement(Data as ManagementBaseObject, "DeviceType", level + 1));
                    SubElements.Add(new BCDDataElement(Data as ManagementBaseObject, "Path", level + 1));
                    break;

                case ("BcdStringElement"):
                    Data = managementBaseObject.GetPropertyValue("String");
                    break;

                case ("BcdIntegerElement"):
                    Data = managementBaseObject.GetPropertyValue("Integer");

                    typeKey = Data;
                    // Integer values are looked up with the element's resolved name as the field,
                    // so the same number can map differently for different elements.
                    if (BCDNameLookUp.Singleton.GetKey(ref typeKey, Name))
                    {
                        Data = typeKey;
                    }
                    break;

                case ("BcdBooleanElement"):
                    Data = managementBaseObject.GetPropertyValue("Boolean");
                    break;

                case ("BcdObjectElement"):
                    Data = managementBaseObject.GetPropertyValue("Id");
                    // A single referenced object shows its GuidDict name when one is known,
                    // otherwise its id.
                    if (BootConfigManager.GuidDict.TryGetValue(Data.ToString(), out bcdStoreName))
                    {
                        Data = bcdStoreName;
                    }
                    break;

                case ("BcdObjectListElement"):
                    Data = managementBaseObject.GetPropertyValue("Ids");
                    string[] lists = Data as string[];

                    // These two lists are only relabelled, not expanded: each id becomes its
                    // GuidDict name or stays as is. For example, ids {id1, id2} with only id1
                    // known become {name1, id2}, printed inline by GetFormattedString(string[]).
                    if (string.Compare(Name, "BcdLibraryObjectList_InheritedObjects") == 0 ||
                        string.Compare(Name, "BcdLibraryObjectList_RecoverySequence") == 0)
                    {
                        // Just clean up the GUID to a GUID with a defined DefinedId (from BootConfigManager)
                        string[] guids = new string[lists.Length];
                        for (int i = 0; i < lists.Length; i++)
                        {
                            if (BootConfigManager.GuidDict.TryGetValue(lists[i], out bcdStoreName))
                            {
                                guids[i] = bcdStoreName;
                            }
                            else
                            {
                                guids[i] = lists[i];
                            }
                        }

                        Data = guids;
                    }
                    else
                    {
                        // Dump out each of the guids it has listed, if may have a sub-list of its own.
                        foreach (string guid in lists)
                        {
                            // Any other list opens each listed id as a BcdObject through this
                            // element's scope and expands it as a full child node. That node
                            // enumerates its own elements and lists, so expansion follows
                            // references as deep as the store goes.
                            BcdObject subObject = new BcdObject(MgrScope, guid, string.Empty);
                            SubElements.Add(new BCDDataElement(subObject, level + 1));
                        }
                    }
                    break;
            }
        }

        // Custom ToString() Methods

        private string GetFormattedString(string[] strs)
        {
            // Present an array of strings, concatenated with commas
            string output = string.Empty;
            // Only the two inline lists print their items; items a and b give Name = {a, b}, with
            // no separator after the last. Any other string array prints just Name.
            if (string.Compare(Name, "BcdLibraryObjectList_InheritedObjects") == 0 ||
                string.Compare(Name, "BcdLibraryObjectList_RecoverySequence") == 0)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat(@"{0} = ", Name);
                builder.Append("{");
                for (int i = 0; i < strs.Length; i++)
                {
                    builder.Append(strs[i]);
                    if (i != strs.Length - 1)
                    {
                        builder.Append(", ");
                    }
                }
                builder.Append("}");
                output = builder.ToString();
            }
            else
            {
                output = Name;
            }
            return output;
        }

        /// <summary>
        /// A raw WMI object prints only the name; its details appear through the child leaves.
        /// </summary>
        private string GetFormattedString(ManagementBaseObject managementBaseObject)
        {
            return Name;
        }

        private string GetFormattedString(BcdObject bcdObject)
        {
            return string.Format(@"{0} [Id = {1}]", Name, bcdObject.Id);
        }

        private string GetFormattedString(string data)
        {
            return string.Format(@"{0} = ""{1}""", Name, data);
        }

        /// <summary>
        /// Dispatch compares exact runtime types with ==, so a subclass of a listed type falls
        /// through to the ToString branch; null Data yields an empty string.
        /// </summary>
        private string GetFormattedString(object data)
        {
            if (data != null)
            {
                Type type = data.GetType();
                if (type == typeof(string[]))
                {
                    return GetFormattedString(data as string[]);
                }
                else if (type == typeof(ManagementBaseObject))
                {
                    return GetFormattedString(data as ManagementBaseObject);
                }
                else if (type == typeof(BcdObject))
                {
                    return GetFormattedString(data as BcdObject);
                }
                else
                {
                    return GetFormattedString(data.ToString());
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Renders this node on one line and, when it has children, adds a brace block at the same
        /// indent holding each child's text. For example, at Level 1 the braces get 3 spaces and
        /// the children, at Level 2, get 6.
        /// </summary>
        public override string ToString()
        {
            string indent = Level > 0 ?
                    string.Empty.PadLeft(Level * IndentSize) :
                    string.Empty;
            StringBuilder builder = new StringBuilder();

            // Each element...
            builder.Append(indent);

            // Append format of data.
            string formattedString = GetFormattedString(Data);
            builder.Append(formattedString);

            if (SubElements.Count > 0)
            {
                // Append sub elements if present
                builder.AppendLine();
                builder.Append(indent);
                builder.AppendLine("{");
                foreach (BCDDataElement subElement in SubElements)
                {
                    string output = subElement.ToString();
                    // A child whose text is only its indent (null Data, no children) is skipped
                    // rather than printed as a blank line.
                    if (!string.IsNullOrEmpty(output.Trim()))
                    {
                        builder.AppendLine(output);
                    }
                }
                builder.Append(indent);
                builder.Append("}");
            }
            return builder.ToString();
        }

        #region Member IDisposable

        ~BCDDataElement()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Under disposelock the body runs once per instance, since later calls see IsDisposed.
        /// Disposing a node disposes its whole subtree depth-first and then empties the list.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            lock (disposelock)
            {
                if (!IsDisposed)
                {
                    IsDisposed = true;

                    // Cleanup custom resources
                    Data = null;

                    // Cleanup references
                    if (_MgrScope != null)
                    {
                        _MgrScope = null;
                    }

                    // Dispose each element in list
                    foreach (BCDDataElement element in SubElements)
                    {
                        element.Dispose();
                    }
                    SubElements.Clear();
                }
            }
        }

        protected bool IsDisposed
        {
            get;
            private set;
        }

        #endregion
    }
}
