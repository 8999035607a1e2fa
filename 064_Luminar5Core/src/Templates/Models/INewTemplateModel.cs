/*
 * A single template: its image, Guid, type and collection Guid, its selection and amount, and
 * preview generation and readiness. It also holds favorite and user-preset ordering and file
 * actions such as deleting or showing it in Explorer. Directory, SetImage, UpdateIsChangedAsync
 * and CreateTemporaryTemplate's peers are internal, so only this assembly reaches them. It is
 * disposable, so the owner must release it when done.
 */
using System.IO.Abstractions;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Images;
using Common.Infrastructure.ImageProcessing;

namespace Luminar5.Core.Templates.Models;

public interface INewTemplateModel : IDisposable, ISuggestedItem, IFavoriteItem, ISortedItem
    {
        event Action<bool> SelectionChanged;

        event Action RenameRequested;

        event Action UpdateTemplates;

        event Action<PresetSettings, bool, bool> PreviewExistsChanged;

        LazyImageControl LazyImage { get; }

        bool IsSelected { get; set; }

        string Guid { get; }

        TemplateType TemplateType { get; }

        Task<bool> GetIsChangedAsync();

        bool IsEditing();

        bool Select();

        /// <summary>
        /// Variant of Select that also takes an amount; both return a bool outcome.
        /// </summary>
        bool SelectWithSetAmount(float amount);

        void ExitLookPreviewMode();

        void EnterPreviewMode();

        void ResetAmount();

        internal IDirectoryInfo Directory { get; }

        IPreviewImage GetPresetPreviewImage(PresetSettings presetSettings);

        bool TryDelete();

        void Edit();

        internal void SetImage(LazyImageControl lazyImage);

        internal Task UpdateIsChangedAsync();

        event Action<bool> Edited;

        bool GetIs(TemplateType templateType);

        void DeleteWithDialog(bool removeFromStorage = false);

        void ShowInExplorer();

        /// <summary>
        /// amount defaults to 1.0f, so calling with no argument asks for full-strength settings.
        /// </summary>
        PresetSettings GetPresetSettings(float amount = 1.0f);

        void UpdateName(string name);

        event Action<string> NameChanged;

        event Action<float> AmountChanged;

        void SetAmountFromState(float amount);

        string AnalyticsName { get; }

        bool IsPromo { get; set; }

        string TemplateCollectionGuid { get; set; }

        void AddUserPresetToStorage();

        void RemoveUserPresetFromStorage();

        void UpdateUserPresetOrder(double order);

        void UpdateFavoriteOrder(double order);

        void RaiseRenameRequested();

        void GoToShop();

        void GoToMarketplaceShop();

        /// <summary>
        /// The generator is passed on each call; cancelling the token is how the caller stops this
        /// work.
        /// </summary>
        void GeneratePreview(IPresetPreviewGenerator presetPreviewGenerator, CancellationToken cancellationToken);

        void UpdateAmount(float amount);

        /// <summary>
        /// Unlike UpdateAmount, this also needs the image Guid and a cancellation token.
        /// </summary>
        void UpdatePreviewAmount(string imageGuid, CancellationToken cancellationToken, float amount);

        void SetIsPreviewReady(PresetSettings presetSettings, bool value);
    }
