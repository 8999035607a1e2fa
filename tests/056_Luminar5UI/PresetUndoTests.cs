/*
 * Runs a real composer, resolved from a Unity container after RegisterMipl, over a small PNG and
 * applies two preset files in turn, storing the state between them. A PresetsTabViewModel built on
 * the same EventAggregator reacts to PresetUndoRedoExecute. After the earlier state is restored,
 * publishing the composer's preset info makes the panel select the template whose Guid matches the
 * first preset and clear the second. The panel gets its templates from a storage whose
 * GetAllTemplates returns both Moq templates. Dispose deletes the test's temporary folder and
 * every preset written into it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Events.UndoRedoEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.Filters.Tabs.Buttons;
using Luminar5.Core.Extensions;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.Models;
using Luminar5.Core.Templates.Storages;
using Luminar5.UI.RightPanel.Templates;
using Luminar5.UI.ViewModels.RightPanel.Templates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Moq;
using Prism.Events;
using Tests.LuminarDAMCore;
using Unity;
using Xunit;

namespace Tests.Luminar5UI
{
    /// <summary>
    /// Two presets applied to an image opened by the engine's composer, as the image composer
    /// records them: an undo brings the first back, and the presets panel selects it again.
    /// </summary>
    public class PresetUndoTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("preset-undo-").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// Creates a folder named after a new uuid with the .lmpt extension. The folder holds
        /// preset.lmp, whose JSON gives the preset's name and uuid. The method returns
        /// PresetSettings for that file together with a template that carries the same uuid.
        /// </summary>
        private (PresetSettings Settings, Mock<INewTemplateModel> Template) Preset(string name)
        {
            var uuid = Guid.NewGuid().ToString();
            var folder = Directory.CreateDirectory(Path.Combine(_root, uuid + ".lmpt")).FullName;
            var path = Path.Combine(folder, "preset.lmp");
            // The doubled braces in the interpolated string are the JSON's literal braces.
            File.WriteAllText(path, $"{{\"name\":\"{name}\",\"uuid\":\"{uuid}\"}}");
            var template = new Mock<INewTemplateModel>();
            // SetupProperty lets IsSelected keep whatever the panel or the test assigns, so the
            // asserts can read it back.
            template.SetupProperty(x => x.IsSelected);
            // The file holds the lowercase uuid and the template holds the uppercase one; the test
            // expects the two to be matched anyway.
            template.SetupGet(x => x.Guid).Returns(uuid.ToUpperInvariant());
            return (new PresetSettings(path, folder, 1f), template);
        }

        [Fact]
        public void AnUndoneSecondPreset_SelectsTheFirstAgain()
        {
            var image = Path.Combine(_root, "photo.png");
            CatalogueFixture.WritePng(image, 5, 4);
            var composer = new UnityContainer().RegisterMipl().Resolve<IComposerFactory>()
                .CreateComposer(image, _root, new StateSettings(_root, ""), "", Array.Empty<string>(), false, "guid");
            var (warm, warmTemplate) = Preset("Warm");
            var (cool, coolTemplate) = Preset("Cool");
            var events = new EventAggregator();
            var storage = Mock.Of<INewTemplateStorage>(x => x.GetAllTemplates() == new List<INewTemplateModel> { warmTemplate.Object, coolTemplate.Object });
            var button = Mock.Of<ITabButton<ITemplatesTabViewModel>>();
            // The view model is discarded once built; it only has to exist on the shared
            // aggregator. Its tab buttons factory returns one button, and its other dependencies
            // are null.
            _ = new PresetsTabViewModel(null, events, null, null, new MainContainer(Mock.Of<ILicenseChecker>(), Mock.Of<IPluginHelper>()),
                Mock.Of<IImageComposerStorage>(), Mock.Of<ITemplatesButtonsFactory>(x => x.CrateTabButtons() == new List<ITabButton<ITemplatesTabViewModel>> { button }),
                Mock.Of<IExtensionsManager>(), storage, Mock.Of<ILicenseChecker>(), Mock.Of<ITemplateNotifier>(), Mock.Of<IFreemiumFeatureHelper>());

            // As the image composer applies a preset: the states before and after it are stored,
            // and its undo restores the one before and tells the panel the preset info it gives.
            composer.ApplyWhitePreset(warm, Array.Empty<string>());
            // beforeCool holds the state with only Warm applied.
            var beforeCool = composer.StoreState();
            composer.ApplyWhitePreset(cool, Array.Empty<string>());
            // Cool is marked as selected so that the test can see the undo clear it.
            coolTemplate.Object.IsSelected = true;
            composer.RestoreState(beforeCool);
            // The event carries what GetPresetInfo reports after the restore, which is the state
            // that has only Warm applied.
            events.GetEvent<PresetUndoRedoExecute>().Publish(composer.GetPresetInfo());

            Assert.True(warmTemplate.Object.IsSelected);
            Assert.False(coolTemplate.Object.IsSelected);
            // The 1f given to PresetSettings is the value the Warm template must receive through
            // SetAmountFromState.
            warmTemplate.Verify(x => x.SetAmountFromState(1f));
        }
    }
}
