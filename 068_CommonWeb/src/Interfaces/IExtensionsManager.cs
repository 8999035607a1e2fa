using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;

namespace Common.Web.Interfaces
{
    /// <summary>
    /// Which paid extensions, filters and assets the user has bought and installed, and the shop
    /// where the rest are had.
    /// </summary>
    public interface IExtensionsManager
    {
        event Action HDRMergeInstalled;

        event Action FocusStackingInstalled;

        event Action UpscaleInstalled;

        event Action PanoramaInstalled;

        event Action BackgroundRemovalInstalled;

        event Action FiltersInstalled;

        event Action PaidFiltersAvailabilityChanged;

        event Action AutoDevelopAvailabilityChanged;

        event Action AiAssistantAvailabilityChanged;

        event Action PhotoRestorationAvailabilityChanged;

        event Action GenEraseAvailabilityChanged;

        event Action GenSwapAvailabilityChanged;

        event Action GenExpandAvailabilityChanged;

        event Action UpdateAssetsLocks;

        bool IsHDRMergeInstalled { get; }

        bool IsFocusStackingInstalled { get; }

        bool IsUpscaleInstalled { get; }

        bool IsPanoramaInstalled { get; }

        bool IsBackgroundRemovalInstalled { get; }

        bool IsHDRMergeAvailable { get; }

        bool IsFocusStackingAvailable { get; }

        bool IsUpscaleAvailable { get; }

        bool IsPanoramaAvailable { get; }

        bool IsBackgroundRemovalAvailable { get; }

        bool IsGenEraseAvailable { get; }

        bool IsGenSwapAvailable { get; }

        bool IsGenExpandAvailable { get; }

        bool IsPhotoRestorationAvailable { get; }

        bool IsAutoDevelopAvailable { get; }

        bool IsSmartSearchAvailable { get; }

        bool IsWebSpacesAvailable { get; }

        bool IsAIAssistantAvailable { get; }

        bool IsCrossDeviceEditingAvailable { get; }

        bool IsColorMaskingAvailable { get; }

        bool IsAllExtentionAvailable { get; }

        /// <summary>
        /// The paid filters that are installed.
        /// </summary>
        IReadOnlyList<FilterType> FiltersAvailableList { get; }

        /// <summary>
        /// The installed asset packs; each value is the name of the pack's folder.
        /// </summary>
        IReadOnlyDictionary<string, string> AssetsInstalledList { get; }

        bool IsFilterAvailable(FilterType filterType);

        void GoToShop();

        void GoToMarketplaceShop(string collectionGuid);

        Task RemoveInstalledAssetAsync(string assetGuid);

        void RaiseHRDMergeInstalled();

        void RaiseFocusStackingInstalled();

        void RaiseUpscaleInstalled();

        void RaiseBackgroundRemovalInstalled();

        void RaisePanoramaInstalled();

        void RaiseGenEraseAvailabilityChanged();

        void RaiseGenSwapAvailabilityChanged();

        void RaiseGenExpandAvailabilityChanged();

        void RaisePhotoRestorationAvailabilityChanged();

        void RaiseUpdateTemplates();

        /// <summary>
        /// The names of the installed extensions, as the shop's pages are told them.
        /// </summary>
        IReadOnlyList<string> GetInstalledProductsInfo();
    }
}
