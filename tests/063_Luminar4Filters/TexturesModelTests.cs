/*
 * Tests the sky replacement textures model in a temporary folder laid out as program resources and
 * the app settings folder, both given by a mocked paths provider. Each test builds the model over
 * a local texture class that records the chosen file, mocks of the settings, analytics and
 * extensions, and the real file system. Adding a custom sky runs from the add tile's command to
 * the texture loader, which takes a file from a mocked dialog and copies it into Skies/Custom
 * under settings. The model then applies the copy to the texture, stores it in settings and
 * reports it to analytics. Membership skies count only for packs the extensions manager lists as
 * installed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Storages.Files;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Logics.Special;
using Common.Settings;
using Common.Web.Interfaces;
using Luminar.Filters.Models.Effects;
using Luminar4.Filters.Models.Textures;
using Luminar4.Filters.ViewModels.Textures;
using Moq;
using Xunit;

namespace Tests.Luminar4Filters
{
    /// <summary>
    /// The sky replacement filter's textures as its model finds, adds and chooses them: the skies
    /// installed with the program, the user's own in the settings folder, and the membership's.
    /// </summary>
    public class TexturesModelTests : IDisposable
    {
        /// <summary>
        /// A fresh root per test instance, deleted with its contents in Dispose.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("textures-tests").FullName;
        private readonly Mock<IPathsProvider> _paths = new Mock<IPathsProvider>();
        private readonly Mock<ICommonSettings> _settings = new Mock<ICommonSettings>();
        private readonly Mock<IAnalyticsSender> _analytics = new Mock<IAnalyticsSender>();
        private readonly Mock<IExtensionsManager> _extensions = new Mock<IExtensionsManager>();
        /// <summary>
        /// Shared by every model the test creates, so the asserts can read what the model applied.
        /// </summary>
        private readonly SkyTexture _texture = new SkyTexture();

        public TexturesModelTests()
        {
            // Only the two root folders are mocked; the resources provider derives the Skies
            // subfolders from them.
            _paths.Setup(x => x.ResourcesDirectoryName).Returns(Path.Combine(_root, "Program"));
            _paths.Setup(x => x.GetAppSettingsFolder()).Returns(Path.Combine(_root, "Settings"));
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        [Fact]
        public void CustomSky_Added_IsCopiedToTheCustomFolder_BecomesTheTexture_AndIsRemembered()
        {
            var model = CreateModel();
            var source = WriteFile(Path.Combine(_root, "Pictures", "Sunset.jpg"));
            // Where the loader should place the copy: the settings folder, then Skies/Custom, then
            // the original file name.
            var copy = Path.Combine(_root, "Settings", "Skies", "Custom", "Sunset.jpg");
            var dialog = new Mock<IDialog>();
            // The dialog reports OK with the source file chosen, whatever filter the loader
            // passes.
            dialog.Setup(x => x.ShowDialog()).Returns(true);
            dialog.Setup(x => x.FileName).Returns(source);
            var dialogCreator = new Mock<IDialogCreator>();
            dialogCreator.Setup(x => x.CreateLoadDialog(It.IsAny<string>())).Returns(dialog.Object);
            var pathValidator = new Mock<IPathValidator>();
            // The validator accepts only the expected copy path and hands the same path back
            // through its out argument; any other path gets Moq's default, false.
            pathValidator.Setup(x => x.ValidatePath(copy, out copy, false)).Returns(true);
            var loader = new TextureLoader(dialogCreator.Object, new SkyReplacementResourcesProvider(_paths.Object), pathValidator.Object);
            var addTile = new AddTextureViewModel(model, loader, true);
            ResourceInfo resource = null;
            // Captures the resource the tile reports, so its path, name and category can be
            // checked.
            addTile.NewTextureAdded += (added, _) => resource = added;

            addTile.AddTextureCommand.Execute();

            Assert.True(File.Exists(copy));
            // The name is the file name without its extension, and the category is Custom.
            Assert.Equal((copy, "Sunset", "Custom"), (resource.FilePath, resource.Name, resource.Category));
            Assert.Equal(copy, _texture.Value);
            // The local texture's UpdateTexture stored Category:Name, which proves the model
            // applied the added resource.
            Assert.Equal("Custom:Sunset", _texture.OptionalDataInfo);
            _settings.Verify(x => x.SetCustomSkyTexture(copy));
            _analytics.Verify(x => x.SendAnalyticsEvent(AnalyticsEventsEnum.OverlayLoad, "Sky Replacement"));
            // The new copy is now the only custom resource.
            Assert.Equal(new[] { copy }, model.GetCustomResources().Select(x => x.FilePath));
        }

        [Fact]
        public async Task CustomFolder_AChange_IsReportedOnce()
        {
            var model = CreateModel();
            WriteFile(Path.Combine(_root, "Settings", "Skies", "Custom", "a.png"));

            // The first check reports a.png as a change, and the second, with nothing new, reports
            // none, so the model remembers what it last saw.
            Assert.True(await model.CheckIsCustomItemsChangedAsync());
            Assert.False(await model.CheckIsCustomItemsChangedAsync());

            WriteFile(Path.Combine(_root, "Settings", "Skies", "Custom", "b.png"));

            // Adding b.png changes the folder, and the change is reported again.
            Assert.True(await model.CheckIsCustomItemsChangedAsync());
        }

        [Fact]
        public void Resources_AreListedByCategory_MembershipOnlyForInstalledPacks()
        {
            WriteFile(Path.Combine(_root, "Program", "Skies", "Blue Skies", "clear.jpg"));
            WriteFile(Path.Combine(_root, "Program", "Skies", "Sunsets", "red.png"));
            // A .txt file among the skies is not listed; only the images are.
            WriteFile(Path.Combine(_root, "Program", "Skies", "Sunsets", "notes.txt"));
            WriteFile(Path.Combine(_root, "Settings", "Skies", "Membership", "pack-1", "storm.jpg"));
            WriteFile(Path.Combine(_root, "Settings", "Skies", "Membership", "pack-2", "dawn.jpg"));
            // Maps a pack's display name to its folder; only pack-1 is installed, so dawn.jpg in
            // pack-2 is left out.
            _extensions.Setup(x => x.AssetsInstalledList).Returns(new Dictionary<string, string> { ["Pack one"] = "pack-1" });
            var model = CreateModel();

            var resources = model.GetResources().ToList();
            var membership = model.GetXMembershipResources().ToList();

            // Built-in skies are named by file name without extension and grouped by the name of
            // their folder.
            Assert.Equal(new[] { ("clear", "Blue Skies"), ("red", "Sunsets") }, resources.Select(x => (x.Name, x.Category)));
            Assert.Equal("storm", Assert.Single(membership).Name);
            Assert.True(membership[0].IsXMembership);
            // Nothing in this layout is purchased, so that list is empty.
            Assert.Empty(model.GetPurchasedResources());
        }

        /// <summary>
        /// Builds a model over the shared texture, the mocks and the real file system, so it reads
        /// the files the tests write.
        /// </summary>
        private SkyReplacementTexturesModel CreateModel()
        {
            return new SkyReplacementTexturesModel(_texture, _settings.Object, new SkyReplacementResourcesProvider(_paths.Object),
                _analytics.Object, _extensions.Object, new FileSystem());
        }

        /// <summary>
        /// Creates any missing folders first, then writes a new GUID as text, so every file gets
        /// different content.
        /// </summary>
        private static string WriteFile(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, Guid.NewGuid().ToString());
            return path;
        }

        /// <summary>
        /// The texture effect of the sky replacement filter as its texture model sees it.
        /// </summary>
        private class SkyTexture : ITextureDataModel
        {
            /// <summary>
            /// Raised after each UpdateTexture, so listeners see the new value.
            /// </summary>
            public event Action ValueChanged;

            public string Name => "Texture";
            public string ParamName => "Texture";
            public string EffectName => "MIPLSkyReplacementEffect";
            public string Value { get; private set; }
            public string OptionalDataInfo { get; private set; }

            public string GetParentFilterName() => "Sky Replacement";

            /// <summary>
            /// Records the resource's path as the value and Category:Name as the extra data;
            /// saveToHistory is not used.
            /// </summary>
            public void UpdateTexture(ResourceInfo resourceInfo, bool saveToHistory = true)
            {
                Value = resourceInfo.FilePath;
                OptionalDataInfo = $"{resourceInfo.Category}:{resourceInfo.Name}";
                ValueChanged?.Invoke();
            }
        }
    }
}
