using System.Threading;
using System.Threading.Tasks;

namespace Common.Core.Interfaces.History
{
	/// <summary>
	/// Loads the saved states of a document's history steps; the document's history manager and
	/// the catalogue's preview processor are handed one.
	/// </summary>
	public interface IHistoryStateLoader
	{
		/// <summary>
		/// Brings the document to the state saved in the step file, or to its history's default
		/// step when there is no such file; the brush follows a restored orientation.
		/// </summary>
		Task<IDeserializeHistoryStepResult> LoadStateAsync<T>(T document, IDeserializeSpecific<T> deserializeSpecific,
			IUIController uiController, IRenderManager renderManager, ILayersManager layersManager,
			IBrushService brushService, string pathToStep, CancellationToken cancellationToken)
			where T : IImageDocument;
	}
}
