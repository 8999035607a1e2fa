using System.Linq;
using System.Threading.Tasks;
using Common.Core.Interfaces.History;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces.Models;

namespace Luminar5.Core.Managers
{
    /// <summary>
    /// Brings the layer and edit that an undo, a redo or a new edit reached into the current image's
    /// selection, and tells the open tool when its edit changed.
    /// </summary>
    public class HistoryNavigator : IHistoryNavigator
    {
        private readonly IInstrumentCollapser _instrumentCollapser;
        private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
        private IImageComposer _composer;

        public HistoryNavigator(IInstrumentCollapser instrumentCollapser, IRightPanelNavigationModel rightPanelNavigationModel)
        {
            _instrumentCollapser = instrumentCollapser;
            _rightPanelNavigationModel = rightPanelNavigationModel;
        }

        public void SetCurrentComposer(IImageComposer composer)
        {
            _composer = composer;
        }

        public void SelectLayer(string layerId)
        {
            if (_composer?.GetLayers()?.FirstOrDefault(layer => layer.Id == layerId) is { } layer)
            {
                _composer.SetCurrentLayer(layer);
            }
        }

        public void SelectEdit(string layerId, string editId, bool isEditCreated = false)
        {
            SelectLayer(layerId);
            if (_composer?.CurrentLayer?.GetEdits()?.FirstOrDefault(edit => edit.Id == editId) is { } edit)
            {
                _composer.SetCurrentEdit(edit);
            }
        }

        /// <summary>
        /// The open tool reads its values again when the edit it shows is the one that changed.
        /// </summary>
        public void EditUpdated(string editId)
        {
            if (_composer?.CurrentLayer?.GetCurrentEdit()?.Id == editId)
            {
                _instrumentCollapser.CurrentInstrument?.OnEditUpdated();
            }
        }

        public Task CollapseExpandedInstrumentAsync()
        {
            return _instrumentCollapser.CollapseLastExpandedAsync();
        }

        public void ShowEditsView()
        {
            _rightPanelNavigationModel.ShowEditsView();
        }
    }
}
