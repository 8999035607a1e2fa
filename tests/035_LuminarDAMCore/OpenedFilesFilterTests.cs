using System.IO;
using Common.Core.Enums;
using Luminar.DAM.Core.Models;
using Luminar4.Core.Providers;
using Xunit;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// The files given to the program to open: the images it can take pass, and a file that is
    /// not an image (or one on the black list) is an import error.
    /// </summary>
    public class OpenedFilesFilterTests
    {
        [Fact]
        public void AFileThatIsNotAnImage_IsAnImportError_AndTheImagesStillPass()
        {
            var root = Directory.CreateTempSubdirectory("opened-files-").FullName;
            try
            {
                var model = new FilePathsModel(new L4PathsProvider(root));
                var image = Path.Combine(root, "a.png");
                var blackListed = Path.Combine(root, "b.png");
                var text = Path.Combine(root, "notes.txt");
                CatalogueFixture.WritePng(image, 8, 8);
                CatalogueFixture.WritePng(blackListed, 8, 8);
                File.WriteAllText(text, "not an image");

                var (images, error) = model.GetFilteredImagePaths(new[] { image, text, Path.Combine(root, "missing.png") });
                Assert.Equal(new[] { image }, images.ConvertAll(x => x.FullName));
                Assert.Equal(ImportErrorType.NotSupported, error);
                Assert.Equal(ImportErrorType.NoError, model.GetFilteredImagePaths(new[] { image, blackListed }).Item2);

                model.AddFileToHash(blackListed);
                Assert.Equal(ImportErrorType.NotSupported, model.GetFilteredImagePaths(new[] { image, blackListed }).Item2);
                Assert.Equal(new[] { image }, model.GetFilteredImagePathsForPlugin(new[] { image, blackListed }));
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
