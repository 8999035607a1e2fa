/*
 * Offers preset and preset group operations to callers: adding and deleting groups, copying,
 * saving, deleting and applying presets, marking favourites and building preview images. Groups
 * are addressed by int IDs, and presets by an int ID or a uuid string.
 */
using System.Collections.Generic;
using Common.Core.DataModels;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.History;

namespace Common.Core.Interfaces
{
	public interface IPresetsService
	{
		int AddNewGroup(string fileName);

		void CopyPreset(IFiltersGroupDTO preset, string newPlacePath);

		void DeleteGroup(GroupPreset group);

		void DeletePreset(IFiltersGroupDTO preset);

		string GetGroupDisplayName(string name);

		IEnumerable<IFiltersGroupDTO> GetGroupPreset(int idGroup);

		IEnumerable<GroupPreset> GetGroups();

		IFiltersGroupDTO GetPreset(int idPreset);

		/// <summary>
		/// Overload that looks the preset up by its uuid string instead of its int ID.
		/// </summary>
		IFiltersGroupDTO GetPreset(string uuid);

		int GetPresetPositionInGroup(string uuid, int idGroup);

		void GetPreviewForPreset(PresetUpdateDTO updateDTO);

		bool IsDcpPresentInCurrentFilters(IImageDocument document);

		bool IsUserPresetExist(string presetName);

		/// <summary>
		/// saveDcp defaults to true.
		/// </summary>
		IFiltersGroupDTO SavePreset(IImageDocument document, string newPresetName, bool saveDcp = true);

		/// <summary>
		/// Applies the preset to the document through the given layers manager and records it in
		/// the given HistoryService under the step description.
		/// </summary>
		void SetPreset(IImageDocument document, ILayersManager layersManager, IFiltersGroupDTO presetData, HistoryService historyService, string historyStepDescription);

		void StopUpdatePresetPreview();

		void UpdatePresetFavorite(string uuid, bool isFavorite);

		IFiltersGroupDTO UpdatePresetFromFile(string path, string name, int idGroup);
	}
}
