/*
 * Builds the real chain behind the presets panel: template and category factories, storage,
 * deserializer, saver and provider, on a temporary folder. Only the image composer, its storage
 * and the delete dialog are mocks whose calls the tests watch. The first test has a real engine
 * composer, resolved from a Unity container, write an edited image's settings as a preset. That
 * composer's PresetCreated event is passed on through the mocked composer storage. The new look is
 * then read back, applied, renamed, made a favourite and deleted. The second test starts the
 * provider, expects exactly one default category, collection and template, and checks that
 * selecting it applies its preset file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using Common.Core.Document;
using Common.Core.Interfaces;
using Common.Core.Presets;
using Common.Infrastructure.ApplicationEnvironment;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.PresetsList.Models;
using Common.PresetsList.Models.Interfaces;
using Common.Web.Interfaces;
using Luminar5.Core.Extensions;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Deserializing.Configs;
using Luminar5.Core.Templates.Deserializing.ResourceImages;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Interfaces;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Providers;
using Luminar5.Core.Templates.Serializing;
using Luminar5.Core.Templates.Storages;
using Luminar5.Core.Templates.UserTemplates;
using Moq;
using Tests.LuminarDAMCore;
using Unity;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// The looks as the presets panel makes and uses them, through the templates provider the
    /// program creates: Save as Preset has the engine's composer write the image's edits as a new
    /// user look, which is read back, applied, renamed, made a favourite and deleted; the built-in
    /// look that ships is put in the default templates folder at the first start and applied.
    /// </summary>
    public class UserTemplateTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance; Dispose removes it together with every template
        /// folder the provider wrote.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("user-template-tests").FullName;
        private readonly FileSystem _fileSystem = new();
        private readonly Mock<IImageComposer> _composer = new();
        private readonly Mock<IImageComposerStorage> _composers = new();
        private readonly Mock<ITemplateDialog> _dialog = new();
        private readonly TemplatesProvider _provider;

        public UserTemplateTests()
        {
            // Each kind of template folder maps to its own named subfolder of the root, so tests
            // can find what the provider writes.
            Func<string, string> Folder = name => Path.Combine(_root, name);
            // The collections folder and categories.json both sit inside the Default folder.
            var paths = Mock.Of<IPathsProvider>(x => x.GetUserTemplatesFolderPath() == Folder("User")
                && x.GetPurchasedTemplatesFolderPath() == Folder("Purchased") && x.GetXMembershipTemplatesFolderPath() == Folder("Membership")
                && x.GetLegacyTemplatesFolderPath() == Folder("Legacy") && x.GetAIAssistantTemplatesFolderPath() == Folder("Assistant")
                && x.GetTemplatesMarketplaceFolderPath() == Folder("Marketplace") && x.GetDefaultTemplatesFolderPath() == Folder("Default")
                && x.GetTemplatesCollectionsFolderPath() == Path.Combine(Folder("Default"), "Collections")
                && x.GetDefaultCategoriesConfigFilePath() == Path.Combine(Folder("Default"), "categories.json"));
            // The names the program gives its templates (054's processing settings: ".lmp").
            var settings = Mock.Of<IAppSettings>(x => x.TemplateExtension == ".lmpt" && x.DefaultPresetName == "preset.lmp" && x.PresetExtensionWithDot == ".lmp");
            // Whatever asks the composer storage for the current composer gets the mock, so preset
            // creation and ApplyWhitePreset calls can be intercepted.
            _composers.Setup(x => x.CurrentImageComposer).Returns(_composer.Object);
            // This one notifier is given to the template factory, the category factory and twice
            // to the storage, so all of them share it.
            var notifier = new TemplateNotifier();
            var extensions = Mock.Of<IExtensionsManager>();
            var images = Mock.Of<ITemplateResourceImagesProvider>();
            var factory = new NewTemplateModelFactory(new NewPresetItemModelFactory(_composers.Object, settings), notifier, _dialog.Object, _fileSystem,
                Mock.Of<IRightPanelNavigationModel>(), new TemplateTypeResolver(paths, _fileSystem), extensions, null,
                Mock.Of<ITemplateImageCreator>(), Mock.Of<IPresetPreviewComposerCreator>(), Mock.Of<IAssistantTemplateSelectionManager>());
            var storage = new NewTemplateStorage(new NewTemplateCategoryFactory(notifier), notifier,
                new NewTemplateCollectionFactory(Mock.Of<INavigationManager>()), factory, images,
                Mock.Of<IPresetsStorage>(), notifier, extensions);
            // The real TemplateConfigDeserializer is used here, so collection and category configs
            // are read from the files on disk.
            var deserializer = new TemplatesDeserializer(_fileSystem, settings, new TemplateConfigDeserializer(), images, storage);
            var saver = new TemplateSaver(Mock.Of<IPresetSaver>(), paths, _fileSystem, Mock.Of<ITemplateResourceImagesSaver>(), settings,
                Mock.Of<IDocumentStateReporter>(), Mock.Of<INavigationManager>(), storage, _composers.Object, deserializer);
            _provider = new TemplatesProvider(saver, deserializer, _fileSystem, paths, settings, storage, notifier, extensions);
        }

        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// Each test must apply its preset exactly once, at full amount 1 and from the given path.
        /// </summary>
        private void AppliedPresetIs(string presetPath) =>
            _composer.Verify(x => x.ApplyWhitePreset(It.Is<PresetSettings>(s => s.Path == presetPath && s.Amount == 1f), It.IsAny<IEnumerable<string>>()), Times.Once);

        [Fact]
        public async Task ASavedPreset_IsWrittenByTheComposer_ReadBack_Applied_Renamed_AndDeleted()
        {
            // The image open in the editor, through the engine stand-in, with one tool's value set.
            var image = Path.Combine(_root, "photo.png");
            // A 5 by 4 PNG on disk is the image the engine composer opens.
            CatalogueFixture.WritePng(image, 5, 4);
            var engine = new UnityContainer().RegisterMipl().Resolve<IComposerFactory>()
                .CreateComposer(image, _root, new StateSettings(_root, ""), "", Array.Empty<string>(), false, "guid");
            // The image has a single layer, and the edit is made on it.
            var layer = engine.GetLayersInfo().Single().Layer;
            // Exposure 0.5 is set on the DefaultEffects tool, so the written preset can be checked
            // for it below.
            layer.CreateEdit(new ToolDescription(new[] { "DefaultEffects" }, "RAW"));
            layer.SetCurrentEditEffectParameter("DefaultEffects", "Exposure", 0.5f, null);
            // When the saver asks the mocked composer for a preset, the request is passed to the
            // real engine, which writes the file.
            _composer.Setup(x => x.CreatePreset(It.IsAny<SavePresetSettings>())).Callback<SavePresetSettings>(engine.CreatePreset);
            var created = new TaskCompletionSource<PresetInfo>();
            // The engine's event is raised again on the composer storage mock so the provider's
            // handlers see it, and it also completes the task the test awaits.
            engine.PresetCreated += info => { _composers.Raise(x => x.PresetCreated += null, info); created.TrySetResult(info); };

            // Save as Preset, as the user collection then reads the new look from its folder; the
            // engine answers once the call has returned.
            _provider.CreateTemplate("My Preset");
            // The engine reports the preset after CreateTemplate has returned, so the test waits
            // at most five seconds; WaitAsync throws a TimeoutException if nothing arrives.
            var info = await created.Task.WaitAsync(TimeSpan.FromSeconds(5));
            // The folder reported by the engine is taken relative to the user templates folder.
            var folder = _fileSystem.DirectoryInfo.New(Path.Combine(_root, "User", info.Folder));
            var preset = Path.Combine(folder.FullName, "preset.lmp");
            // A plain text search on the preset JSON shows the exposure edit was saved.
            Assert.Contains("\"Exposure\":0.5", File.ReadAllText(preset));
            var template = await _provider.CreateUserTemplateModel(folder);
            // The model must be added to the storage before GetUserTemplates can return it.
            template.AddUserPresetToStorage();
            Assert.Equal(("My Preset", TemplateType.User), (template.Name, template.TemplateType));
            // The uuid from the engine and the template's Guid are compared ignoring case.
            Assert.Equal(info.Uuid, template.Guid, ignoreCase: true);
            Assert.Same(template, Assert.Single(_provider.GetUserTemplates()));

            // Select must report success and apply this look's preset file through the composer.
            Assert.True(template.Select());
            AppliedPresetIs(preset);

            try
            {
                Assert.True(new PresetsHandler(_fileSystem).RenamePreset(template.GetPresetSettings(), "Cool"));
                template.SetFavorite(true);
                // A fresh DirectoryInfo makes the model come from disk, so the new name and
                // favourite flag must have been saved there.
                var readBack = await _provider.CreateUserTemplateModel(_fileSystem.DirectoryInfo.New(folder.FullName));
                Assert.Equal("Cool", readBack.Name);
                Assert.True(readBack.IsFavorite);
            }
            finally
            {
                // The favourite flag is cleared in finally so it is reset even when an assertion
                // above fails.
                template.SetFavorite(false);
            }
            // Renaming a preset file that does not exist returns false.
            Assert.False(new PresetsHandler(_fileSystem).RenamePreset(new PresetSettings(Path.Combine(_root, "none.lmp"), _root, 1f), "Lost"));

            // Deleted from its context menu, once the user confirms.
            _dialog.Setup(x => x.DeleteDialog(It.IsAny<string>())).Returns(true);
            template.DeleteWithDialog(true);
            // After deletion the folder is gone from disk and the storage no longer lists the
            // template.
            Assert.False(folder.Exists);
            Assert.Empty(_provider.GetUserTemplates());
        }

        [Fact]
        public async Task TheBuiltInLook_IsPutInTheDefaultTemplatesAtTheFirstStart_AndApplied()
        {
            // On the first start, InitAsync puts the built-in look into the Default folder and
            // reads it back.
            await _provider.InitAsync();

            var category = Assert.Single(_provider.GetAllCategories());
            var collection = Assert.Single(category.Children);
            var template = Assert.Single(collection.Children);
            // One tuple checks category name, template name and template type together.
            Assert.Equal(("Essentials", "Natural", TemplateType.Default), (category.Name, template.Name, template.TemplateType));

            Assert.True(template.Select());
            // The applied file is the preset inside the built-in template's own folder.
            AppliedPresetIs(Path.Combine(template.Directory.FullName, "preset.lmp"));
        }
    }
}
