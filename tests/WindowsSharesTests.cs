/*
 * Drives WindowsShares against the in-memory share table and folder rules, checking which shares
 * it lists, how it names and opens new ones, when it removes one, and how it fixes a share made
 * elsewhere. Each test builds real folders under its own temporary root and registers shares
 * through createShare or straight through the WMI class. It then reads them back with
 * getAllShares.
 */
using System;
using System.IO;
using System.Linq;
using System.Management;
using SpareLib.WindowsSharing;
using Xunit;

namespace SpareLib.WindowsSharing.Tests
{
    /// <summary>
    /// Listing, creating, removing and fixing shares. The share table is process-wide, so these tests
    /// stay in one class, which xunit does not run in parallel, each on folders and names of its own.
    /// </summary>
    public class WindowsSharesTests : IDisposable
    {
        /// <summary>
        /// xunit makes a new instance for each test, so every test gets a fresh root named by a new
        /// GUID.
        /// </summary>
        private string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public void Dispose()
        {
            // Deleting recursively removes all the test's folders, but entries left in the share
            // table still name them afterwards.
            Directory.Delete(root, true);
        }

        private string NewFolder(string relativePath)
        {
            return Directory.CreateDirectory(Path.Combine(root, relativePath)).FullName;
        }

        /// <summary>
        /// Shares a folder through Win32_Share.Create, as any WMI caller would
        /// </summary>
        private static void CreateThroughWmi(string name, string path)
        {
            // Creating a share this way skips createShare, so no access rules are stored for the
            // folder. The fix test relies on this to start from a share that is neither shared nor
            // authorized.
            ManagementClass shareClass = new ManagementClass(new ManagementPath("Win32_Share"));
            ManagementBaseObject createShareParams = shareClass.GetMethodParameters("Create");
            createShareParams["Name"] = name;
            createShareParams["Path"] = path;
            createShareParams["Type"] = 0x0;
            shareClass.InvokeMethod("Create", createShareParams, null);
        }

        private static Share Listed(string path)
        {
            // Passing true also lists hidden shares, as the first test shows. Single fails the
            // test unless exactly one share has the path.
            return WindowsShares.getAllShares(true).Single(share => share.LocalPath == path);
        }

        [Fact]
        public void GetAllSharesLeavesOutHiddenAndMissingFolders()
        {
            string shown = NewFolder("Shown");
            string hidden = NewFolder("Hidden");
            string gone = NewFolder("Gone");
            CreateThroughWmi("Shown", shown);
            CreateThroughWmi("Hidden$", hidden);
            CreateThroughWmi("Gone", gone);
            // The folder is deleted after its share is registered, so the table holds a share
            // whose path no longer exists.
            Directory.Delete(gone);

            Share[] visible = WindowsShares.getAllShares(false);
            Assert.Contains(visible, share => share.Name == "Shown" && share.LocalPath == shown);
            Assert.DoesNotContain(visible, share => share.LocalPath == hidden || share.LocalPath == gone);
            Assert.Equal("Hidden$", Listed(hidden).Name);
        }

        [Fact]
        public void CreateShareNamesItAfterTheFolderAndOpensIt()
        {
            string first = NewFolder(Path.Combine("A", "Docs"));
            string second = NewFolder(Path.Combine("B", "Docs"));

            Assert.True(WindowsShares.createShare(first));
            Assert.Equal("Docs", Listed(first).Name);
            Assert.True(Listed(first).isProperlyAuthorized());
            Assert.True(WindowsShares.createShare(second));
            // Both folders are named Docs, and the share table refuses a second name that matches
            // ignoring case, so the second share gets a number.
            Assert.Equal("Docs2", Listed(second).Name);
            Assert.False(WindowsShares.createShare(Path.Combine(root, "missing")));
        }

        [Fact]
        public void RemoveShareNeedsNameAndPathToMatch()
        {
            string kept = NewFolder("Kept");
            string removed = NewFolder("Removed");
            CreateThroughWmi("Kept", kept);
            CreateThroughWmi("Removed", removed);

            // The name matches, but the path belongs to the other share, so nothing is removed.
            WindowsShares.removeShare("Removed", kept);
            Assert.Equal("Removed", Listed(removed).Name);

            WindowsShares.removeShare("Removed", removed);
            Assert.DoesNotContain(WindowsShares.getAllShares(true), share => share.LocalPath == removed);
            Assert.Equal("Kept", Listed(kept).Name);
        }

        [Fact]
        public void FixShareOpensTheFolderToEveryone()
        {
            string folder = NewFolder("Fixed");
            CreateThroughWmi("Fixed", folder);
            Assert.False(Listed(folder).isProperlyShared());
            Assert.False(Listed(folder).isProperlyAuthorized());

            WindowsShares.fixShare(folder);
            Assert.True(Listed(folder).isProperlyShared());
            Assert.True(Listed(folder).isProperlyAuthorized());

            string missing = Path.Combine(root, "missing");
            // Fixing a missing folder must not create it.
            WindowsShares.fixShare(missing);
            Assert.False(Directory.Exists(missing));
        }
    }
}
