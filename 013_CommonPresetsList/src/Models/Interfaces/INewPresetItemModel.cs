using System;
using System.Threading;
using System.Threading.Tasks;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Images;

namespace Common.PresetsList.Models.Interfaces
{
    /// <summary>
    /// One preset file in a template's folder: applying it to the open image, its favourite and
    /// order marks, its name and its previews.
    /// </summary>
    public interface INewPresetItemModel : IDisposable
    {
        string Uuid { get; }

        string Name { get; }

        /// <summary>
        /// The preset file.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// The folder that holds the preset file.
        /// </summary>
        string DirectoryName { get; }

        bool IsSelected { get; set; }

        bool IsFavorite { get; }

        bool IsPreviewReady { get; set; }

        DateTime AddToFavoritesDate { get; }

        double FavoritesOrder { get; }

        double PresetOrder { get; }

        /// <summary>
        /// Applies the preset to the open image at the amount (1 is full strength); false when it
        /// was not applied.
        /// </summary>
        bool ApplyTemplate(float amount);

        /// <summary>
        /// Whether the open image's edits differ from the preset.
        /// </summary>
        Task<bool> GetIsChangedAsync();

        /// <summary>
        /// Stores the favourite mark; isFavorite comes back as it was stored.
        /// </summary>
        void UpdateFavorite(ref bool isFavorite, DateTime addToFavoritesDate, double favoritesOrder);

        void UpdatePresetFavoriteOrder(double order);

        void UpdateUserPresetOrder(double order);

        void UpdateName(string name);

        void AddUserPresetToStorage();

        void RemoveUserPresetFromStorage();

        void UpdatePreview(PresetSettings presetSettings, bool isPreviewReady);

        void ShowSinglePreview(PresetSettings presetSettings);

        void StopShowSinglePreview();

        IPreviewImage GetPresetPreviewImage(PresetSettings presetSettings);

        void GeneratePreview(IPresetPreviewGenerator presetPreviewGenerator, PresetSettings presetSettings,
            CancellationToken cancellationToken, bool isAmountChange);
    }
}
