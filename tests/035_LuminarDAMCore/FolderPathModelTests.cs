/*
 * Checks PathManager's volume lookup and the FolderPathModel and ImagePathModel built on it, using
 * a real temp directory and mocked database objects. A folder's stored path leaves out its volume
 * part, and the full path is rebuilt with it. After UpdatePath points the folder at a directory
 * that does not exist, RefreshDirectoryAccessibility turns IsAccessible false and raises
 * PathAccessibleChanged once.
 */
using System;
using System.IO;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Moq;
using Xunit;

namespace Tests.LuminarDAMCore
{
    public class FolderPathModelTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "folder-path-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Only subfolder a is created, never b, so the folder later moved to b is not accessible.
        /// </summary>
        public FolderPathModelTests() => Directory.CreateDirectory(Path.Combine(_root, "a"));

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public void Paths_AreKeptWithinTheirVolume_AndFollowAMove()
        {
            var pathManager = new PathManager(null, null, null);
            var first = Path.Combine(_root, "a");
            var volume = pathManager.GetVolumeModelForPath(first);
            // The record keeps id 7 and the path without its volume part. Key later pairs this id
            // with the full path.
            var dbPath = new DBPathWrapper { Id = 7, Path = volume.GetPathWithoutVolume(first) };
            var folder = new FolderPathModel(new Mock<IDBManager>().Object, pathManager, dbPath, volume);
            var image = new ImagePathModel(folder, new Mock<IDBImageWrapper>().SetupProperty(x => x.FileName, "x.jpg").Object);

            // The root and its subfolder are expected to resolve to the very same volume instance.
            Assert.Same(volume, pathManager.GetVolumeModelForPath(_root));
            Assert.Equal(Path.Combine(first, "x.jpg"), image.PathToFile);
            Assert.True(folder.IsAccessible);

            var changes = 0;
            folder.PathAccessibleChanged += _ => changes++;
            var second = Path.Combine(_root, "b");
            folder.UpdatePath(second);
            folder.RefreshDirectoryAccessibility();

            Assert.Equal(second, folder.FullPath);
            Assert.Equal((7L, second), folder.Key);
            Assert.False(folder.IsAccessible);
            // One event for the single change from accessible to not accessible.
            Assert.Equal(1, changes);
        }
    }
}
