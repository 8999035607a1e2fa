/*
 * Tests how the selected template storage follows selections and deletions raised on a
 * TemplateNotifier, and how the active template model heads the selected template and saves it.
 * The first two tests build the storage over mocks and drive it only through the notifier. The
 * templates are Moq mocks with a real stored IsSelected property, so the storage's writes can be
 * read back. The third test joins a real saver, deserializer and provider over the real file
 * system in a temporary folder. There the mocked composer writes a preset folder and raises
 * PresetCreated, and the mocked new template storage builds the template read back from that
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Threading.Tasks;
using Common.Core.Document;
using Common.Core.Presets;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Images;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Common.Web.Interfaces;
using Common.Localizer.Helpers;
using Luminar5.Core.Templates;
using Luminar5.Core.Templates.ActiveTemplate;
using Luminar5.Core.Templates.Deserializing;
using Luminar5.Core.Templates.Deserializing.Configs;
using Luminar5.Core.Templates.Deserializing.ResourceImages;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Serializing;
using Luminar5.Core.Templates.Storages;
using Luminar5.Core.Templates.UserTemplates;
using Moq;
using Prism.Events;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// A template selected through the notifier becomes the selected template of the storage that
    /// the active template card reads: it is marked selected, and an edited one is headed with its
    /// name and the "edited" mark; a second selection deselects the first, and deleting the
    /// selected template deselects it and tells the listeners. Saving the selected
    /// template as new has the composer write the edits as a preset into a user template folder;
    /// the template read back from it takes the current picture, joins the stored templates and is
    /// selected.
    /// </summary>
    public class ActiveTemplateTests
    {
        [Fact]
        public async Task ASelectedEditedTemplate_IsHeadedAsEdited_AndGivesWayToTheNext()
        {
            // The storage subscribes to this notifier, and raising on it is how a template gets
            // selected.
            var notifier = new TemplateNotifier();
            var events = new EventAggregator();
            var storage = new SelectedTemplateStorage(Mock.Of<IDocumentStateReporter>(), Mock.Of<ITemplatesProvider>(),
                events, Mock.Of<INewTemplateModelFactory>(), Mock.Of<ITemplateImageCreator>(), notifier);
            // The model reads the selected template from this storage, so its header follows the
            // notifier.
            var model = new ActiveTemplateModel(events, storage, Mock.Of<ITemplatesCreator>(), Mock.Of<ITemplateImageCreator>());
            var first = Template("Sunset", true);
            var second = Template("Mist", false);

            notifier.RaiseSelectionChanged(first.Object);
            Assert.True(first.Object.IsSelected);
            // GetIsChangedAsync returns true for this template, so the header is its name followed
            // by the edited mark, localized through Translate.
            Assert.Equal($"Sunset ({"edited".Translate()})", await model.GetHeaderNameAsync());

            notifier.RaiseSelectionChanged(second.Object);
            // Selecting the second template clears the first one's flag, so at most one template
            // is marked selected.
            Assert.False(first.Object.IsSelected);
            Assert.Same(second.Object, storage.GetSelectedTemplate());
            // An unedited template is headed by its bare name.
            Assert.Equal("Mist", await model.GetHeaderNameAsync());
        }

        [Fact]
        public void DeletingTheSelectedTemplate_DeselectsIt_AndTellsTheListeners()
        {
            var notifier = new TemplateNotifier();
            var storage = new SelectedTemplateStorage(Mock.Of<IDocumentStateReporter>(), Mock.Of<ITemplatesProvider>(),
                new EventAggregator(), Mock.Of<INewTemplateModelFactory>(), Mock.Of<ITemplateImageCreator>(), notifier);
            var template = Template("Sunset", false);
            notifier.RaiseSelectionChanged(template.Object);
            var changes = new List<TemplateChangedEventArgs>();
            // Subscribed after the selection, so only the change caused by the deletion is
            // captured.
            storage.SelectedTemplateChanged += changes.Add;

            notifier.RaiseDeleted(template.Object);

            Assert.Null(storage.GetSelectedTemplate());
            Assert.False(template.Object.IsSelected);
            var change = Assert.Single(changes);
            Assert.Same(template.Object, change.OldTemplate);
            // The single event names the deleted template as old and null as new.
            Assert.Null(change.NewTemplate);
        }

        [Fact]
        public async Task SavingTheSelectedTemplateAsNew_StoresTheTemplateTheComposerWrote()
        {
            var root = Directory.CreateTempSubdirectory("active-template-tests").FullName;
            var userFolder = Path.Combine(root, "User");
            var paths = new Mock<IPathsProvider>();
            paths.Setup(x => x.GetUserTemplatesFolderPath()).Returns(userFolder);
            var settings = new Mock<IAppSettings>();
            // The composer callback below writes a folder and a preset file whose names match
            // these settings.
            settings.Setup(x => x.TemplateExtension).Returns(".tpl");
            settings.Setup(x => x.DefaultPresetName).Returns("look.preset");
            var composers = new Mock<IImageComposerStorage>();
            var composer = new Mock<IImageComposer>();
            composers.Setup(x => x.CurrentImageComposer).Returns(composer.Object);
            // Writes a new.tpl folder into the preset's target folder, with a look.preset file
            // holding the preset's name and the uuid 42. It then raises PresetCreated on the
            // composer storage with the same name, uuid and folder.
            composer.Setup(x => x.CreatePreset(It.IsAny<SavePresetSettings>())).Callback<SavePresetSettings>(preset =>
            {
                var folder = Directory.CreateDirectory(Path.Combine(preset.FolderPath, "new.tpl"));
                File.WriteAllText(Path.Combine(folder.FullName, "look.preset"), $"{{\"name\":\"{preset.Name}\",\"uuid\":\"42\"}}");
                composers.Raise(x => x.PresetCreated += null, new PresetInfo(preset.Name, "42", "new.tpl", 1));
            });
            var storage = new Mock<INewTemplateStorage>();
            var created = Template("Mine", false);
            // Select returns true, so the saved template counts as selected.
            created.Setup(t => t.Select()).Returns(true);
            // SetImage makes LazyImage return the image it was given, so the test can check which
            // picture the new template took.
            created.Setup(t => t.SetImage(It.IsAny<LazyImageControl>()))
                .Callback<LazyImageControl>(image => created.Setup(t => t.LazyImage).Returns(image));
            // Matches only the name Mine and the uuid 42, the values the composer callback wrote;
            // the returned template remembers the folder it was made from.
            storage.Setup(x => x.CreateTemplate("Mine", "42", It.IsAny<LazyImageControl>(), It.IsAny<IDirectoryInfo>(), It.IsAny<int>()))
                .Returns<string, string, LazyImageControl, IDirectoryInfo, int>((_, _, _, folder, _) =>
                {
                    created.Setup(t => t.Directory).Returns(folder);
                    return created.Object;
                });
            var images = new Mock<ITemplateResourceImagesProvider>();
            // The same mock also serves as the image saver, so the deserializer and the saver work
            // with one object.
            var imageSaver = images.As<ITemplateResourceImagesSaver>();
            var fileSystem = new FileSystem();
            // The saver and the provider share this deserializer, the file system and the new
            // template storage, so the folder the composer writes is read back into that same
            // storage.
            var deserializer = new TemplatesDeserializer(fileSystem, settings.Object, Mock.Of<ITemplateConfigDeserializer>(), images.Object, storage.Object);
            var saver = new TemplateSaver(Mock.Of<IPresetSaver>(), paths.Object, fileSystem, imageSaver.Object,
                settings.Object, Mock.Of<IDocumentStateReporter>(), Mock.Of<INavigationManager>(), storage.Object, composers.Object, deserializer);
            var provider = new TemplatesProvider(saver, deserializer, fileSystem, paths.Object, settings.Object, storage.Object,
                Mock.Of<ITemplateReporter>(), Mock.Of<IExtensionsManager>());
            // Its loader yields null; only the instance matters, because the test checks that this
            // exact picture reaches the new template.
            var picture = new LazyImageControl(() => Task.FromResult<IImageControl>(null));
            var creator = new Mock<ITemplateImageCreator>();
            creator.Setup(x => x.GetTemplateImageFromCurrentDocumentAsync()).ReturnsAsync(picture);
            var notifier = new TemplateNotifier();
            var events = new EventAggregator();
            // Unlike the first test, this storage gets the real provider and the picture creator,
            // so a save can read the folder and attach the current picture.
            var model = new ActiveTemplateModel(events, new SelectedTemplateStorage(Mock.Of<IDocumentStateReporter>(),
                provider, events, Mock.Of<INewTemplateModelFactory>(), creator.Object, notifier), provider, creator.Object);
            // An edited template is selected first, so there is a selected template to save as
            // new.
            notifier.RaiseSelectionChanged(Template("Sunset", true).Object);
            try
            {
                // True means the whole chain succeeded: compose, read back, attach the picture and
                // select.
                Assert.True(await model.SaveCurrentTemplateAsNewAsync("Mine"));

                Assert.Same(picture, created.Object.LazyImage);
                // The template read back is added to the user preset storage.
                created.Verify(t => t.AddUserPresetToStorage());
                // The template image goes into new.tpl under the user templates folder the paths
                // mock reports, the folder the composer callback wrote.
                imageSaver.Verify(x => x.SaveTemplateImageAsync(It.IsAny<IImageControl>(),
                    It.Is<IDirectoryInfo>(d => d.FullName == Path.Combine(userFolder, "new.tpl"))));
            }
            finally
            {
                // Deletes the temporary folder even when an assert fails.
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Builds a template mock with a name, a fixed edited state and a real IsSelected property,
        /// so the storage's writes to it can be read back.
        /// </summary>
        private static Mock<INewTemplateModel> Template(string name, bool isChanged)
        {
            var template = new Mock<INewTemplateModel>();
            template.SetupProperty(t => t.IsSelected);
            template.Setup(t => t.Name).Returns(name);
            template.Setup(t => t.GetIsChangedAsync()).ReturnsAsync(isChanged);
            return template;
        }
    }
}
