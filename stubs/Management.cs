// A stand-in for WMI's Win32_Share provider, which does not run off Windows. It keeps one table of
// shares in memory for the life of the process, and holds only the members that the library calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace System.Management
{
    /// <summary>
    /// The path of a WMI class. Only Win32_Share is served, so the path is not read.
    /// </summary>
    public class ManagementPath
    {
        /// <summary>
        /// Creates a path to the named class
        /// </summary>
        /// <param name="path">The class name, such as "Win32_Share"</param>
        public ManagementPath(string path)
        {
        }
    }

    /// <summary>
    /// Named properties, whose names are not case-sensitive as in WMI; a component, so it can be disposed
    /// </summary>
    public class ManagementBaseObject : Component
    {
        private Dictionary<string, object> properties =
          new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Gets or sets a property by name
        /// </summary>
        /// <param name="propertyName">The property name, in any case</param>
        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
            set { properties[propertyName] = value; }
        }
    }

    /// <summary>
    /// One share in the table
    /// </summary>
    public class ManagementObject : ManagementBaseObject
    {
        /// <summary>
        /// Takes this share out of the table
        /// </summary>
        public void Delete()
        {
            ManagementClass.shares.Remove(this);
        }
    }

    /// <summary>
    /// The Win32_Share class: its instances and its Create method
    /// </summary>
    public class ManagementClass : ManagementObject
    {
        internal static List<ManagementObject> shares = new List<ManagementObject>();

        /// <summary>
        /// Binds to the class at the given path
        /// </summary>
        /// <param name="path">The class path</param>
        public ManagementClass(ManagementPath path)
        {
        }

        /// <summary>
        /// Gets a snapshot of the current shares, so that a caller may delete while it enumerates
        /// </summary>
        /// <returns>The shares</returns>
        public ManagementObjectCollection GetInstances()
        {
            return new ManagementObjectCollection(shares.ToArray());
        }

        /// <summary>
        /// Gets an empty set of in-parameters for a method
        /// </summary>
        /// <param name="methodName">The method name</param>
        /// <returns>The parameters to fill</returns>
        public ManagementBaseObject GetMethodParameters(string methodName)
        {
            return new ManagementBaseObject();
        }

        /// <summary>
        /// Runs Create: checks the name and path and adds the share, answering with "ReturnValue"
        /// 0 on success, 9 for an empty name, 22 for a duplicate name and 24 for a missing folder.
        /// </summary>
        /// <param name="methodName">The method name</param>
        /// <param name="inParameters">Name, Path and Type</param>
        /// <param name="options">Unused</param>
        /// <returns>The out-parameters</returns>
        public ManagementBaseObject InvokeMethod(string methodName, ManagementBaseObject inParameters,
            InvokeMethodOptions options)
        {
            string name = (string)inParameters["Name"];
            uint returnValue = 0;
            if (string.IsNullOrEmpty(name))
            {
                returnValue = 9;
            }
            else if (shares.Exists(share => string.Equals((string)share["Name"], name,
                StringComparison.OrdinalIgnoreCase)))
            {
                returnValue = 22;
            }
            else if (!Directory.Exists((string)inParameters["Path"]))
            {
                returnValue = 24;
            }
            else
            {
                ManagementObject share = new ManagementObject();
                share["Name"] = name;
                share["Path"] = inParameters["Path"];
                share["Type"] = inParameters["Type"];
                shares.Add(share);
            }
            ManagementBaseObject outParameters = new ManagementBaseObject();
            outParameters["ReturnValue"] = returnValue;
            return outParameters;
        }
    }

    /// <summary>
    /// The instances that GetInstances found; a component, so it can be disposed
    /// </summary>
    public class ManagementObjectCollection : Component, IEnumerable
    {
        private ManagementObject[] instances;

        internal ManagementObjectCollection(ManagementObject[] instances)
        {
            this.instances = instances;
        }

        /// <summary>
        /// Gets an enumerator over the instances
        /// </summary>
        /// <returns>The enumerator</returns>
        public IEnumerator GetEnumerator()
        {
            return instances.GetEnumerator();
        }
    }

    /// <summary>
    /// Options of a method call; none are read
    /// </summary>
    public class InvokeMethodOptions
    {
    }
}
