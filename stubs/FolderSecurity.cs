// A stand-in for Windows' NTFS folder access rules, which Mono refuses off Windows. Declared in the
// library's namespace, these classes come before System.IO's of the same name. Each folder's rules
// are kept in memory for the life of the process, keyed by its full path.
using System.Collections.Generic;
using System.Security.AccessControl;

namespace SpareLib.WindowsSharing
{
    /// <summary>
    /// Folder routines, with access rules kept in memory
    /// </summary>
    internal static class Directory
    {
        /// <summary>
        /// The access section, as SDDL, last stored for each folder
        /// </summary>
        internal static Dictionary<string, string> accessRules = new Dictionary<string, string>();

        /// <summary>
        /// Determines whether the folder exists
        /// </summary>
        /// <param name="path">The folder</param>
        /// <returns>A boolean indicating whether the folder exists</returns>
        public static bool Exists(string path)
        {
            return System.IO.Directory.Exists(path);
        }

        /// <summary>
        /// Gets the rules last stored for a folder, none for a folder never set
        /// </summary>
        /// <param name="path">The folder</param>
        /// <param name="includeSections">The sections asked for; only the access section is kept</param>
        /// <returns>A new DirectorySecurity holding the folder's rules</returns>
        public static DirectorySecurity GetAccessControl(string path, AccessControlSections includeSections)
        {
            if (!Exists(path))
            {
                throw new System.IO.DirectoryNotFoundException("Could not find a part of the path '" + path + "'.");
            }
            DirectorySecurity security = new DirectorySecurity();
            string sddl;
            if (accessRules.TryGetValue(System.IO.Path.GetFullPath(path), out sddl))
            {
                security.SetSecurityDescriptorSddlForm(sddl, AccessControlSections.Access);
            }
            return security;
        }
    }

    /// <summary>
    /// A folder, with access rules kept in memory
    /// </summary>
    internal class DirectoryInfo
    {
        private System.IO.DirectoryInfo directory;

        /// <summary>
        /// Creates the folder object for a path
        /// </summary>
        /// <param name="path">The folder</param>
        public DirectoryInfo(string path)
        {
            directory = new System.IO.DirectoryInfo(path);
        }

        /// <summary>
        /// Gets whether the folder exists
        /// </summary>
        public bool Exists
        {
            get { return directory.Exists; }
        }

        /// <summary>
        /// Gets the folder's name
        /// </summary>
        public string Name
        {
            get { return directory.Name; }
        }

        /// <summary>
        /// Gets the folder's full path
        /// </summary>
        public string FullName
        {
            get { return directory.FullName; }
        }

        /// <summary>
        /// Gets the parent folder, null for a root
        /// </summary>
        public System.IO.DirectoryInfo Parent
        {
            get { return directory.Parent; }
        }

        /// <summary>
        /// Gets the folder's access rules
        /// </summary>
        /// <returns>A new DirectorySecurity holding the folder's rules</returns>
        public DirectorySecurity GetAccessControl()
        {
            return Directory.GetAccessControl(FullName, AccessControlSections.Access);
        }

        /// <summary>
        /// Stores the folder's access rules and their protection flag
        /// </summary>
        /// <param name="security">The rules to store</param>
        public void SetAccessControl(DirectorySecurity security)
        {
            Directory.accessRules[FullName] = security.GetSecurityDescriptorSddlForm(AccessControlSections.Access);
        }
    }
}
