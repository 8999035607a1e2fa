using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.PresetsList.Models;
using Common.PresetsList.Models.Interfaces;
using Common.Web.Interfaces;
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
using Moq;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// A user template made in the test, as the presets panel reads and uses it: selecting it
    /// applies its preset to the open image; renamed through the program's preset handler and
    /// made a favourite, it is read back under the new name and as a favourite.
    /// </summary>
    public class UserTemplateTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("user-template-tests").FullName;
        private readonly FileSystem _fileSystem = new();
        private readonly Mock<IImageComposer> _composer = new();

        public void Dispose() => Directory.Delete(_root, true);

        private Task<INewTemplateModel> ReadAsync(IDirectoryInfo folder)
        {
            var paths = Mock.Of<IPathsProvider>(x => x.GetUserTemplatesFolderPath() == Path.Combine(_root, "User")
                && x.GetPurchasedTemplatesFolderPath() == Path.Combine(_root, "Purchased") && x.GetXMembershipTemplatesFolderPath() == Path.Combine(_root, "Membership")
                && x.GetLegacyTemplatesFolderPath() == Path.Combine(_root, "Legacy") && x.GetAIAssistantTemplatesFolderPath() == Path.Combine(_root, "Assistant"));
            var settings = Mock.Of<IAppSettings>(x => x.TemplateExtension == ".tpl" && x.DefaultPresetName == "look.lmp" && x.PresetExtensionWithDot == ".lmp");
            var composers = Mock.Of<IImageComposerStorage>(x => x.CurrentImageComposer == _composer.Object);
            var notifier = new TemplateNotifier();
            var extensions = Mock.Of<IExtensionsManager>();
            var factory = new NewTemplateModelFactory(new NewPresetItemModelFactory(composers, settings), notifier, Mock.Of<ITemplateDialog>(), _fileSystem,
                Mock.Of<IRightPanelNavigationModel>(), new TemplateTypeResolver(paths, _fileSystem), extensions, null,
                Mock.Of<ITemplateImageCreator>(), Mock.Of<IPresetPreviewComposerCreator>(), Mock.Of<IAssistantTemplateSelectionManager>());
            var storage = new NewTemplateStorage(new NewTemplateCategoryFactory(notifier), notifier,
                new NewTemplateCollectionFactory(Mock.Of<INavigationManager>()), factory, Mock.Of<ITemplateResourceImagesProvider>(),
                Mock.Of<IPresetsStorage>(), notifier, extensions);
            var deserializer = new TemplatesDeserializer(_fileSystem, settings, Mock.Of<ITemplateConfigDeserializer>(),
                Mock.Of<ITemplateResourceImagesProvider>(), storage);
            return deserializer.GetUserTemplateAsync(folder).AsTask();
        }

        [Fact]
        public async Task AUserTemplate_IsApplied_AndKeepsItsNewNameAndFavourite()
        {
            var guid = Guid.NewGuid().ToString();
            var folder = _fileSystem.Directory.CreateDirectory(Path.Combine(_root, "User", guid + ".tpl"));
            var preset = Path.Combine(folder.FullName, "look.lmp");
            File.WriteAllText(preset, $"{{\"name\":\"Warm\",\"uuid\":\"{guid}\",\"edits\":[1]}}");
            var template = await ReadAsync(folder);
            Assert.Equal("Warm", template.Name);
            Assert.Equal(TemplateType.User, template.TemplateType);

            Assert.True(template.Select());
            Assert.True(template.IsSelected);
            _composer.Verify(x => x.ApplyWhitePreset(It.Is<PresetSettings>(s => s.Path == preset && s.Amount == 1f),
                It.IsAny<IEnumerable<string>>()), Times.Once);

            try
            {
                Assert.True(new PresetsHandler(_fileSystem).RenamePreset(template.GetPresetSettings(), "Cool"));
                template.SetFavorite(true);
                var readBack = await ReadAsync(folder);
                Assert.Equal("Cool", readBack.Name);
                Assert.True(readBack.IsFavorite);
                Assert.Contains("\"edits\"", File.ReadAllText(preset));
            }
            finally
            {
                template.SetFavorite(false);
            }
            Assert.False(new PresetsHandler(_fileSystem).RenamePreset(new PresetSettings(Path.Combine(_root, "none.lmp"), _root, 1f), "Lost"));
        }
    }
}
