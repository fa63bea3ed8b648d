using System;
using System.IO;
using System.Management;
using System.Collections;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SpareLib.WindowsSharing
{
    /// <summary>
    /// A collection of routines that manage network share information
    /// </summary>
    public static class WindowsShares
    {
        /// <summary>
        /// Extracts share objects representing all of the network shares on the local machine.
        /// </summary>
        /// <returns>An array share objects representing the network shares</returns>
        public static Share[] getAllShares(bool includeHiddenShares)
        {
            // Builds the result from every Win32_Share instance, keeping only shares whose folder
            // exists on disk. Without includeHiddenShares, names ending in "$" (hidden
            // administrative shares) are left out.
            ManagementPath managementPath = new ManagementPath("Win32_Share");
            ManagementClass shareClass = new ManagementClass(managementPath);
            ManagementObjectCollection shareInstances = shareClass.GetInstances();
            Hashtable shareHash = new Hashtable();

            foreach (ManagementObject share in
                     shareInstances)
            {
                Share newShare =
                  new Share();

                newShare.Name = share["name"].ToString();
                newShare.LocalPath = share["path"].ToString();
                if (includeHiddenShares || !newShare.Name.EndsWith("$"))
                {
                    //Make sure the share is properly configured
                    if (Directory.Exists(newShare.LocalPath))
                    {
                        // Only the access section is read; owner and audit data are not needed for
                        // the rule checks.
                        DirectorySecurity directorySecurity =
                          Directory.GetAccessControl(newShare.LocalPath, AccessControlSections.Access);

                        // Takes both explicit and inherited rules, named as accounts.
                        // Share.RuleCollection turns these into SIDs to compute its flags.
                        newShare.RuleCollection = directorySecurity.GetAccessRules(true, true, typeof(NTAccount));
                        // Keys run 0, 1, 2… in insertion order, so Add never meets a duplicate
                        // key.
                        shareHash.Add(shareHash.Count, newShare);
                    }
                }
                share.Dispose();
            }
            shareInstances.Dispose();
            shareClass.Dispose();
            Share[] retValue = new Share[shareHash.Count];
            shareHash.Values.CopyTo(retValue, 0);
            return retValue;
        }

        /// <summary>
        /// Removes a network share from the local machine
        /// </summary>
        /// <param name="shareName">The name of the share</param>
        /// <param name="path">The path to the share</param>
        public static void removeShare(string shareName, string path)
        {
            ManagementPath managementPath = new ManagementPath("Win32_Share");
            ManagementClass shareClass = new ManagementClass(managementPath);
            ManagementObjectCollection shareInstances = shareClass.GetInstances();

            foreach (ManagementObject share in
                     shareInstances)
            {
                // Both the path and the name must match exactly, with case-sensitive string
                // comparison. Every matching share is deleted, and if none matches nothing
                // happens.
                if (share["path"].ToString().Equals(path) && share["name"].ToString().Equals(shareName))
                {
                    share.Delete();
                }
                share.Dispose();
            }
            shareInstances.Dispose();
            shareClass.Dispose();
        }

        /// <summary>
        /// Creates a new file share
        /// </summary>
        /// <param name="path">The local path to be shared</param>
        /// <returns>A boolean indicating whether or not the share was created</returns>
        public static bool createShare(string path)
        {
            DirectoryInfo shareDirectory = new DirectoryInfo(path);
            if (shareDirectory.Exists)
            {
                // Tries up to nine names. With folder "Docs" they are "Docs", then "Docs2" through
                // "Docs9". After nine failed tries it returns false.
                for (int i = 1; i < 10; i++)
                {
                    ManagementPath managementPath = new ManagementPath("Win32_Share");
                    ManagementClass shareClass = new ManagementClass(managementPath);
                    ManagementBaseObject createShareParams =
                      shareClass.GetMethodParameters("Create");

                    string shareName = string.Empty;

                    //This cycle tries to find a name for the new share
                    if (i == 1)
                    {
                        shareName = shareDirectory.Name;
                    }
                    else
                    {
                        shareName = shareDirectory.Name + i;
                    }

                    //Remove any invalid path characters from the share name
                    foreach (char removal in Path.GetInvalidFileNameChars())
                    {
                        // Characters not allowed in a file name are stripped, so a drive root such
                        // as "D:\" gives the name "D".
                        shareName = shareName.Replace(removal.ToString(), "");
                    }

                    createShareParams["Name"] = shareName;
                    createShareParams["Path"] = shareDirectory.FullName;
                    // Type 0 asks WMI for a disk drive share.
                    createShareParams["Type"] = 0x0;

                    // The Create return code is not read. Success is judged only by scanning the
                    // current shares below.
                    shareClass.InvokeMethod("Create", createShareParams, null).Dispose();
                    createShareParams.Dispose();
                    shareClass.Dispose();

                    //Confirm that the share was successfully created. If not, we will recreate it.
                    Share[] currentShares = getAllShares(false);
                    bool sharePresent = false;

                    foreach (Share verify in currentShares)
                    {
                        // Any non-hidden share whose path equals this folder counts as present,
                        // even one that existed before this call.
                        if (verify.LocalPath == shareDirectory.FullName)
                        {
                            sharePresent = true;
                        }
                    }

                    //If the share is gone, try again.
                    if (sharePresent)
                    {
                        bool isCDROM = false;
                        // Only a drive root has no parent. Its Name has the same "D:\" form as
                        // DriveInfo.Name, so the two can be compared directly.
                        if (shareDirectory.Parent == null)
                        {
                            DriveInfo[] drives = DriveInfo.GetDrives();
                            foreach (DriveInfo d in drives)
                            {
                                if (d.Name == shareDirectory.Name && d.DriveType == DriveType.CDRom)
                                {
                                    isCDROM = true;
                                }
                            }
                        }

                        // A CD drive root is still reported as shared, but it gets no added access
                        // rule.
                        if (!isCDROM)
                        {
                            fixShare(shareDirectory.FullName);
                        }
                        return true;
                    }

                }
            }
            return false;
        }


        /// <summary>
        /// Modifies the configuration of a specified folder so that it is shared to the world using the best
        /// possible configuration. While this means the folder may not be properly configured as a share
        /// (because sharing must be toggled through the Windows explorer interface), it will usually perform its
        /// duties to the network
        /// </summary>
        /// <param name="path">The file path to be shared</param>
        public static void fixShare(string path)
        {
            DirectoryInfo shareDirectory = new DirectoryInfo(path);

            if (shareDirectory.Exists)
            {
                DirectorySecurity directorySecurity = shareDirectory.GetAccessControl();

                // Turns inheritance from the parent back on. The second argument is ignored when
                // the first is false.
                directorySecurity.SetAccessRuleProtection(false, false);
                SecurityIdentifier worldIdentity = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

                // Everyone gets read and execute, passed down to files and subfolders. Existing
                // rules are kept.
                directorySecurity.AddAccessRule(new FileSystemAccessRule(worldIdentity, FileSystemRights.ReadAndExecute, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));

                shareDirectory.SetAccessControl(directorySecurity);
            }
        }
    }
}
