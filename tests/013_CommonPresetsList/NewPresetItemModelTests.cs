/*
 * Checks that a preset item built by NewPresetItemModelFactory applies the preset file in its
 * folder to whichever image composer is current. The preset file is written beforehand with the
 * extension taken from the app settings, and its full path is what the composer is expected to
 * receive, together with the folder and the amount. ApplyTemplate reports false while storage has
 * no current composer and true once one is set up.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Common.PresetsList.Models;
using Moq;
using Xunit;

namespace Tests.CommonPresetsList
{
    public class NewPresetItemModelTests
    {
        [Fact]
        public void ApplyTemplate_AppliesTheFoldersPresetFileToTheOpenImage_AndFailsWithNoImageOpen()
        {
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            try
            {
                var presetFile = Path.Combine(folder.FullName, "look.lmp");
                File.WriteAllText(presetFile, "{}");
                var composer = new Mock<IImageComposer>();
                var storage = new Mock<IImageComposerStorage>();
                var factory = new NewPresetItemModelFactory(storage.Object, Mock.Of<IAppSettings>(x => x.PresetExtensionWithDot == ".lmp"));
                using var preset = factory.CreatePresetItem("Look", "uuid-1", new FileSystem().DirectoryInfo.New(folder.FullName));

                // CurrentImageComposer is not set up yet, so the loose mock returns null for it
                // and the apply reports failure.
                Assert.False(preset.ApplyTemplate(1f));

                storage.SetupGet(x => x.CurrentImageComposer).Returns(composer.Object);
                Assert.True(preset.ApplyTemplate(0.5f));
                composer.Verify(x => x.ApplyWhitePreset(
                    It.Is<PresetSettings>(s => s.Path == presetFile && s.DirectoryName == folder.FullName && s.Amount == 0.5f),
                    It.IsAny<IEnumerable<string>>()), Times.Once);
            }
            finally
            {
                // Deleting recursively in finally removes the temp folder and its preset file even
                // when an assertion fails.
                folder.Delete(true);
            }
        }
    }
}
