/*
 * Exercises ShareManager on real folders under the temp directory. xUnit builds a new instance for
 * each test, so each test starts with a fresh manager and one Shared handler that counts raises in
 * raised. The counts show that each successful create or delete raises Shared once and that
 * refused calls raise nothing. The assertions also pin the exact error messages CreateShare and
 * DeleteShares throw.
 */
using System;
using System.IO;
using System.Linq;
using NetworkShares;
using Xunit;

namespace VirtualRouter.Tests
{
    public class ShareManagerTests
    {
        private readonly ShareManager manager = new ShareManager();
        private int raised;

        public ShareManagerTests() => manager.AddShared((s, e) => raised++);

        /// <summary>
        /// The default name is "share" plus a 32-digit hex GUID, so runs do not collide; a given
        /// name creates exactly that folder.
        /// </summary>
        private static string NewFolder(string name = null) =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), name ?? "share" + Guid.NewGuid().ToString("N"))).FullName;

        [Fact]
        public void CreateShare_SharesTheFolderUnderItsNameAndRaisesShared()
        {
            string folder = NewFolder();

            // The share name is the folder's last path segment.
            Assert.Equal(Path.GetFileName(folder), manager.CreateShare(folder));
            Assert.Equal(1, raised);
        }

        [Fact]
        public void GetShares_ListsNameAndPath()
        {
            string folder = NewFolder();
            string name = manager.CreateShare(folder);

            Assert.Contains(manager.GetShares(), s => s.Name == name && s.Path == folder);
        }

        [Fact]
        public void ValidatePath_TellsWhetherThePathIsShared()
        {
            string folder = NewFolder();
            Assert.False(manager.ValidatePath(folder));

            manager.CreateShare(folder);
            Assert.True(manager.ValidatePath(folder));
        }

        [Fact]
        public void DeleteShares_RemovesEachAndRaisesShared()
        {
            string first = manager.CreateShare(NewFolder()), second = manager.CreateShare(NewFolder());

            manager.DeleteShares(new[] { first, second });

            // Four raises: two creates and two deletes.
            Assert.Equal(4, raised);
            Assert.DoesNotContain(manager.GetShares(), s => s.Name == first || s.Name == second);
        }

        [Fact]
        public void RemoveShared_StopsTheEvent()
        {
            EventHandler handler = (s, e) => raised += 10;
            manager.AddShared(handler);
            manager.RemoveShared(handler);

            manager.CreateShare(NewFolder());

            // Only the constructor's counter fired; the removed handler would have made it 11.
            Assert.Equal(1, raised);
        }

        [Fact]
        public void CreateShare_RefusesMissingAndSharedFoldersAndReportsTheServiceRefusal()
        {
            string missing = Path.Combine(Path.GetTempPath(), "missing" + Guid.NewGuid().ToString("N"));
            Assert.Equal("目录不存在", Assert.Throws<Exception>(() => manager.CreateShare(missing)).Message);

            string folder = NewFolder();
            string name = manager.CreateShare(folder);
            Assert.Equal("路径已被共享", Assert.Throws<Exception>(() => manager.CreateShare(folder)).Message);

            // Another folder whose share name is the same: the service refuses it.
            string message = Assert.Throws<Exception>(() => manager.CreateShare(NewFolder(name + ".twin"))).Message;
            // The message carries both the number and the name that NetError pairs as
            // DuplicateShare = 2118.
            Assert.Contains("2118", message);
            Assert.Contains("DuplicateShare", message);
            // Only the first create raised Shared, because the three refused calls raised nothing.
            Assert.Equal(1, raised);
        }

        [Fact]
        public void DeleteShares_ThrowsWithTheErrorNameAndStopsAtTheFirstFailure()
        {
            string first = manager.CreateShare(NewFolder()), last = manager.CreateShare(NewFolder());

            Exception error = Assert.Throws<Exception>(() => manager.DeleteShares(new[] { first, "unknown", last }));

            // Unlike the CreateShare refusal, this message is the bare error name with no number.
            Assert.Equal("NetNameNotFound", error.Message);
            string[] left = manager.GetShares().Select(s => s.Name).ToArray();
            // first was deleted before "unknown" failed, and last was never reached.
            Assert.DoesNotContain(first, left);
            Assert.Contains(last, left);
        }
    }
}
