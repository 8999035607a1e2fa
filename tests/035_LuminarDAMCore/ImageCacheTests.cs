/*
 * Exercises the storage's image cache with mocked image models built over real DBImageWrapper
 * records. It covers adding by guid with duplicates refused, finding a lost image again from a
 * moved file by its name and size, looking up by path regardless of case, and removing by path
 * link or by clearing the storage.
 */
using System;
using System.IO;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Storages;
using Moq;
using Xunit;

namespace Tests.LuminarDAMCore
{
    public class ImageCacheTests : IDisposable
    {
        private readonly string _root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cache-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// The guid, record, lost flag and path are kept in agreement because the cache reads them
        /// through different members.
        /// </summary>
        private static IDAMImageModel Image(string guid, string path, long size, bool isLost)
        {
            var record = new DBImageWrapper { Guid = guid, FileName = Path.GetFileName(path), FileSize = size };
            record.UserAttributes.IsLost = isLost;
            var image = new Mock<IDAMImageModel>();
            image.Setup(x => x.Guid).Returns(guid);
            image.Setup(x => x.DBImage).Returns(record);
            image.Setup(x => x.IsLost).Returns(isLost);
            image.Setup(x => x.GetImagePath()).Returns(path);
            return image.Object;
        }

        [Fact]
        public void MovedFile_IsFoundAgain_ByItsNameAndSize()
        {
            var moved = Path.Combine(_root, "b", "a.jpg");
            Directory.CreateDirectory(Path.GetDirectoryName(moved));
            // Seven bytes match the size recorded for the lost image.
            File.WriteAllBytes(moved, new byte[7]);
            var storage = new DAMStorage();
            var lost = Image("1", Path.Combine(_root, "a", "a.jpg"), 7, true);
            var other = Image("2", Path.Combine(_root, "a", "c.jpg"), 7, false);
            Assert.True(storage.ImageCache.TryAdd(lost));
            Assert.True(storage.ImageCache.TryAdd(other));
            // A second add of the same guid is refused.
            Assert.False(storage.ImageCache.TryAdd(lost));

            // The moved file has the lost image's name and size, so it matches; rewriting it with
            // eight bytes breaks the size match.
            Assert.True(storage.ImageCache.TryGetLostImageByFileInfo(new FileInfo(moved), out var found));
            Assert.Same(lost, found);
            File.WriteAllBytes(moved, new byte[8]);
            Assert.False(storage.ImageCache.TryGetLostImageByFileInfo(new FileInfo(moved), out _));

            // C.JPG differs from other's c.jpg only in case and does not exist on disk, yet it is
            // found, so this lookup goes by path and ignores case.
            Assert.True(storage.ImageCache.TryGetImageByFileInfo(new FileInfo(Path.Combine(_root, "a", "C.JPG")), out var byPath));
            Assert.Same(other, byPath);
            // Removing by path link also drops other from the guid lookup, and ClearCache empties
            // what remains.
            storage.ImageCache.RemoveImagesByPathLink(new[] { other });
            Assert.False(storage.ImageCache.TryGetImageModelByGuid("2", out _));
            storage.ClearCache();
            Assert.False(storage.ImageCache.TryGetImageModelByGuid("1", out _));
        }
    }
}
