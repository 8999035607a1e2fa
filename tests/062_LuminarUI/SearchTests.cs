using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Search.ViewModels;
using MiplWrapper;
using Moq;
using Prism.Events;
using Tests.LuminarDAMCore;
using Xunit;

namespace Tests.LuminarUI
{
    /// <summary>
    /// The smart search box over a catalogue made in the test: the search's engine is not here, so
    /// its answer is the test's own, and the extension is available only where the test says so.
    /// </summary>
    public class SearchTests : System.IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("search-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        private sealed class Main : MainContainer
        {
            public Main(CatalogueFixture catalogue) : base(Mock.Of<ILicenseChecker>(), Mock.Of<IPluginHelper>())
            {
                var container = new LuminarContainer(this, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null,
                    null, null, null, null, null, null);
                foreach (var (name, value) in new (string, object)[] { (nameof(LuminarContainer.NodeManager), catalogue.Nodes),
                             (nameof(LuminarContainer.Storage), catalogue.Storage), (nameof(LuminarContainer.ContainerEventManager), catalogue.Events) })
                {
                    typeof(LuminarContainer).GetProperty(name).SetValue(container, value);
                }
                Current = container;
            }
        }

        [Fact]
        public async Task ASearch_ShowsTheMatchingImagesInTheGallery_OnlyWhileTheExtensionIsAvailable()
        {
            var catalogue = await CatalogueFixture.OpenAsync(_root);
            var folder = catalogue.MakeFolder("Beach", "a.png", "b.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            var b = catalogue.Image(Path.Combine(folder, "b.png"));
            var engine = Mock.Of<ISmartSearchModel>(x => x.Search("sea") == new List<MiplSearchableImage> { new MiplSearchableImage { Id = b.Guid } });
            var extensions = new Mock<IExtensionsManager>();
            var search = new SearchViewModel(new SearchManager(new Main(catalogue)), engine, extensions.Object, null, new EventAggregator()) { SearchText = "sea" };
            Assert.False(search.SearchCommand.CanExecute());

            extensions.Setup(x => x.IsSmartSearchAvailable).Returns(true);
            Assert.True(search.SearchCommand.CanExecute());
            await search.SearchAsync();

            Assert.Equal("Search", catalogue.Nodes.CurrentNode.Title);
            Assert.Equal(new[] { b }, catalogue.Nodes.CurrentNode.Images.ToArray());
            catalogue.Dispose();
        }
    }
}
