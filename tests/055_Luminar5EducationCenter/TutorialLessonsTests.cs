/*
 * Checks that the education centre's lesson images are added to an open catalogue with their
 * lesson ids, and that this happens only while the tutorial service reports that an update is
 * needed. The test opens a catalogue fixture, stubs its tutorial service to return one scenario
 * for one of two images, and wraps the fixture in a LuminarContainer that AddTutorialImagesAsync
 * can read. It then checks the import, a second call that imports nothing, and that the id
 * survives closing and reopening.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar5.EducationCenter.Models;
using Moq;
using Tests.LuminarDAMCore;
using Xunit;

namespace Tests.EducationCenter
{
    /// <summary>
    /// The education centre's lessons come into the catalogue that opens, each with its lesson's id.
    /// (The copier reads the scenario file into hints placed at WPF points, so its copy is the
    /// tutorial service's answer here.)
    /// </summary>
    public class TutorialLessonsTests : IDisposable
    {
        /// <summary>
        /// CreateTempSubdirectory makes a unique folder, which Dispose deletes with everything
        /// under it.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("lessons-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        private sealed class Catalogue : LuminarContainer
        {
            /// <summary>
            /// Only the main container, node manager, database manager and catalogue paths are
            /// supplied; every other constructor argument is null.
            /// </summary>
            public Catalogue(CatalogueFixture catalogue)
                : base(new MainContainer(Mock.Of<ILicenseChecker>(), Mock.Of<IPluginHelper>()), null, null, null, null, null, null, null, null, null, null, null,
                    null, null, null, null, null, null, null, null, null, null, null, null, null)
            {
                NodeManager = catalogue.Nodes;
                // These two properties are set through reflection, while NodeManager is assigned
                // directly.
                typeof(LuminarContainer).GetProperty(nameof(DBManager)).SetValue(this, catalogue.DB);
                typeof(LuminarContainer).GetProperty(nameof(CatalogPathsProvider)).SetValue(this, catalogue.CatalogPaths);
            }
        }

        [Fact]
        public async Task Lessons_ComeIntoTheCatalogueWithTheirIds_WhileItHasThemNot()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            // Both files go into the folder, but the scenario below names only "Tutorial 1.png",
            // so "notes.png" is the control that must keep TutorialId 0.
            var lessons = catalogue.MakeFolder("Sample Images", "Tutorial 1.png", "notes.png");
            var lesson = Path.Combine(lessons, "Tutorial 1.png");
            catalogue.Tutorials.Setup(x => x.TutorialUpdateIsNeeded()).Returns(true);
            catalogue.Tutorials.Setup(x => x.GetTutorialFolder()).Returns(lessons);
            catalogue.Tutorials.Setup(x => x.CopyImagesToTutorialDirectory(catalogue.CatalogPaths))
                .Returns(new[] { new ScenarioInfo { Id = 4, ImageFile = lesson } });
            var container = new Catalogue(catalogue);

            var added = Assert.Single(await catalogue.Nodes.ImportForQuickEditsManager.AddTutorialImagesAsync(container));
            Assert.Equal((lesson, 4), (added.GetImagePath(), added.TutorialId));
            Assert.Equal(0, catalogue.Image(Path.Combine(lessons, "notes.png")).TutorialId);
            // The added image must also be the only member of the Tutorial smart filter shortcut.
            Assert.Equal(new[] { added }, catalogue.Shortcut(DefaultSmartFiltersEnum.Tutorial).Images);

            catalogue.Tutorials.Setup(x => x.TutorialUpdateIsNeeded()).Returns(false);
            // With no update needed the same call adds nothing, even though the folder is
            // unchanged.
            Assert.Empty(await catalogue.Nodes.ImportForQuickEditsManager.AddTutorialImagesAsync(container));
            await catalogue.CloseAsync();

            // Reopening from the same root reads back what CloseAsync saved, so the id is checked
            // as stored rather than in memory.
            var reopened = await CatalogueFixture.OpenAsync(_root);
            Assert.Equal(4, reopened.Image(lesson).TutorialId);
            reopened.Dispose();
        }
    }
}
