/*
 * Front for preset handling. Library operations (groups, lookup, copy, delete, favourites, import
 * from file) go to the preset storage. Saving, DCP checks and preview images go to the presets
 * manager, which also receives the layers manager and storage for saving. `SetPreset` applies a
 * preset's filter group to the current layer and records a history step unless the same unmodified
 * preset is already applied.
 */
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.History;
using System;
using System.Collections.Generic;
using Unity;

namespace Common.Core.Services
{
    public class PresetsService : IPresetsService
    {
        private readonly IPresetsStorage _presetsStorage;
        private readonly IPresetsManager _presetsManager;
        private readonly ILayersManager _layersManager;

        /// <summary>
        /// Marks this as the constructor Unity uses when resolving the service.
        /// </summary>
        [InjectionConstructor]
        public PresetsService(IPresetsManager presetsManager, IPresetsStorage presetsStorage, ILayersManager layersManager)
        {
            _presetsStorage = presetsStorage ?? throw new ArgumentNullException(nameof(presetsStorage));
            _presetsManager = presetsManager ?? throw new ArgumentNullException(nameof(presetsManager));
            _layersManager = layersManager ?? throw new ArgumentNullException(nameof(layersManager));
        }

        public void StopUpdatePresetPreview()
        {
            _presetsManager.StopUpdatePresetPreview();
        }

        public IFiltersGroupDTO SavePreset(IImageDocument document, string newPresetName, bool saveDcp = true)
        {
            // The manager receives this service's layers manager and storage; DCP data is included
            // unless `saveDcp` is false.
            return _presetsManager.AddNewPreset(document, _layersManager, _presetsStorage, newPresetName, saveDcp);
        }

        public bool IsDcpPresentInCurrentFilters(IImageDocument document)
        {
            return _presetsManager.IsDcpPresentInCurrentFilters(document, _layersManager);
        }

        public IFiltersGroupDTO UpdatePresetFromFile(string path, string name, int idGroup)
        {
            // Loads the preset file, then replaces the stored preset that has the same UUID in
            // that group; the storage's result is returned.
            var loadedPreset = _presetsStorage.GetPresetFromFile(path, name, idGroup);
            return _presetsStorage.UpdatePresetByUuid(loadedPreset, idGroup);
        }

        public IFiltersGroupDTO GetPreset(int idPreset)
        {
            return _presetsStorage.GetPreset(idPreset);
        }

        /// <summary>
        /// Works with the `layersManager` and `historyService` passed in, not the injected layers
        /// manager.
        /// </summary>
        public void SetPreset(IImageDocument document, ILayersManager layersManager, IFiltersGroupDTO presetData, HistoryService historyService, string historyStepDescription)
        {
            try
            {
                var layer = document.CurrentLayer;
                if (layer == null)
                {
                    return;
                }

                // A null preset is never treated as already set, so it still reaches the update below.
                var isPresetAllreadySet = presetData != null && CheckIsPresetAllreadySet(presetData, layer);
                if (isPresetAllreadySet)
                {
                    return;
                }

                // Applies the group to the current layer by ID; a null preset is passed through to
                // the layers manager as well.
                layersManager.UpdateFilterGroup(document, document.CurrentLayer.ID, presetData, document.CancellationToken);
                // Only a non-null preset gets a history step.
                if (presetData == null)
                {
                    return;
                }

                historyService.AddStep(historyStepDescription, document.CancellationToken);
            }
            catch (OperationCanceledException)
            {
                //if OperationCanceledException is thrown e.g. document is closed, we omit new history step
            }
        }

        /// <summary>
        /// True only when the layer's filter group has the preset's UUID and has not been changed
        /// since, so editing an applied preset lets it be applied again.
        /// </summary>
        private static bool CheckIsPresetAllreadySet(IFiltersGroupDTO presetData, ILayer layer)
        {
            return layer.FiltersGroup.Uuid == presetData.Uuid && !layer.IsPresetChanged;
        }

        public void GetPreviewForPreset(PresetUpdateDTO updateDTO)
        {
            // Preview generation is delegated entirely to the presets manager with the given
            // update data.
            _presetsManager.GetPreviewImage(updateDTO);
        }

        public IFiltersGroupDTO GetPreset(string uuid)
        {
            return _presetsStorage.GetPresetByUuid(uuid);
        }

        /// <summary>
        /// Position is resolved by UUID within the given group by the storage.
        /// </summary>
        public int GetPresetPositionInGroup(string uuid, int idGroup)
        {
            return _presetsStorage.GetPresetPositionInGroup(uuid, idGroup);
        }

        public int AddNewGroup(string fileName)
        {
            // Returns the ID the storage assigns to the new group.
            return _presetsStorage.AddNewGroup(fileName);
        }

        public void DeleteGroup(GroupPreset group)
        {
            _presetsStorage.DeleteGroup(group);
        }

        public void DeletePreset(IFiltersGroupDTO preset)
        {
            _presetsStorage.DeletePreset(preset);
        }

        public void CopyPreset(IFiltersGroupDTO preset, string newPlacePath)
        {
            _presetsStorage.CopyPreset(preset, newPlacePath);
        }

        public IEnumerable<IFiltersGroupDTO> GetGroupPreset(int idGroup)
        {
            return _presetsStorage.GetPresetsGroup(idGroup);
        }

        public IEnumerable<GroupPreset> GetGroups()
        {
            return _presetsStorage.GetGroups();
        }

        public void UpdatePresetFavorite(string uuid, bool isFavorite)
        {
            _presetsStorage.UpdatePresetFavorite(uuid, isFavorite);
        }

        public string GetGroupDisplayName(string name)
        {
            return _presetsStorage.GetGroupDisplayName(name);
        }

        public bool IsUserPresetExist(string presetName)
        {
            return _presetsStorage.IsUserPresetExist(presetName);
        }
    }
}
