using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Models.HistoryStep;

namespace Luminar4.Core.History
{
    /// <summary>
    /// Loads a history step's saved state into a document by restoring it in place, without showing the document as
    /// loading.
    /// </summary>
    public class HistoryStateLoader : IHistoryStateLoader
    {
        public Task<IDeserializeHistoryStepResult> LoadStateAsync<T>(T document, IDeserializeSpecific<T> deserializeSpecific,
            IUIController uiController, IRenderManager renderManager, ILayersManager layersManager,
            IBrushService brushService, string pathToStep, CancellationToken cancellationToken)
            where T : IImageDocument
        {
            return new DeserializeHistoryStep(uiController, layersManager, brushService).SetHistoryStep(document,
                deserializeSpecific, renderManager, layersManager, pathToStep, cancellationToken, false);
        }
    }
}
