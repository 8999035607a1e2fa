/*
 * Stores presets and their groups: adding, copying, deleting and loading them, looking them up by
 * ID or uuid, reading presets from files and keeping favourite flags for single presets and for
 * whole collections. Presets and groups are addressed by int IDs, or by uuid string for presets.
 */
using System;
using System.Collections.Generic;
using Common.Core.DataModels;
using Common.Core.Interfaces.Filters;

namespace Common.Core.Interfaces
{
	public interface IPresetsStorage
	{
		int AddNewGroup(string fileName);

		/// <summary>
		/// Takes the preset to save under the new name together with an amount.
		/// </summary>
		IFiltersGroupDTO AddNewPreset(string newPresetName, IFiltersGroupDTO preset, double amount);

		void CopyPreset(IFiltersGroupDTO preset, string newPlacePath);

		void DeleteGroup(GroupPreset group);

		void DeletePreset(IFiltersGroupDTO preset);

		IEnumerable<GroupPreset> GetGroups();

		IFiltersGroupDTO GetPreset(int idPreset);

		IFiltersGroupDTO GetPresetByUuid(string uuid);

		int GetPresetPositionInGroup(string uuid, int idGroup);

		IEnumerable<IFiltersGroupDTO> GetPresetsGroup(int idGroup);

		/// <summary>
		/// Reads the presets from storage; the members that read presets rely on that data being
		/// loaded.
		/// </summary>
		void LoadPresetsFromStorage();

		void UpdatePresetFavorite(string uuid, bool isFavorite);

		/// <summary>
		/// The collection's guid (empty when it is no favourite), the date it was marked favourite
		/// and its place among the favourites.
		/// </summary>
		(string, DateTime, double) GetIsFavoriteCollection(string guid);

		/// <summary>
		/// Writes the collection's favourite flag together with the date and the place among
		/// favourites that GetIsFavoriteCollection returns.
		/// </summary>
		void UpdatePresetCollectionFavorite(string guid, bool isFavorite, DateTime addToFavoritesDate, double favoritesOrder);

		/// <summary>
		/// Changes only the place of a collection among the favourites.
		/// </summary>
		void UpdatePresetCollectionFavoriteOrder(string guid, double order);

		IFiltersGroupDTO GetPresetFromFile(string pathToFile, string presetName, int idGroup);

		/// <summary>
		/// Updates the stored preset that has the given preset's uuid, within the given group.
		/// </summary>
		IFiltersGroupDTO UpdatePresetByUuid(IFiltersGroupDTO preset, int idGroup);

		bool IsUserPresetExist(string presetName);

		string GetGroupDisplayName(string name);
	}
}
