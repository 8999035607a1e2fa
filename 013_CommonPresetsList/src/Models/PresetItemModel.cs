/*
 * Wraps one filters-group preset for a preset list and keeps a live preview of it for the open
 * image document. The constructor stores the group and normalises its amount. UpdateDocument then
 * pairs the current document with a cloned group in a PresetUpdateDTO and asks the presets service
 * for a preview. When that DTO raises PreviewUpdated, OnPreviewUpdated forwards the image through
 * ImageSourceChanged, but only if it belongs to the document still held. Helpers expose the preset
 * file location and a file dialog filter.
 */
using Common.Core.Containers;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Files.Helpers;
using Common.Localizer.Helpers;
using System;
using System.Windows.Media.Imaging;

namespace Common.PresetsList.Models
{
    public class PresetItemModel
    {
        private readonly IPresetsService _presetService;
        /// <summary>
        /// Null while no document is attached; otherwise it holds the document, the group sent for
        /// preview and the PreviewUpdated subscription, which must be released before it is
        /// replaced.
        /// </summary>
        private PresetUpdateDTO _updateDTO;

        public PresetItemModel(IPresetsService presetsService, IFiltersGroupDTO dto)
        {
            _presetService = presetsService
                ?? throw new ArgumentNullException(nameof(presetsService));

            DTO = dto;
            // Starts at -1 until a caller assigns a position.
            Position = -1;

            // Round-trips the amount through whole percent, which truncates it to hundredths:
            // 0.567 becomes 56 and is stored back as 0.56.
            SetAmount((int)(dto.Amount * 100));
        }

        public uint ID { get; }
        public IFiltersGroupDTO DTO { get; private set; }
        public int Position { get; set; }
        public bool IsUserPreset => DTO.IdGroup == 2;


        public event Action<BitmapSource> ImageSourceChanged;

        /// <summary>
        /// Takes a percentage, so 75 stores 0.75.
        /// </summary>
        internal void SetAmount(int value) => DTO.Amount = value * 0.01;


        internal IImageDocument GetDocument()
            => _updateDTO?.Document;
        internal void UpdateDocument(IImageDocument document)
        {
            // Unsubscribing first stops the old DTO from pushing previews into this item after it
            // is replaced.
            if (_updateDTO != null)
            {
                _updateDTO.PreviewUpdated -= OnPreviewUpdated;
            }

            if (document != null)
            {
                _updateDTO = new PresetUpdateDTO(document, DTO.Clone());
                _updateDTO.PreviewUpdated += OnPreviewUpdated;
                // Requests the first preview right away for the new document.
                UpdatePreviewPreset();
            }
            else
            {
                _updateDTO = null;
            }
        }

        /// <summary>
        /// Compares the current layer's group Uuid with this preset's; a missing document, layer or
        /// group makes the left side null.
        /// </summary>
        internal bool GetIsCurrentPreset() 
            => _updateDTO?.Document?.CurrentLayer?.FiltersGroup?.Uuid == DTO.Uuid;

        internal void UpdatePreviewPreset()
        {
            if (_updateDTO?.Document != null)
            {
                UpdatePresetPreview(_presetService, _updateDTO);
            }
        }

        internal void ShowInfolder()
        {
            FileSystemHelper.FileSelect(DTO.PresetFilePath);
        }
        internal string GetPresetDialogFilter()
        {
            var presetExtension = AppStorages.AppSettings.GetPresetExtension(true);
            var title = "<AppName> Look File"
                .Translate()
                .ReplaceAppName();

            // With title T and extension E this yields "T (*E)|*E", the description|pattern form
            // that file dialogs expect.
            return string.Format("{0} (*{1})|*{1}", title, presetExtension);
        }
        internal void UpdateFiltersGroup(IFiltersGroupDTO filtersGroupDTO)
        {
            // Replaces the group reference only; the _updateDTO built earlier keeps the clone it
            // was given until UpdateDocument runs again.
            DTO = filtersGroupDTO;
        }

        private void OnPreviewUpdated(PresetUpdateResult result)
        {
            // Ignores late results for a document that has since been swapped out or detached.
            if (_updateDTO?.Document == result.Document)
            {
                ImageSourceChanged?.Invoke(result.Image);
            }
        }

        private static void UpdatePresetPreview(IPresetsService presetsService, PresetUpdateDTO updateDTO)
        {
            presetsService.GetPreviewForPreset(updateDTO);
        }
    }
}
