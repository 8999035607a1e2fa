/*
 * Checks HdrMergeModel.GetPathesError against images imported into a temporary catalogue. An empty
 * string means the list is accepted. Otherwise the message names the first rule broken: an empty
 * list, a count over the given limit, more than three brackets, a size differing from the first
 * image, or a file gone from disk. The model is built with only null dependencies, so this check
 * uses none of them.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Luminar.DAM.Core.Extensions.Modules;
using Xunit;
using DefaultSmartFiltersEnum = Luminar.DAM.Core.Enums.DefaultSmartFiltersEnum;

namespace Tests.LuminarDAMCore
{
    /// <summary>
    /// The HDR merge's checks of the catalogue images it is given, before the engine merges them.
    /// </summary>
    public class HdrMergeModelTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder; Dispose deletes it together with the catalogue.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("hdr-merge-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public async Task Brackets_AreCheckedForCountSizeAndMissingFiles()
        {
            using var catalogue = await CatalogueFixture.OpenAsync(_root);
            var folder = catalogue.MakeFolder("Brackets", "a.png", "b.png", "c.png", "d.png");
            // wide.png is written with explicit dimensions so that it differs from the other
            // images, for the size check below.
            CatalogueFixture.WritePng(Path.Combine(folder, "wide.png"), 96, 64);
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            // Waiting for five images in All Photos ensures the import has finished before Image
            // looks the files up.
            await CatalogueFixture.WaitUntilAsync(() => catalogue.Shortcut(DefaultSmartFiltersEnum.AllPhotos).GetImagesCount() == 5);
            var images = new[] { "a.png", "b.png", "c.png", "d.png", "wide.png" }.Select(name => catalogue.Image(Path.Combine(folder, name))).ToList();
            var model = new HdrMergeModel(null, null, null, null, null, null, null, null, null, null, null, null);

            Assert.Equal(string.Empty, model.GetPathesError(images.Take(3).ToList(), 1000));
            // A single image passes like three; only an empty list is an error.
            Assert.Equal(string.Empty, model.GetPathesError(images.Take(1).ToList(), 1000));
            Assert.Equal("No files to open.", model.GetPathesError(images.Take(0).ToList(), 1000));
            // The second argument is a count limit and is checked before the three-bracket rule:
            // three images with a limit of 2 give the count message.
            Assert.Equal("No more than 2 images can be used at a time.", model.GetPathesError(images.Take(3).ToList(), 2));
            // The licence is not held here: more than three brackets are refused.
            Assert.StartsWith("Aurora HDR Express can not merge more than 3 brackets.", model.GetPathesError(images.Take(4).ToList(), 1000));
            // Skip(2) gives c, d and wide, three images, so the count rules pass and the size of
            // wide against the first image fails; the expected text holds a literal backslash and
            // n, not a line break.
            Assert.StartsWith("Error\\nFirst image is", model.GetPathesError(images.Skip(2).ToList(), 1000));

            // b.png is deleted after import, so the catalogue still lists it and only the file
            // check on disk can catch it, by name.
            File.Delete(Path.Combine(folder, "b.png"));
            Assert.Equal("The file b.png is missing or was moved.", model.GetPathesError(images.Take(3).ToList(), 1000));
        }
    }
}
