/*
 * Checks Share's two verdicts, isProperlyShared and isProperlyAuthorized, against access rules
 * placed straight into RuleCollection, with no real share or folder involved. The theory builds
 * one rule for each row and reads it back as account names. The fact hands over a collection built
 * by hand that includes an unusual account.
 */
using System.Security.AccessControl;
using System.Security.Principal;
using SpareLib.WindowsSharing;
using Xunit;

namespace SpareLib.WindowsSharing.Tests
{
    /// <summary>
    /// Judging a share from its folder's access rules
    /// </summary>
    public class ShareTests
    {
        /// <summary>
        /// By these rows, only Everyone allowed ReadAndExecute on both child folders and files
        /// passes both checks. An Allow for Everyone or Guests with other rights or narrower
        /// inheritance passes only the sharing check. A Deny, or a rule for LocalSystem, passes
        /// neither.
        /// </summary>
        [Theory]
        [InlineData(WellKnownSidType.WorldSid, AccessControlType.Allow, FileSystemRights.ReadAndExecute,
            InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, true, true)]
        [InlineData(WellKnownSidType.WorldSid, AccessControlType.Deny, FileSystemRights.ReadAndExecute,
            InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, false, false)]
        [InlineData(WellKnownSidType.BuiltinGuestsSid, AccessControlType.Allow, FileSystemRights.Read,
            InheritanceFlags.ObjectInherit, true, false)]
        [InlineData(WellKnownSidType.WorldSid, AccessControlType.Allow, FileSystemRights.Write,
            InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, true, false)]
        [InlineData(WellKnownSidType.LocalSystemSid, AccessControlType.Allow, FileSystemRights.FullControl,
            InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, false, false)]
        public void RuleCollectionJudgesShare(WellKnownSidType identity, AccessControlType type,
            FileSystemRights rights, InheritanceFlags inheritance, bool shared, bool authorized)
        {
            DirectorySecurity security = new DirectorySecurity();
            // The domain SID is null, which these well-known identities accept because none of
            // them belongs to a domain.
            security.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(identity, null), rights,
                inheritance, PropagationFlags.None, type));

            Share share = new Share();
            // Explicit and inherited rules are both read, and each SID is translated into an
            // NTAccount, so the checks see account names.
            share.RuleCollection = security.GetAccessRules(true, true, typeof(NTAccount));

            Assert.Equal(shared, share.isProperlyShared());
            Assert.Equal(authorized, share.isProperlyAuthorized());
        }

        [Fact]
        public void RuleCollectionSkipsAccountsThatCannotBeTranslatedBack()
        {
            InheritanceFlags inheritance = InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit;
            NTAccount appPackages = new NTAccount(@"APPLICATION PACKAGE AUTHORITY\ALL APPLICATION PACKAGES");
            // The collection is filled directly rather than through DirectorySecurity, so the
            // package account reaches Share exactly as written; both checks must still pass beside
            // the Everyone rule.
            AuthorizationRuleCollection rules = new AuthorizationRuleCollection();
            rules.AddRule(new FileSystemAccessRule(appPackages, FileSystemRights.ReadAndExecute, inheritance,
                PropagationFlags.None, AccessControlType.Allow));
            rules.AddRule(new FileSystemAccessRule(new NTAccount("Everyone"), FileSystemRights.ReadAndExecute,
                inheritance, PropagationFlags.None, AccessControlType.Allow));

            Share share = new Share();
            share.RuleCollection = rules;

            Assert.True(share.isProperlyShared());
            Assert.True(share.isProperlyAuthorized());
        }
    }
}
