/*
 * Builds the template storage from real factories, one notifier and a TemplateTypeResolver over
 * mocked folder paths. A template's type therefore follows the configured folder its directory
 * lies in. The preset item mock returns items that echo the given name and uuid. Folder creates
 * <root>/<parent>/<guid>.tpl on disk, and each template is registered through CreateTemplate.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.PresetsList.Models.Interfaces;
using Common.Web.Interfaces;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.Deserializing.ResourceImages;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Interfaces;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Providers;
using Luminar5.Core.Templates.Storages;
using Moq;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// The template storage as the program fills it (its template factory and the type each folder
    /// gives): a user template saved into it is read back by its guid and leaves it with its folder
    /// when deleted; a template of the same guid from another folder takes a user template's place,
    /// but a purchased one stays.
    /// </summary>
    public class TemplateStorageTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("storage-tests").FullName;
        private readonly FileSystem _fileSystem = new();
        private readonly NewTemplateStorage _storage;

        public TemplateStorageTests()
        {
            var paths = new Mock<IPathsProvider>();
            paths.Setup(x => x.GetUserTemplatesFolderPath()).Returns(Path.Combine(_root, "User"));
            paths.Setup(x => x.GetPurchasedTemplatesFolderPath()).Returns(Path.Combine(_root, "Purchased"));
            paths.Setup(x => x.GetXMembershipTemplatesFolderPath()).Returns(Path.Combine(_root, "Membership"));
            paths.Setup(x => x.GetLegacyTemplatesFolderPath()).Returns(Path.Combine(_root, "Legacy"));
            paths.Setup(x => x.GetAIAssistantTemplatesFolderPath()).Returns(Path.Combine(_root, "Assistant"));
            var presets = new Mock<INewPresetItemModelFactory>();
            // Each created item reports back the name and uuid it was made with.
            presets.Setup(x => x.CreatePresetItem(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<IDirectoryInfo>()))
                .Returns<string, string, IDirectoryInfo>((name, uuid, _) => Mock.Of<INewPresetItemModel>(p => p.Name == name && p.Uuid == uuid));
            // The same notifier instance fills every notifier role below, so all the parts share
            // it.
            var notifier = new TemplateNotifier();
            var extensions = Mock.Of<IExtensionsManager>();
            var factory = new NewTemplateModelFactory(presets.Object, notifier, Mock.Of<ITemplateDialog>(), _fileSystem,
                Mock.Of<IRightPanelNavigationModel>(), new TemplateTypeResolver(paths.Object, _fileSystem), extensions, null,
                Mock.Of<ITemplateImageCreator>(), Mock.Of<IPresetPreviewComposerCreator>(), Mock.Of<IAssistantTemplateSelectionManager>());
            _storage = new NewTemplateStorage(new NewTemplateCategoryFactory(notifier), notifier,
                new NewTemplateCollectionFactory(Mock.Of<INavigationManager>()), factory, Mock.Of<ITemplateResourceImagesProvider>(),
                Mock.Of<IPresetsStorage>(), notifier, extensions);
        }

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public void AUserTemplateSavedIsReadBackByItsGuid_AndLeavesWithItsFolderWhenDeleted()
        {
            var guid = Guid.NewGuid().ToString();
            var folder = Folder("User", guid);

            _storage.CreateTemplate("Warm", guid, null, folder, 0);

            // Guid.ToString gives lower case, so finding the upper-cased guid shows the lookup
            // ignores case.
            var template = _storage.GetTemplateByGuid(guid.ToUpperInvariant());
            Assert.Equal("Warm", template.Name);
            // The folder lies under the User path, so the resolver gives User.
            Assert.Equal(TemplateType.User, template.TemplateType);
            Assert.Same(template, Assert.Single(_storage.GetAllTemplates()));

            Assert.True(template.TryDelete());
            // TryDelete removes the template's folder from disk as well as from the storage.
            Assert.False(Directory.Exists(folder.FullName));
            Assert.Null(_storage.GetTemplateByGuid(guid));
            Assert.Empty(_storage.GetAllTemplates());
        }

        [Fact]
        public void ATemplateFromAnotherFolderTakesAUserTemplatesPlace_ButNotAPurchasedOnes()
        {
            var user = Guid.NewGuid().ToString();
            var purchased = Guid.NewGuid().ToString();
            _storage.CreateTemplate("Mine", user, null, Folder("User", user), 0);
            // The folder sits one level deeper, in Purchased/pack, and is still typed Purchased.
            _storage.CreateTemplate("Bought", purchased, null, Folder(Path.Combine("Purchased", "pack"), purchased), 0);

            // Imported is none of the configured folders. With the same guid as the user template,
            // this one replaces it.
            _storage.CreateTemplate("Imported", user, null, Folder("Imported", user), 0);
            // Copies has the purchased template's guid, but the purchased template is kept.
            _storage.CreateTemplate("Copy", purchased, null, Folder("Copies", purchased), 0);

            Assert.Equal("Imported", _storage.GetTemplateByGuid(user).Name);
            var kept = _storage.GetTemplateByGuid(purchased);
            Assert.Equal("Bought", kept.Name);
            Assert.Equal(TemplateType.Purchased, kept.TemplateType);
        }

        /// <summary>
        /// For example, Folder("User", g) creates and returns &lt;root&gt;/User/&lt;g&gt;.tpl.
        /// </summary>
        private IDirectoryInfo Folder(string parent, string guid) =>
            _fileSystem.Directory.CreateDirectory(Path.Combine(_root, parent, guid + ".tpl"));
    }
}
