/*
 * Keeps filter presets in two in-memory dictionaries, one for presets added with IdGroup 2 and one
 * for all others. Group queries are answered by merging, filtering and sorting them in
 * GetStoragePresetsGroup. Public reads hand out clones rather than stored objects.
 * UpdatePresetFavorite and LoadFavoriteFromSettings flip IsFavorite on stored instances, and the
 * former also writes the change to CommonSettings. Removals and replacements find stored presets
 * by ID or Uuid rather than by dictionary key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Core.DTO;
using Common.Core.Interfaces.Filters;
using Common.Settings;

namespace Common.Core.Storages
{
    internal class StoragePresets
    {
        /// <summary>
        /// Keyed by the idPreset passed to Add; direct key lookup happens only in GetValue.
        /// </summary>
        private readonly Dictionary<int, FiltersGroupDTO> _standardPresets;
        /// <summary>
        /// Keyed by each preset's own ID, so a second preset with an ID already present cannot be
        /// added.
        /// </summary>
        private readonly Dictionary<uint, FiltersGroupDTO> _userPresets;

        public StoragePresets()
        {
            _standardPresets = new Dictionary<int, FiltersGroupDTO>();
            _userPresets = new Dictionary<uint, FiltersGroupDTO>();
        }

        internal void RemovePresetsByGroup(int groupId)
        {
            foreach (var item in GetPresetsGroup(groupId))
            {
                // GetPresetsGroup yields clones, so each stored entry is found again by matching
                // ID and removed by its key; only the standard dictionary is touched, so user
                // presets in the group remain.
                if (_standardPresets.Any(x => x.Value.ID == item.ID))
                {
                    var itemID = _standardPresets.FirstOrDefault(x => x.Value.ID == item.ID);
                    _standardPresets.Remove(itemID.Key);
                }
            }
        }

        internal void RemovePreset(IFiltersGroupDTO preset)
        {
            // Nothing happens when no user preset has this ID.
            if (_userPresets.Any(x => x.Value.ID == preset.ID))
            {
                var item = _userPresets.FirstOrDefault(x => x.Value.ID == preset.ID);
                _userPresets.Remove(item.Key);
            }
        }

        internal void Add(int idPreset, FiltersGroupDTO data)
        {
            // Presets with IdGroup 2 go to the user dictionary under data.ID and idPreset is
            // ignored; all others are keyed by idPreset, and Dictionary.Add throws
            // ArgumentException on a duplicate key.
            if (data.IdGroup == 2)
            {
                _userPresets.Add(data.ID, data);
            }
            else
            {
                _standardPresets.Add(idPreset, data);
            }
        }

        internal IFiltersGroupDTO GetValue(int idPreset)
        {
            // Only standard presets are searched; an unknown id leaves result null, so null is
            // returned.
            _standardPresets.TryGetValue(idPreset, out var result);

            return result?.Clone();
        }

        internal int GetPresetPositionInGroup(string uuid, int idGroup)
        {
            var result = GetStoragePresetsGroup(idGroup);
            var preset = result?.Find(x => x.Uuid == uuid);

            // The index comes from the same sorted list, so a preset that sorts third yields 2 and
            // a missing Uuid yields -1.
            return preset == null ? -1 : result.IndexOf(preset);
        }


        internal IFiltersGroupDTO GetPreset(string uuid)
        {
            return GetStoragePresetsGroup(1).FirstOrDefault(x => x.Uuid == uuid)?.Clone();
        }

        internal bool IsUserPresetExist(string name)
        {
            // Case is ignored, so "abc" counts as existing when "ABC" is stored.
            return GetStoragePresetsGroup(2)
                       .FirstOrDefault(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)) != null;
        }

        internal IEnumerable<IFiltersGroupDTO> GetPresetsGroup(int idGroup)
        {
            return ClonePresetList(GetStoragePresetsGroup(idGroup));
        }

        internal void UpdatePresetFavorite(string uuid, bool isFavorite)
        {
            // Find returns the stored instance, not a clone, so the flag set below is seen by
            // later queries.
            var preset = GetStoragePresetsGroup(1).Find(x => x.Uuid == uuid);

            if (preset == null)
            {
                return;
            }

            preset.IsFavorite = isFavorite;

            if (isFavorite)
            {
                CommonSettings.Instance.AddFavoritePreset(preset.Uuid);
            }
            else
            {
                CommonSettings.Instance.DeleteFavoritePreset(preset.Uuid);
            }
        }

        internal IFiltersGroupDTO UpdatePresetByUuid(IFiltersGroupDTO preset, int idGroup)
        {
            if (preset is FiltersGroupDTO fullPreset)
            {
                // Only user presets are searched, and only for a concrete FiltersGroupDTO; the
                // caller's instance replaces the stored one and a clone of it is returned.
                var key = _userPresets.FirstOrDefault(pair => pair.Value.Uuid == preset.Uuid);
                if (_userPresets.ContainsKey(key.Key))
                {
                    _userPresets[key.Key] = fullPreset;
                    return _userPresets[key.Key].Clone();
                }
            }

            // Reached when the argument is not a FiltersGroupDTO or the found key is not in the
            // dictionary.
            return null;
        }

        private List<FiltersGroupDTO> GetStoragePresetsGroup(int idGroup)
        {
            List<FiltersGroupDTO> result = new List<FiltersGroupDTO>();

            // Group 1 merges both dictionaries sorted by name only; group 2 takes user presets;
            // group 3 takes favorites from both; any other id takes standard presets whose IdGroup
            // equals it.
            switch (idGroup)
            {
                case 1:
                    result.AddRange(GetStandardPresets());
                    result.AddRange(GetUserPresets());

                    result = SortList(idGroup, result,false);
                    break;
                case 2:
                    result.AddRange(GetUserPresets());

                    result = SortList(idGroup, result);
                    break;
                case 3:
                    result.AddRange(GetStandardPresets(x => x.IsFavorite));
                    result.AddRange(GetUserPresets(x => x.IsFavorite));

                    result = SortList(idGroup, result);
                    break;
                default:
                    result.AddRange(GetStandardPresets(x => x.IdGroup == idGroup));

                    result = SortList(idGroup, result);
                    break;
            }

            return result;
        }



        private List<FiltersGroupDTO> SortList(int idGroup, List<FiltersGroupDTO> list, bool sortByPriority = true)
        {
            if (sortByPriority)
            {
                if (idGroup > 11)
                {
                    // OrderBy is stable, so the second ordering makes Priority the main key with
                    // Name breaking ties; priorities 5 "B", 5 "A", 1 "C" give C, A, B here for ids
                    // above 11, or A, B, C with the descending order below.
                    return list.OrderBy(y => y.Name).OrderBy(x => x.Priority).ToList();
                }

                return list.OrderBy(y => y.Name).OrderByDescending(x => x.Priority).ToList();
            }

            return list.OrderBy(y => y.Name).ToList();
        }

        private IEnumerable<FiltersGroupDTO> ClonePresetList(List<FiltersGroupDTO> presetList)
        {
            List<FiltersGroupDTO> listResult = new List<FiltersGroupDTO>();
            // The cast throws InvalidCastException if Clone returns another type.
            presetList.ForEach(x => { listResult.Add((FiltersGroupDTO) x.Clone()); });

            return listResult;
        }

        private List<FiltersGroupDTO> GetUserPresets(Func<FiltersGroupDTO, bool> predicate = null)
        {
            if (predicate == null)
            {
                // A null predicate keeps every preset.
                predicate = DefaultPredicate;
            }

            return _userPresets.Select(item => item.Value).Where(predicate).ToList();
        }

        private List<FiltersGroupDTO> GetStandardPresets(Func<FiltersGroupDTO, bool> predicate = null)
        {
            if (predicate == null)
            {
                predicate = DefaultPredicate;
            }

            return _standardPresets.Select(item => item.Value).Where(predicate).ToList();
        }

        internal void LoadFavoriteFromSettings()
        {
            var favorites = CommonSettings.Instance.GetFavoritePresets();
            // Stored instances are marked directly; Uuids matching no preset are skipped, and no
            // flag is reset to false here.
            var allPresets = GetStoragePresetsGroup(1);
            favorites.ToList().ForEach(x =>
            {
                var favorite = allPresets.FirstOrDefault(y => y.Uuid == x);
                if (favorite != null)
                {
                    favorite.IsFavorite = true;
                }
            });
        }

        private static bool DefaultPredicate(FiltersGroupDTO a) => true;
    }
}
