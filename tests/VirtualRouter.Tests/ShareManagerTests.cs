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

        private static string NewFolder(string name = null)
        {
            string path = Path.Combine(Path.GetTempPath(), name ?? "share" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        [Fact]
        public void CreateShare_SharesTheFolderUnderItsNameAndRaisesShared()
        {
            string folder = NewFolder();
            int raised = 0;
            manager.AddShared((s, e) => raised++);

            string name = manager.CreateShare(folder);

            Assert.Equal(Path.GetFileName(folder), name);
            Assert.Equal(1, raised);
            manager.DeleteShare(name);
        }

        [Fact]
        public void GetShares_ListsNameAndPath()
        {
            string folder = NewFolder();
            string name = manager.CreateShare(folder);

            Assert.Contains(manager.GetShares(), s => s.Name == name && s.Path == folder);
            manager.DeleteShare(name);
        }

        [Fact]
        public void ValidatePath_TellsWhetherThePathIsShared()
        {
            string folder = NewFolder();
            Assert.False(manager.ValidatePath(folder));

            string name = manager.CreateShare(folder);
            Assert.True(manager.ValidatePath(folder));

            manager.DeleteShare(name);
            Assert.False(manager.ValidatePath(folder));
        }

        [Fact]
        public void DeleteShares_RemovesEachAndRaisesShared()
        {
            string first = manager.CreateShare(NewFolder()), second = manager.CreateShare(NewFolder());
            int raised = 0;
            manager.AddShared((s, e) => raised++);

            manager.DeleteShares(new[] { first, second });

            Assert.Equal(2, raised);
            Assert.DoesNotContain(manager.GetShares(), s => s.Name == first || s.Name == second);
        }

        [Fact]
        public void RemoveShared_StopsTheEvent()
        {
            int raised = 0;
            EventHandler handler = (s, e) => raised++;
            manager.AddShared(handler);
            manager.RemoveShared(handler);

            manager.DeleteShare(manager.CreateShare(NewFolder()));

            Assert.Equal(0, raised);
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
            string twin = NewFolder(name + ".twin");
            Exception refused = Assert.Throws<Exception>(() => manager.CreateShare(twin));
            Assert.Contains("2118", refused.Message);
            Assert.Contains("DuplicateShare", refused.Message);
            Assert.False(manager.ValidatePath(twin));
            manager.DeleteShare(name);
        }

        [Fact]
        public void DeleteShares_ThrowsWithTheErrorNameAndStopsAtTheFirstFailure()
        {
            Assert.Equal("NetNameNotFound", Assert.Throws<Exception>(() => manager.DeleteShare("unknown" + Guid.NewGuid().ToString("N"))).Message);

            string first = manager.CreateShare(NewFolder()), last = manager.CreateShare(NewFolder());

            Assert.Throws<Exception>(() => manager.DeleteShares(new[] { first, "unknown" + Guid.NewGuid().ToString("N"), last }));

            string[] left = manager.GetShares().Select(s => s.Name).ToArray();
            Assert.DoesNotContain(first, left);
            Assert.Contains(last, left);
            manager.DeleteShare(last);
        }
    }
}
