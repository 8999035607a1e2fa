/*
 * Drives a history navigator over a mocked composer and instrument collapser. Selecting an edit by
 * its layer and edit ids must find that layer among the composer's layers, make it current, and
 * then make its edit current. Later edit-update notices must reach the collapser's current
 * instrument only when their id matches the selected edit.
 */
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.ImageProcessing.Layers.Edits;
using Common.Infrastructure.Interfaces.Models;
using Luminar5.Core.Managers;
using Moq;
using Xunit;

namespace Tests.Luminar5Core
{
    /// <summary>
    /// An undo or redo brings its layer and edit into the image's selection, and the open tool hears
    /// only of its own edit's change.
    /// </summary>
    public class HistoryNavigatorTests
    {
        [Fact]
        public void StepReachedSelectsItsLayerAndEditAndTellsTheOpenTool()
        {
            var edit = new Mock<IEditModel>();
            edit.Setup(e => e.Id).Returns("edit");
            var layer = new Mock<ILayerModel>();
            layer.Setup(l => l.Id).Returns("layer");
            layer.Setup(l => l.GetEdits()).Returns(new[] { edit.Object });
            layer.Setup(l => l.GetCurrentEdit()).Returns(edit.Object);
            var other = new Mock<ILayerModel>();
            other.Setup(l => l.Id).Returns("other");
            var composer = new Mock<IImageComposer>();
            composer.Setup(c => c.GetLayers()).Returns(new[] { other.Object, layer.Object });
            // CurrentLayer is configured only inside this callback, so on this loose mock it reads
            // as null until SetCurrentLayer has been called with the matching layer.
            composer.Setup(c => c.SetCurrentLayer(layer.Object)).Callback(() => composer.Setup(c => c.CurrentLayer).Returns(layer.Object));
            var tool = new Mock<IInstrumentModel>();
            var collapser = new Mock<IInstrumentCollapser>();
            collapser.Setup(c => c.CurrentInstrument).Returns(tool.Object);
            var navigator = new HistoryNavigator(collapser.Object, Mock.Of<IRightPanelNavigationModel>());
            // SelectEdit searches the composer given here for the ids, so it is set before any
            // selection.
            navigator.SetCurrentComposer(composer.Object);

            navigator.SelectEdit("layer", "edit");
            // "another edit" differs from the selected id, so this notice must not reach the tool.
            // Only the next call counts toward the single OnEditUpdated verified below.
            navigator.EditUpdated("another edit");
            navigator.EditUpdated("edit");

            composer.Verify(c => c.SetCurrentLayer(layer.Object), Times.Once);
            // "other" comes first in GetLayers. This check proves the layer is matched by id
            // rather than taken from the front of the list.
            composer.Verify(c => c.SetCurrentLayer(other.Object), Times.Never);
            composer.Verify(c => c.SetCurrentEdit(edit.Object), Times.Once);
            tool.Verify(t => t.OnEditUpdated(), Times.Once);
        }
    }
}
