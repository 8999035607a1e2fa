/*
 * Applies one history step to an image document through the render and layers managers. The part
 * that depends on the document type is handed in as an IDeserializeSpecific of that same type.
 */
using Common.Core.Operations;
using MiplWrapper;
using PListNet.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Managers;

namespace Common.Core.Interfaces.History
{
	public interface IDeserializeHistoryStep
	{
		Task<IDeserializeHistoryStepResult> SetHistoryStep<T>(
			T document,
			IDeserializeSpecific<T> deserializeSpecific,
			IRenderManager renderManager,
			ILayersManager layersManager,
			DictionaryNode rootNode,
			CancellationToken cancellationToken,
			bool canSetDocumentLoading = true) where T : IImageDocument;

		/// <summary>
		/// Overload taking a path to the step in place of an already parsed root node.
		/// </summary>
		Task<IDeserializeHistoryStepResult> SetHistoryStep<T>(
			T document,
			IDeserializeSpecific<T> deserializeSpecific,
			IRenderManager renderManager,
			ILayersManager layersManager,
			string pathToStep,
			CancellationToken cancellationToken,
			bool canSetDocumentLoading = true) where T : IImageDocument;
	}
}
