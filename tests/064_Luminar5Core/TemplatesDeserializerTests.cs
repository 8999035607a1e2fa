/*
 * Checks how the template deserializer turns preset text and template folders into calls on a
 * mocked template storage, working on real files under a temporary folder. A preset string becomes
 * a new folder holding the preset file, and the storage is asked to create the template from the
 * name and uuid in the JSON. Text that is not JSON returns null and never reaches the storage. A
 * collection folder is read with a mocked config deserializer, and only the subfolders whose
 * preset could be read are passed to the storage's collection creation.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces;
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Deserializing.Configs;
using Luminar5.Core.Templates.Deserializing.Configs.DataModels;
using Luminar5.Core.Templates.Deserializing.ResourceImages;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Storages;
using Moq;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// A look imported from its preset text: a template folder is made for it and the template is
    /// read back from it; a text that is no JSON gives no template. A collection read from its
    /// folder holds only the templates whose preset could be read.
    /// </summary>
    public class TemplatesDeserializerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own empty folder,
        /// which Dispose deletes recursively.
        /// </summary>
        private readonly string _root = Directory.CreateTempSubdirectory("templates-tests").FullName;
        private readonly Mock<INewTemplateStorage> _storage = new();
        private readonly Mock<ITemplateConfigDeserializer> _configs = new();
        private readonly TemplatesDeserializer _deserializer;

        public TemplatesDeserializerTests()
        {
            var settings = new Mock<IAppSettings>();
            // The assertions depend on these names: new folders must end in ".tpl" and hold a file
            // called "look.preset".
            settings.Setup(x => x.TemplateExtension).Returns(".tpl");
            settings.Setup(x => x.PresetExtensionWithDot).Returns(".preset");
            settings.Setup(x => x.DefaultPresetName).Returns("look.preset");
            // A real FileSystem is used, so folders and preset files are written to disk and can
            // be checked with System.IO afterwards.
            _deserializer = new TemplatesDeserializer(new FileSystem(), settings.Object, _configs.Object,
                Mock.Of<ITemplateResourceImagesProvider>(), _storage.Object);
        }

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public async Task APresetTextBecomesATemplateInItsOwnFolder()
        {
            // The name and uuid in this JSON are the exact strings the storage verify below
            // expects.
            await _deserializer.CreatePresetFromDataAsync("{\"name\":\"Warm\",\"uuid\":\"1234\"}", _root);

            // Assert.Single fails unless exactly one folder was created, and it returns that
            // folder's path for the checks that follow.
            var folder = Assert.Single(Directory.GetDirectories(_root));
            // The folder handed to the storage must be the one just created, and the last argument
            // must be exactly int.MaxValue.
            _storage.Verify(x => x.CreateTemplate("Warm", "1234", It.IsAny<LazyImageControl>(),
                It.Is<IDirectoryInfo>(d => d.FullName == folder), int.MaxValue));
            Assert.EndsWith(".tpl", folder);
            Assert.True(File.Exists(Path.Combine(folder, "look.preset")));
        }

        [Fact]
        public async Task APresetTextThatIsNoJsonGivesNoTemplate()
        {
            // The text breaks off after the first property, so parsing fails.
            var created = await _deserializer.CreatePresetFromDataAsync("{ name: ", _root);

            Assert.Null(created);
            // Times.Never with all-wildcard arguments confirms that no template of any kind was
            // created.
            _storage.Verify(x => x.CreateTemplate(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<LazyImageControl>(),
                It.IsAny<IDirectoryInfo>(), It.IsAny<int>()), Times.Never);
        }

        [Fact]
        public async Task ACollectionLeavesOutATemplateFolderWithoutPreset()
        {
            var folder = Directory.CreateDirectory(Path.Combine(_root, "Pack"));
            // This template folder gets no preset file, so it has nothing to be read from.
            Directory.CreateDirectory(Path.Combine(folder.FullName, "broken.tpl"));
            var good = Directory.CreateDirectory(Path.Combine(folder.FullName, "good.tpl"));
            File.WriteAllText(Path.Combine(good.FullName, "look.preset"), "{\"name\":\"Warm\",\"uuid\":\"1234\"}");
            // LINQ to Mocks gives a config whose Name is "Pack"; the same object must reach
            // CreateCollection.
            var config = Mock.Of<ICollectionConfig>(c => c.Name == "Pack");
            _configs.Setup(x => x.GetCollectionConfigAsync(It.IsAny<IDirectoryInfo>())).ReturnsAsync(config);
            var template = Mock.Of<INewTemplateModel>();
            // Only a call carrying the good preset's name and uuid returns the template; any other
            // call gets the loose mock's default null.
            _storage.Setup(x => x.CreateTemplate("Warm", "1234", It.IsAny<LazyImageControl>(), It.IsAny<IDirectoryInfo>(), It.IsAny<int>()))
                .Returns(template);

            await _deserializer.GetTemplateCollectionAsync(new FileSystem().DirectoryInfo.New(folder.FullName));

            // The list must contain exactly the one template, so the broken folder adds neither an
            // entry nor a null.
            _storage.Verify(x => x.CreateCollection(It.Is<List<INewTemplateModel>>(t => t.SequenceEqual(new[] { template })), It.IsAny<IDirectoryInfo>(),
                config, It.IsAny<LazyImageControl>(), It.IsAny<LazyImageControl>(), It.IsAny<int>()));
        }
    }
}
