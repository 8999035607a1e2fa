/*
 * Checks smart search end to end on a catalogue built in a temporary folder, and separately that
 * turning the option off stops indexing. The first test imports a folder and waits until every
 * cached image carries the current index version. It then runs the search view-model over a
 * SearchManager and a SmartSearchModel that share one aggregator and one extensions mock, so the
 * mock's availability flag decides whether the search command can run. The second test builds the
 * model inside its own global container, which holds only the command mediator container.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Events;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Search.ViewModels;
using Luminar5.UI.Models.Search;
using Moq;
using Prism.Events;
using Tests.LuminarDAMCore;
using Unity;
using Xunit;

namespace Tests.LuminarUI
{
    /// <summary>
    /// The smart search box over a catalogue made in the test, whose smart search indexes the images
    /// imported into it (the engine's stand-in knows an image by its file's and folder's names); the
    /// search runs only where the extension is available.
    /// </summary>
    public class SearchTests : System.IDisposable
    {
        /// <summary>
        /// Each test instance gets its own root, deleted with its contents in Dispose.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("search-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public async Task ASearch_FindsAnImportedImageByItsName_InTheCataloguesIndex_AndShowsItInTheGallery()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root, smartSearch: true);
            // Indexing is started before the import, so the wait below can end once the imported
            // images are indexed.
            catalogue.SmartSearch.StartSmartSearchInit();
            var folder = catalogue.MakeFolder("Trip", "sea.png", "forest.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            var sea = catalogue.Image(Path.Combine(folder, "sea.png"));
            // Polls until each cached image has been indexed at the engine's current version; a
            // search run any earlier could miss sea.png.
            await CatalogueFixture.WaitUntilAsync(() => catalogue.Storage.ImageCache.GetAll().All(x => x.SmartSearchIndexedVersion == catalogue.SmartSearch.SmartSearchVersion));
            var aggregator = new EventAggregator();
            var extensions = new Mock<IExtensionsManager>();
            // Settings come from the global container the fixture filled; the extensions mock
            // starts with IsSmartSearchAvailable at Moq's default, false.
            var smartSearch = new SmartSearchModel(IOContainer.Instance.Resolve<IDAMSettings>(), aggregator, extensions.Object, catalogue.Main);
            var search = new SearchViewModel(new SearchManager(catalogue.Main), smartSearch, extensions.Object, null, aggregator) { SearchText = "sea" };
            // Search text is set, but with the extension unavailable the command still can't run.
            Assert.False(search.SearchCommand.CanExecute());

            // CanExecute reads the flag each time it is asked, so setting up the mock now is
            // enough without rebuilding the view-model.
            extensions.Setup(x => x.IsSmartSearchAvailable).Returns(true);
            Assert.True(search.SearchCommand.CanExecute());
            await search.SearchAsync();

            // The search makes the current node a Search node holding only the match; forest.png
            // from the same folder is left out.
            Assert.Equal("Search", catalogue.Nodes.CurrentNode.Title);
            Assert.Equal(new[] { sea }, catalogue.Nodes.CurrentNode.Images.ToArray());
            catalogue.Dispose();
        }

        [Fact]
        public void TurningSmartSearchOff_WhileImagesWaitToBeIndexed_EndsTheIndexingRun()
        {
            // Replaces whatever global container an earlier test left with one that holds only the
            // DAM mediator container.
            IOContainer.Instance = new UnityContainer().RegisterInstance<IDAMCommandMediatorContainer>(new DAMCommandMediatorContainer());
            var aggregator = new EventAggregator();
            var smartSearch = new SmartSearchModel(Mock.Of<IDAMSettings>(x => x.SmartSearchEnabled), aggregator,
                Mock.Of<IExtensionsManager>(x => x.IsSmartSearchAvailable), new MainContainer(Mock.Of<ILicenseChecker>(), Mock.Of<IPluginHelper>()));
            // Adding an image while smart search is enabled and available starts an indexing run.
            smartSearch.AddImage(Mock.Of<IDAMImageModel>(x => x.Guid == "sea"));
            Assert.True(smartSearch.IsIndexing);

            // Publishing false on the aggregator the model subscribed to ends the run at once; the
            // next assert does not wait.
            aggregator.GetEvent<SmartSearchOptionChangedEvent>().Publish(false);

            Assert.False(smartSearch.IsIndexing);
            smartSearch.Dispose();
        }
    }
}
