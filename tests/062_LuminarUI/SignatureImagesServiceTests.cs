/*
 * Checks the signature images service in a temporary folder laid out as the program resources and
 * the app settings folders, both reported by a mocked paths provider. Built-in signatures are read
 * from Signatures under resources, including its subfolders. A user's file is copied into
 * Signatures/Custom under settings and listed after the built-in ones. Unsupported or missing
 * files give null, and the custom folder is not created.
 */
using System;
using System.IO;
using System.Linq;
using Common.Infrastructure.ApplicationEnvironment;
using Luminar.UI.Services;
using Moq;
using Xunit;

namespace Tests.LuminarUI
{
    /// <summary>
    /// The signature images of the export and print dialogs: the built-in ones and those the user adds.
    /// </summary>
    public class SignatureImagesServiceTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("signature-tests").FullName;
        private readonly SignatureImagesService _service;

        public SignatureImagesServiceTests()
        {
            var paths = new Mock<IPathsProvider>();
            paths.Setup(x => x.ResourcesDirectoryName).Returns(Path.Combine(_root, "Program"));
            paths.Setup(x => x.GetAppSettingsFolder()).Returns(Path.Combine(_root, "Settings"));
            _service = new SignatureImagesService(paths.Object);
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        [Fact]
        public void UserSignature_IsCopiedToTheCustomFolder_AndListedAfterTheBuiltInOnes()
        {
            // Written before a.png and one level deeper, which shows the listing follows name, not
            // write order or depth.
            WriteFile(Path.Combine(_root, "Program", "Signatures", "Logos", "b.png"));
            WriteFile(Path.Combine(_root, "Program", "Signatures", "a.png"));
            var source = WriteFile(Path.Combine(_root, "Pictures", "Mine.PNG"));

            var saved = _service.SaveCustomSignature(source);

            // The copy keeps the source's file name, upper-case extension included.
            var copy = Path.Combine(_root, "Settings", "Signatures", "Custom", "Mine.PNG");
            Assert.Equal(copy, saved.FilePath);
            Assert.Equal("Custom", saved.Category);
            Assert.True(File.Exists(copy));
            // Names drop the extension; the built-in ones come first, then the custom one.
            Assert.Equal(new[] { "a", "b", "Mine" }, _service.GetSignatures().Select(x => x.Name));
        }

        [Fact]
        public void MissingOrUnsupportedFile_IsNotSaved()
        {
            // An existing .txt file is refused for its extension.
            var text = WriteFile(Path.Combine(_root, "Pictures", "notes.txt"));

            Assert.Null(_service.SaveCustomSignature(text));
            Assert.Null(_service.SaveCustomSignature(Path.Combine(_root, "Pictures", "gone.png")));
            // Neither refused call creates the custom folder.
            Assert.False(Directory.Exists(_service.GetCustomSignaturesFolderPath()));
            Assert.Empty(_service.GetCustomSignatures());
        }

        /// <summary>
        /// Creates any missing parent folders and writes a one-byte file.
        /// </summary>
        private static string WriteFile(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[] { 1 });
            return path;
        }
    }
}
