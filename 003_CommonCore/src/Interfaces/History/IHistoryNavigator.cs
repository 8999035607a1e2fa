using System.Threading.Tasks;
using Common.Infrastructure.ImageProcessing.Composer;

namespace Common.Core.Interfaces.History
{
    /// <summary>
    /// Shows in the history of edits the layer or edit that an undo, a redo or a new edit reached.
    /// </summary>
    public interface IHistoryNavigator
    {
        void SelectLayer(string layerId);

        void SelectEdit(string layerId, string editId, bool isEditCreated = false);

        void EditUpdated(string editId);

        Task CollapseExpandedInstrumentAsync();

        void ShowEditsView();

        void SetCurrentComposer(IImageComposer composer);
    }
}
