/*
 * Builds the sky selection popup. The constructor creates a SkyItemsCollectionViewModel over the
 * replacement storage and hooks its selection changes to the base handler. It then wraps that list
 * in a SkyFilteringViewModel and assembles PopupItems. The end of the popup depends on
 * applicationInfo.IsChineseVersion: when it is false, a separator and a marketplace download
 * button follow the list; otherwise only a margin follows.
 */
using System.Collections.ObjectModel;
using Luminar4.Filters.Interfaces;
using Luminar4.Filters.Models.Textures;
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Prism.Events;
using Common.Localizer.Helpers;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class SkyReplacementTexturesViewModel : BaseImageTexturesViewModel
    {
        /// <summary>
        /// File name handed to the base class for the default texture bitmap.
        /// </summary>
        protected override string DefaultTextureBitmapName => "default_sky_image@2x.png";

        public override string HeaderText => TranslatorExtension.Translate("Sky Selection");

        public SkyReplacementTexturesViewModel(SkyReplacementTexturesModel model, ISkyReplacementTexturesStorage storage, TextureLoader textureLoader,
            IPreviewLoader previewLoader, IAssetsLoader assetsLoader, ILicenseChecker licenseChecker, IEventAggregator eventAggregator,
            IProcessingStatusReporter processingReporter, IApplicationInfo applicationInfo)
            : base(model)
        {
            InitPopupItems(model, storage, textureLoader, previewLoader, assetsLoader, licenseChecker, eventAggregator, processingReporter, applicationInfo);
        }

        private void InitPopupItems(SkyReplacementTexturesModel model, ISkyReplacementTexturesStorage storage, TextureLoader textureLoader, 
            IPreviewLoader previewLoader, IAssetsLoader assetsLoader, ILicenseChecker licenseChecker, IEventAggregator eventAggregator,
            IProcessingStatusReporter processingReporter, IApplicationInfo applicationInfo)
        {
            // The same eventAggregator is passed on to the list and later to the download button.
            TextureItemsCollection = new SkyItemsCollectionViewModel(model, storage, textureLoader, previewLoader, assetsLoader, licenseChecker, eventAggregator, processingReporter);
            TextureItemsCollection.SelectedTextureChanged += OnSelectedTextureChanged;

            // Uses the base Model property and must come after the list assignment, because it
            // takes TextureItemsCollection as its input.
            TextureFilteringViewModel = new SkyFilteringViewModel(Model, TextureItemsCollection);
            var popupItems = new ObservableCollection<IPopupItem>
            {
                TextureFilteringViewModel,
                TextureItemsCollection,
            };

            // Example: with IsChineseVersion false, the popup holds four items (filter, list,
            // separator, download button); with it true, it holds three (filter, list, margin).
            if (!applicationInfo.IsChineseVersion)
            {
                popupItems.Add(new SeparatorViewModel());
                popupItems.Add(new DownloadSkyButtonViewModel(eventAggregator));
            }
            else
            {
                popupItems.Add(new MarginViewModel());
            }

            PopupItems = popupItems;
        }
    }
}
