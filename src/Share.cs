using System.Security.AccessControl;
using System.Security.Principal;
namespace SpareLib.WindowsSharing
{
    /// <summary>
    /// A representation of a share - acts as an information provider to the outside world for network shares
    /// on the local machine.
    /// </summary>
    public struct Share
    {
        private string name;
        private string path;
        private AuthorizationRuleCollection ruleCollection;
        private bool properlyShared;
        private bool properlyAuthorized;
        /// <summary>
        /// Gets the network share name of this shared folder
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Gets the local path to a shared window folder
        /// </summary>
        public string LocalPath
        {
            get { return path; }
            set { path = value; }
        }

        /// <summary>
        /// Gets or sets the authorization rule collection that describes this share
        /// </summary>
        public AuthorizationRuleCollection RuleCollection
        {
            get { return ruleCollection; }
            set
            {
                // Both flags are cleared and recomputed on every assignment. A default Share
                // reports false for both until this setter runs.
                ruleCollection = value;
                properlyShared = false;
                properlyAuthorized = false;
                foreach (FileSystemAccessRule rule in ruleCollection)
                {
                    // Rules arrive as account names, so each is translated to a SID before the
                    // well-known identity checks. An account that cannot be translated back, such as
                    // an app-package account, is none of those identities and is skipped.
                    SecurityIdentifier sid;
                    try
                    {
                        sid = (SecurityIdentifier)rule.IdentityReference.Translate(typeof(SecurityIdentifier));
                    }
                    catch (IdentityNotMappedException)
                    {
                        continue;
                    }

                    //Is the security identity world (everyone), guest, or guest domain?
                    if (sid.IsWellKnown(WellKnownSidType.WorldSid) ||
                        sid.IsWellKnown(WellKnownSidType.BuiltinGuestsSid) ||
                        sid.IsWellKnown(WellKnownSidType.AccountGuestSid) ||
                        sid.IsWellKnown(WellKnownSidType.AccountDomainGuestsSid))
                    {
                        // Only a rule that allows these identities marks the share as shared.
                        if (rule.AccessControlType == AccessControlType.Allow)
                        {
                            properlyShared = true;
                            // ListDirectory and ReadData share the same bit value, so this tests
                            // that single read bit.
                            if ((rule.FileSystemRights & FileSystemRights.ListDirectory &
                                FileSystemRights.ReadData) > 0)
                            {
                                // Inheritance must be exactly container plus object. A rule that
                                // reaches only files or only subfolders does not count.
                                if (rule.InheritanceFlags == (InheritanceFlags.ContainerInherit |
                                    InheritanceFlags.ObjectInherit))
                                {
                                    properlyAuthorized = true;
                                }
                            
                            }
                        }
                    }

                }
            }
        }
        /// <summary>
        /// Determines whether or not this share is properly shared to the world - allows everyone who
        /// attempts to access it.
        /// </summary>
        /// <returns>A boolean indicating whether or not the directory is shared.</returns>
        public bool isProperlyShared()
        {
            return properlyShared;
        }

        /// <summary>
        /// Determines whether or not this share is promoting truly open file access.
        /// </summary>
        /// <returns>A boolean indicating whether or not the directory is open</returns>
        public bool isProperlyAuthorized()
        {
            return properlyAuthorized;
        }
    }
}
