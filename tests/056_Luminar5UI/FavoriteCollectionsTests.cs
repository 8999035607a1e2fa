/*
 * Checks that the favourite template collections view model follows the store's notifications. It
 * loads one favourite from a mocked provider, then raises a change and a deletion on a mocked
 * notifier and checks its Children. The mocked factory wraps each model in a view model that
 * points back to it, so every row can be traced to its model.
 */
using System.Linq;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Models.UserTemplates;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Factories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Moq;
using Xunit;

namespace Tests.Luminar5UI
{
    /// <summary>
    /// The favourite collections list follows the store: a favourite collection loaded again takes
    /// its row, and deleting the collection takes the row away.
    /// </summary>
    public class FavoriteCollectionsTests
    {
        [Fact]
        public void A_favourite_collection_loaded_again_replaces_its_row_and_deleting_it_removes_the_row()
        {
            var loaded = Mock.Of<INewTemplateCollectionModel>(x => x.Guid == "warm" && x.IsFavorite);
            // A different object from loaded that shares only Guid and IsFavorite, so replacing
            // the row cannot rely on reference equality.
            var reloaded = Mock.Of<INewTemplateCollectionModel>(x => x.Guid == "warm" && x.IsFavorite);
            var factory = new Mock<ITemplatesViewModelsFactory>();
            factory.Setup(x => x.CreateTemplateGroup(It.IsAny<INewTemplateCollectionModel>()))
                .Returns((INewTemplateCollectionModel model) => Mock.Of<ITemplateCollectionViewModel>(x => x.TemplateCollectionModel == model));
            var notifier = new Mock<ITemplateNotifier>();
            var favourites = new FavoriteTemplateCollectionsViewModel(
                Mock.Of<ITemplatesProvider>(x => x.GetFavoriteTemplateCollections() == new[] { loaded }), factory.Object, notifier.Object);

            notifier.Raise(x => x.TemplateCollectionsItemChanged += null, reloaded);
            // Still a single row, now holding the reloaded model.
            Assert.Same(reloaded, favourites.Children.Single().TemplateCollectionModel);

            // The delete passes the old object while the row holds the reloaded one, and the row
            // is still removed, so removal is not by reference either.
            notifier.Raise(x => x.TemplateCollectionDeleted += null, loaded);
            Assert.Empty(favourites.Children);
        }
    }
}
