/*
 * Saves a document's filters as a new preset into a given storage, clones a document
 * asynchronously, tells whether a clone is needed, renders preset previews from a PresetUpdateDTO
 * and stops that work. AddNewPreset's saveDcp defaults to true.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.History;

namespace Common.Core.Interfaces
{
	public interface IPresetsManager
	{
		IFiltersGroupDTO AddNewPreset(IImageDocument document, ILayersManager layersManager, IPresetsStorage presetsStorage, string newPresetName, bool saveDcp = true);

		Task<IImageDocument> CloneDocumentAsync(IImageDocument original, CancellationToken token);

		bool GetNeedCloneDocument(IImageDocument document, IImageDocument copyDocument);

		void GetPreviewImage(PresetUpdateDTO updateDTO);

		bool IsDcpPresentInCurrentFilters(IImageDocument document, ILayersManager layersManager);

		void StopUpdatePresetPreview();
	}
}
