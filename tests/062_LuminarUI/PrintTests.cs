/*
 * Exercises the color profile service's import of custom ICC profiles in a temporary folder.
 * Profiles are written by hand with a minimal header, then imported, listed and compared by
 * content. A mocked paths provider reports the custom profiles folder as a subfolder of the test's
 * root, and Dispose deletes the whole tree.
 */
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net.Http;
using System.Text;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Luminar.UI.Services;
using Moq;
using Xunit;

namespace Tests.LuminarUI
{
    /// <summary>
    /// The print dialog's own ICC profiles: imported from a file, listed and compared.
    /// </summary>
    public class PrintTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance for each test, so each test gets its own root.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("print-tests").FullName;
        private readonly ColorProfileService _service;

        public PrintTests()
        {
            var paths = new Mock<IPathsProvider>();
            // Only the path is given; the second test shows the folder does not exist until an
            // import succeeds.
            paths.Setup(x => x.GetCustomIccProfilesFolderPath()).Returns(Path.Combine(_root, "Custom"));
            _service = new ColorProfileService(paths.Object, Mock.Of<IHttpClientFactory>(), Mock.Of<IApplicationInfo>());
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        [Fact]
        public void PrinterProfile_IsImportedOnceUnderItsContentHash_AndListed()
        {
            var source = WriteProfile("paper.icc", "prtr");

            var first = _service.TryImportProfile(source);
            // Same bytes under another name and extension: the stored file is named by its content
            // hash, so the second import returns the first path and only one file lands in Custom.
            var second = _service.TryImportProfile(WriteProfile("copy.icm", "prtr"));

            Assert.Equal(first.FilePath, second.FilePath);
            Assert.Single(Directory.GetFiles(Path.Combine(_root, "Custom")));
            Assert.Equal(first.FilePath, Assert.Single(_service.GetCustomProfiles()).FilePath);
            // Compares the source file with the stored copy by content, not by path.
            Assert.True(_service.IsSameProfile(source, first.FilePath));
        }

        [Fact]
        public void NoOutputProfile_IsNotImported()
        {
            // A scanner-class profile is refused as not an output profile, and a missing file
            // gives null rather than an exception.
            Assert.Null(_service.TryImportProfile(WriteProfile("scanner.icc", "scnr")));
            Assert.Null(_service.TryImportProfile(Path.Combine(_root, "missing.icc")));
            Assert.False(Directory.Exists(Path.Combine(_root, "Custom")));
            // Same device class but 140 against 132 bytes, so length and size field both differ
            // and the profiles compare unequal.
            Assert.False(_service.IsSameProfile(WriteProfile("a.icc", "prtr", 140), WriteProfile("b.icc", "prtr")));
        }

        /// <summary>
        /// Writes a zero-filled profile holding only the ICC header fields this test needs: the
        /// big-endian total size in bytes 0 to 3, the four-letter device class at byte 12 and the
        /// acsp signature at byte 36. With the default size, the first four bytes read 132.
        /// </summary>
        private string WriteProfile(string name, string deviceClass, int size = 132)
        {
            var bytes = new byte[size];
            BinaryPrimitives.WriteUInt32BigEndian(bytes, (uint)size);
            Encoding.ASCII.GetBytes(deviceClass).CopyTo(bytes, 12);
            Encoding.ASCII.GetBytes("acsp").CopyTo(bytes, 36);
            var path = Path.Combine(_root, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }
    }
}
