/*
 * Each test zips a source folder and hands the archive to the loader. The folder holds
 * config/config.json with an identifier and a name, plus one collection folder containing a
 * look.tpl directory. The deserializer mock returns a collection model only for a directory named
 * like that collection. So the model reaching the purchased category from the storage, and the
 * reporter, shows the unpacked collection folder was read.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Common.Files.FileSystem;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Dialogs;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.PurchasedTemplates;
using Luminar5.Core.Templates.Storages;
using Moq;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// A purchased collection installed from its archive: it lands in the purchased templates folder
    /// under its identifier and its collections join the purchased category; an archive whose
    /// identifier is no plain folder name is refused.
    /// </summary>
    public class PurchasedTemplatesLoaderTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("purchased-tests").FullName;
        private readonly Mock<ITemplatesDeserializer> _deserializer = new();
        private readonly Mock<INewTemplateStorage> _storage = new();
        private readonly Mock<INewTemplateCategoryModel> _category = new();
        private readonly Mock<ITemplateReporter> _reporter = new();
        private readonly UserCollectionPurchasedTemplatesLoader _loader;

        public PurchasedTemplatesLoaderTests()
        {
            var paths = new Mock<IPathsProvider>();
            // The Purchased folder is not created here; the refusal test lists it afterwards, so
            // it has to exist by then.
            paths.Setup(x => x.GetPurchasedTemplatesFolderPath()).Returns(Path.Combine(_root, "Purchased"));
            var settings = new Mock<IAppSettings>();
            settings.Setup(x => x.TemplateExtension).Returns(".tpl");
            _storage.Setup(x => x.GetPurchasedCategory()).Returns(_category.Object);
            var fileSystem = new FileSystem();
            _loader = new UserCollectionPurchasedTemplatesLoader(_deserializer.Object, _storage.Object, _reporter.Object,
                Mock.Of<ITemplateDialog>(), paths.Object, fileSystem, new ZipArchiver(fileSystem), settings.Object);
        }

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public async Task APurchasedCollectionIsInstalledAndJoinsThePurchasedCategory()
        {
            var identifier = Guid.NewGuid().ToString();
            var collection = Guid.NewGuid().ToString();
            var model = Mock.Of<INewTemplateCollectionModel>();
            // Only a directory whose name equals the collection's gets the model; any other yields
            // the loose mock's null.
            _deserializer.Setup(x => x.GetTemplateCollectionAsync(It.Is<IDirectoryInfo>(d => d.Name == collection), It.IsAny<int>()))
                .ReturnsAsync(model);

            await _loader.LoadPurchasedTemplateCollectionAsync(WriteArchive(identifier, collection));

            // The archive unpacks to Purchased/<identifier>/<collection>/look.tpl.
            Assert.True(Directory.Exists(Path.Combine(_root, "Purchased", identifier, collection, "look.tpl")));
            _category.Verify(x => x.AddChildren(It.Is<System.Collections.Generic.IEnumerable<INewTemplateCollectionModel>>(c => c.Single() == model)));
            _reporter.Verify(x => x.RaisePurchasedCategoryLoaded(It.Is<INewTemplateCollectionModel[]>(c => c.Single() == model)));
        }

        [Fact]
        public async Task AnArchiveWhoseIdentifierLeavesTheFolderIsRefused()
        {
            // The identifier ".." would resolve to the folder above Purchased, which is the test
            // root itself.
            await _loader.LoadPurchasedTemplateCollectionAsync(WriteArchive("..", Guid.NewGuid().ToString()));

            // Nothing may appear in Purchased, and the category must get no children.
            Assert.Empty(Directory.GetFileSystemEntries(Path.Combine(_root, "Purchased")));
            _category.Verify(x => x.AddChildren(It.IsAny<System.Collections.Generic.IEnumerable<INewTemplateCollectionModel>>()), Times.Never);
        }

        private string WriteArchive(string identifier, string collection)
        {
            var source = Path.Combine(_root, "source");
            Directory.CreateDirectory(Path.Combine(source, "config"));
            Directory.CreateDirectory(Path.Combine(source, collection, "look.tpl"));
            File.WriteAllText(Path.Combine(source, "config", "config.json"), $"{{\"identifier\":\"{identifier}\",\"name\":\"Pack\"}}");
            // The archive is written once per test; CreateFromDirectory throws if pack.zip already
            // exists.
            var archive = Path.Combine(_root, "pack.zip");
            ZipFile.CreateFromDirectory(source, archive);
            // The source is removed so that only the archive remains for the loader.
            Directory.Delete(source, true);
            return archive;
        }
    }
}
