/*
 * Checks that user overlay tiles stop reacting once they are discarded. Each test runs with a
 * container that holds only a mocked license checker, swapped into the shared IOContainer for the
 * test's life and put back afterwards. Overlay models are real OverlayModel objects built by
 * reflection. Each test fires the composer storage's ComposerInit and the model's lock refresh by
 * hand, then counts the property-change notices that reach a tile.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Web.Licensing;
using Luminar5.Core.Overlays.Models;
using Luminar5.Core.Overlays.Serialization;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Factories;
using Moq;
using Unity;
using Xunit;

namespace Tests.Luminar5UI
{
    /// <summary>
    /// A user overlay tile follows the composer storage and its overlay model only until it is
    /// discarded: a category that is disposed, or that loses the overlay, lets go of its tiles.
    /// </summary>
    public class UserOverlayTests : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can put back whatever container was in place before this test.
        /// </summary>
        private readonly IUnityContainer _previous = IOContainer.Instance;
        private readonly Mock<IImageComposerStorage> _composers = new Mock<IImageComposerStorage>();

        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test gets its own
        /// container.
        /// </summary>
        public UserOverlayTests() =>
            IOContainer.Instance = new UnityContainer().RegisterInstance(Mock.Of<ILicenseChecker>());

        public void Dispose() => IOContainer.Instance = _previous;

        /// <summary>
        /// The real overlay model; it holds a WPF preview, so it is made without its constructor and
        /// given only the type and file that a tile reads. The action is its lock refresh.
        /// </summary>
        private static IOverlayModel UserOverlay(out Action refreshLocks)
        {
            var model = RuntimeHelpers.GetUninitializedObject(typeof(OverlayModel));
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // Sets the hidden backing fields of the Type and FileInfo auto-properties, since no
            // constructor ran to set them.
            typeof(OverlayModel).GetField("<Type>k__BackingField", flags).SetValue(model, OverlayType.User);
            typeof(OverlayModel).GetField("<FileInfo>k__BackingField", flags).SetValue(model, Mock.Of<IFileInfo>(x => x.Name == "mine.png"));
            // Binds the model's private lock-refresh handler to this object, so a test can call it
            // directly.
            refreshLocks = (Action)Delegate.CreateDelegate(typeof(Action), model, "ExtensionsManagerOnUpdateAssetsLocks");
            return (IOverlayModel)model;
        }

        /// <summary>
        /// Records only notices raised after this call.
        /// </summary>
        private static List<string> Notices(object tile)
        {
            var notices = new List<string>();
            ((System.ComponentModel.INotifyPropertyChanged)tile).PropertyChanged += (_, e) => notices.Add(e.PropertyName);
            return notices;
        }

        [Fact]
        public void A_disposed_user_overlay_tile_no_longer_hears_the_composer_or_its_model()
        {
            var tile = new OverlayViewModelsFactory().CreateOverlayViewModel(UserOverlay(out var refreshLocks), _composers.Object);
            var notices = Notices(tile);
            _composers.Raise(x => x.ComposerInit += null, false);
            refreshLocks();
            // The composer's init and the lock refresh each yield one IsEnable notice, which gives
            // the two expected here.
            Assert.Equal(new[] { "IsEnable", "IsEnable" }, notices);

            tile.Dispose();
            _composers.Raise(x => x.ComposerInit += null, false);
            refreshLocks();

            // After Dispose neither source adds a notice, so the count stays at the two from
            // before.
            Assert.Equal(2, notices.Count);
        }

        [Fact]
        public void A_category_lets_go_of_its_user_overlay_tiles_when_disposed_or_when_the_overlay_leaves_it()
        {
            var overlay = UserOverlay(out var refreshLocks);
            var removed = UserOverlay(out var refreshRemoved);
            var model = new Mock<IOverlayCategoryModel>();
            model.Setup(x => x.Children).Returns(new[] { overlay, removed });
            model.Setup(x => x.Packs).Returns(new[] { new OverlayPack(string.Empty, new[] { overlay }) });
            var category = new Category(model.Object, _composers.Object);
            // Three tiles: one for each child, plus one for the pack's copy of the first overlay.
            var tiles = category.Children.Concat(category.Packs.SelectMany(x => x.Children)).ToList();
            var notices = tiles.Select(Notices).ToList();
            var removedTile = tiles.OfType<BaseOverlayViewModel>().First(x => x.OverlayModel == removed);

            // Only the removed overlay's lock refresh is fired, so an empty list shows its tile
            // stopped listening on removal, before any dispose.
            model.Raise(x => x.ChildRemoved += null, removed);
            refreshRemoved();
            Assert.DoesNotContain(removedTile, category.Children);
            Assert.Empty(notices[tiles.IndexOf(removedTile)]);

            // After dispose, neither the composer's init nor the kept overlay's lock refresh
            // reaches any of the three tiles, the pack's copy included.
            category.Dispose();
            _composers.Raise(x => x.ComposerInit += null, false);
            refreshLocks();

            Assert.Equal(3, tiles.Count);
            Assert.All(notices, Assert.Empty);
        }

        [Fact]
        public void A_pack_category_keeps_its_own_packs_when_the_deserializer_reports_another_category()
        {
            IOverlayCategoryModel Model(OverlayType type, string pack) => Mock.Of<IOverlayCategoryModel>(x =>
                x.OverlayType == type && x.Children == new IOverlayModel[0] && x.Packs == new[] { new OverlayPack(pack, new IOverlayModel[0]) });
            var deserializer = new Mock<IOverlaysDeserializer>();
            // The by-pack view model is looked up by its full name and built with Activator, with
            // null as its fourth argument.
            var byPack = typeof(BaseOverlayCategoryViewModel).Assembly.GetType("Luminar5.UI.ViewModels.RightPanel.Overlays.UserOverlays.OverlayCategoryDetailsByPackViewModel");
            BaseOverlayCategoryViewModel View(IOverlayCategoryModel model) => (BaseOverlayCategoryViewModel)Activator.CreateInstance(byPack,
                model, new OverlayViewModelsFactory(), deserializer.Object, null, _composers.Object);
            var membership = View(Model(OverlayType.Collection, "membership"));
            var purchased = View(Model(OverlayType.Pack, "purchased"));

            // On one Purchased change, the Pack view takes its single pack titled bought, while
            // the Collection view keeps its own.
            deserializer.Raise(x => x.OverlaysChanged += null, Model(OverlayType.Purchased, "bought"), OverlayType.Purchased);

            Assert.Equal("membership", membership.Packs.Single().Title);
            Assert.Equal("bought", purchased.Packs.Single().Title);
        }

        /// <summary>
        /// Only forwards to the base constructor, with a fresh factory and the test's composer
        /// storage.
        /// </summary>
        private class Category : BaseOverlayCategoryViewModel
        {
            public Category(IOverlayCategoryModel model, IImageComposerStorage composers)
                : base(model, new OverlayViewModelsFactory(), null, composers)
            {
            }
        }
    }
}
