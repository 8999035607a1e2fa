using System;
using System.IO;
using System.Linq;
using Common.Core.DTO;
using Common.Core.Interfaces.Filters;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using Common.Infrastructure.Interfaces;
using Luminar5.Core.Edits;
using Luminar5.Core.Extensions;
using Luminar5.Core.Layers;
using Moq;
using Tests.LuminarDAMCore;
using Unity;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// The tools tab's edits manager over an image's layer (the stand-in engine's, wrapped as the
    /// image composer wraps it; the composer itself subscribes to WPF events when it is made, so its
    /// calls on the layer are given as it makes them): a tool's first stored value makes the edit,
    /// the tool reads its values back, and a reset discards it; a preview makes none, and an edit
    /// the history removes is dropped and comes back with its resurrection; a tool closed as the
    /// filter model closes it (its edit finished and let go) leaves the next tool its own edit, with
    /// none of another tool's unreleased preview; a reset erase edit reads as not done; the layer's
    /// edits stay on it after an erase edit, after another tool's edit is undone, and after a preset
    /// undone, as a value set while a tool stayed open across the undo does; a history entry's remove
    /// takes away that entry's edit.
    /// </summary>
    public class ToolsTabEditsManagerTests : IDisposable
    {
        private static readonly ToolDescription Light = new(new[] { "Exposure" }, "Light");
        private static readonly ToolDescription Details = new(new[] { "Details" }, "Details");
        private readonly string _root = Directory.CreateTempSubdirectory("edits-tests").FullName;
        private readonly Mock<IImageComposerStorage> _storage = new();
        private readonly Mock<IImageComposer> _composer = new();
        private readonly IComposer _engine;
        private LayerModel _layer;
        private readonly ToolsTabEditsManager _manager;

        public ToolsTabEditsManagerTests()
        {
            var image = Path.Combine(_root, "photo.png");
            CatalogueFixture.WritePng(image, 5, 4);
            _engine = new UnityContainer().RegisterMipl().Resolve<IComposerFactory>()
                .CreateComposer(image, _root, new StateSettings(_root, ""), "", Array.Empty<string>(), false, "guid");
            _layer = new LayerModel(Assert.Single(_engine.GetLayersInfo()), Mock.Of<IProcessingStatusReporter>());

            _composer.SetupGet(x => x.CurrentLayer).Returns(() => _layer);
            // The image composer resets the edit collection first when the layer's edits are discarded.
            _composer.Setup(x => x.CreateEdit(It.IsAny<ToolDescription>())).Returns<ToolDescription>(tool =>
            {
                if (_layer.IsDiscardedEdits()) _layer.ResetEditCollection();
                return _layer.CreateEdit(tool);
            });
            _composer.Setup(x => x.FinishCurrentEdit(_layer.Id)).Callback(() => _engine.FinishCurrentEdit(_layer.Id));
            _composer.Setup(x => x.SetEffectParameter(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<float>(), It.IsAny<float>(), It.IsAny<bool>()))
                .Callback<string, string, float, float, bool>((effect, param, value, _, _) => _layer.SetEffectParameter(effect, param, value, null));
            _composer.Setup(x => x.ResetCurrentEdit(_layer.Id)).Callback(() => _layer.ResetCurrentEdit(false));
            _storage.SetupGet(x => x.CurrentImageComposer).Returns(_composer.Object);

            var filters = new Mock<IFiltersDTOFactory>();
            filters.Setup(x => x.CreateFilter(FilterType.Light)).Returns(() => new FilterDTO(Filters.BrightnessContrast, "Light", 1)
            {
                Effects = { new EffectDTO { EffectName = "Exposure", ParamName = "Amount", Value = 0 } }
            });
            _manager = new ToolsTabEditsManager(filters.Object, _storage.Object);
        }

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public void AToolsFirstValueMakesTheEditWhoseValuesTheToolReadsBack_AndAResetDiscardsIt()
        {
            var created = 0;
            _manager.EditCreated += () => created++;

            _manager.SetEffectParameter(Light, "Exposure", "Amount", 0.5f, 0f, false);
            _manager.SetEffectParameter(Light, "Exposure", "Amount", 0.7f, 0.5f, false);

            Assert.Equal(1, created);
            var edit = Assert.Single(_layer.GetEdits());
            Assert.Equal(edit.Id, _manager.GetEditId());
            Assert.Equal(FilterType.Light, edit.FilterType);
            Assert.Equal(0.7, _manager.GetDtoFromCurrentEdit(FilterType.Light).GetEffect("Amount").Value, 3);

            _manager.ResetCurrentEdit(Light, true);

            Assert.Null(_manager.GetEditId());
            Assert.All(_layer.GetEditParameters(edit.Id).SelectMany(x => x.Value), p => Assert.Equal(p.GetDefaultValue(), p.GetValue()));
            _composer.Verify(x => x.DumpState(false));
        }

        [Fact]
        public void APreviewMakesNoEdit_AndAnEditTheHistoryRemovesIsDroppedUntilItIsResurrected()
        {
            _manager.SetEffectParameter(Light, "Exposure", "Amount", 0.5f, 0f, true);
            Assert.Null(_manager.GetEditId());
            Assert.Empty(_layer.GetEdits());

            _manager.SetEffectParameter(Light, "Exposure", "Amount", 0.5f, 0f, false);
            var editId = _manager.GetEditId();
            Assert.NotNull(editId);

            _storage.Raise(x => x.EditResurrect += null, editId);
            _storage.Raise(x => x.EditRemoved += null, "another edit");
            Assert.Equal(editId, _manager.GetEditId());

            _storage.Raise(x => x.EditRemoved += null, editId);
            Assert.Null(_manager.GetEditId());

            _storage.Raise(x => x.EditResurrect += null, editId);
            Assert.Equal(_layer.GetCurrentEdit().Id, _manager.GetEditId());
        }

        [Fact]
        public void AToolsPreviewAfterAnotherToolClosed_LandsInItsOwnEditWithoutAnotherToolsPreview_AndAnUntouchedDodgeAndBurnIsUnchanged()
        {
            // Dodge and burn's first stroke stores its untouched Amount, 100, in the edit it makes.
            _manager.SetEffectParameter(new ToolDescription(new[] { "DodgeBurn" }, "DodgeBurn"), "DodgeBurn", "Amount", 100, 100, false);
            var dodgeAndBurn = _manager.GetEditId();
            Assert.True(_manager.GetCurrentEditHasDefaultParameters());
            _manager.FinishCurrentEdit();
            _manager.CleanCurrentEdit();
            // Details' preview with no release, and Details closed.
            _manager.SetEffectParameter(Details, "Details", "Amount", 0.2f, 0f, true);
            Close(_manager);

            _manager.SetEffectParameter(Light, "Exposure", "Amount", 0.3f, 0f, true);
            Assert.Equal(new[] { "DodgeBurn" }, _layer.GetEditParameters(dodgeAndBurn).Keys);
            _manager.SetEffectParameter(Light, "Exposure", "Amount", 0.5f, 0.3f, false);

            Assert.Equal(2, _layer.GetEdits().Length);
            Assert.Equal(100, _layer.GetEditParameters(dodgeAndBurn)["DodgeBurn"].Single().GetValue());
            Assert.Equal(0.5f, Assert.Single(_layer.GetEditParameters(_manager.GetEditId())).Value.Single().GetValue());

            // A stroke is a change.
            _engine.BeginDrawingForEdit(dodgeAndBurn, _layer.Id);
            _engine.StartStroke();
            _engine.Stroke(new Offset(1, 1), new RoundBrushSettings());
            _engine.FinishStroke();
            Assert.False(_layer.GetEdits().Single(edit => edit.Id == dodgeAndBurn).IsReseted);
        }

        [Fact]
        public void AToolsEditStaysOnTheLayer_AfterAnEraseEdit_WhichAResetLeavesNotDone()
        {
            _manager.SetEffectParameter(Light, "Exposure", "Amount", 0.5f, 0f, false);
            var light = _manager.GetEditId();
            Close(_manager);
            // The erase tool makes its edit through its own edits manager, as the filters factory gives it one.
            var erase = new ToolsTabEditsManager(Mock.Of<IFiltersDTOFactory>(), _storage.Object);
            var eraseTool = new ToolDescription(new[] { "ERASE" }, "ERASE");
            erase.CreateEditIfNeed(eraseTool);
            erase.Erase();
            // The erase tool's Reset, as it asks the image composer; the panel then reads the erase as not done.
            _composer.Object.ResetCurrentEdit(_layer.Id);
            Assert.Equal(0, erase.GetModeCurrentEdit(eraseTool)["ERASE"].Single(p => p.GetName() == "ERASE_MASKED").GetValue());
            Close(erase);

            _manager.SetEffectParameter(Details, "Details", "Amount", 0.2f, 0f, false);

            Assert.Equal(new[] { FilterType.Light, FilterType.FeatheringBrush, FilterType.Details }, _layer.GetEdits().Select(edit => edit.FilterType));
            Assert.Equal(light, _layer.GetEdits()[0].Id);
        }

        [Fact]
        public void AToolsEditStaysLive_AfterAnotherToolsFirstChangeIsUndone()
        {
            _manager.SetEffectParameter(Light, "Exposure", "Amount", 0.5f, 0f, false);
            var light = _manager.GetEditId();
            Close(_manager);
            _manager.SetEffectParameter(Details, "Details", "Amount", 0.2f, 0f, false);

            // As the image composer undoes the edit's creation.
            var details = _manager.GetEditId();
            _layer.SetCurrentEdit(_layer.GetEdits().Single(edit => edit.Id == details));
            _layer.RemoveCurrentEdit();
            _storage.Raise(x => x.EditRemoved += null, details);
            Assert.False(_layer.IsDiscardedEdits());

            _manager.SetEffectParameter(Details, "Details", "Amount", 0.4f, 0.2f, false);

            Assert.Equal(new[] { light, _manager.GetEditId() }, _layer.GetEdits().Select(edit => edit.Id));
        }

        [Fact]
        public void TheLayersEditsStayAfterAPresetIsUndone_AndAValueSetWhileAToolStayedOpenGoesToItsNextEdit()
        {
            _manager.SetEffectParameter(Light, "Exposure", "Amount", 0.5f, 0f, false);
            var light = _manager.GetEditId();
            Close(_manager);
            _manager.SetEffectParameter(Details, "Details", "Amount", 0.2f, 0f, false);

            // As the image composer applies a preset and undoes it: the states stored around it, the
            // one before restored, its layers made again and the current edit finished each time.
            var before = _engine.StoreState();
            _engine.ApplyWhitePreset(new PresetSettings(Path.Combine(_root, "look.lmp"), _root, 1), Array.Empty<string>());
            _engine.FinishCurrentEdit(_layer.Id);
            _engine.RestoreState(before);
            _layer = new LayerModel(Assert.Single(_engine.GetLayersInfo()), Mock.Of<IProcessingStatusReporter>());
            _engine.FinishCurrentEdit(_layer.Id);

            _manager.SetEffectParameter(Details, "Details", "Amount", 0.4f, 0.2f, false);
            Close(_manager);
            _manager.SetEffectParameter(Details, "Details", "Radius", 0.6f, 0f, false);

            Assert.Equal(3, _layer.GetEdits().Length);
            Assert.Equal(light, _layer.GetEdits()[0].Id);
            Assert.Equal(0.4f, _layer.GetEditParameters(_manager.GetEditId())["Details"].Single(p => p.GetName() == "Amount").GetValue());
        }

        [Fact]
        public void AHistoryEntrysRemove_RemovesItsOwnEdit_NotTheOneCurrentOnTheLayer()
        {
            _manager.SetEffectParameter(Light, "Exposure", "Amount", 0.5f, 0f, false);
            var light = _layer.GetEdits().Single(edit => edit.Id == _manager.GetEditId());
            Close(_manager);
            _manager.SetEffectParameter(Details, "Details", "Amount", 0.2f, 0f, false);
            var details = _manager.GetEditId();
            // As the image composer selects an edit and removes the current one.
            _composer.Setup(x => x.SetCurrentEdit(It.IsAny<IEditModel>())).Callback<IEditModel>(edit => _layer.SetCurrentEdit(edit));
            _composer.Setup(x => x.RemoveCurrentEdit()).Callback(() => _layer.RemoveCurrentEdit());

            new HistoryTabEditsManager(Mock.Of<IFiltersDTOFactory>(), light, _storage.Object).RemoveCurrentEdit();

            Assert.Equal(new[] { details }, _layer.GetEdits().Select(edit => edit.Id));
        }

        /// <summary>
        /// A tool closed as the filter model closes it: its edit finished and let go.
        /// </summary>
        private static void Close(ToolsTabEditsManager manager)
        {
            manager.FinishCurrentEdit();
            manager.CleanCurrentEdit();
        }
    }
}
