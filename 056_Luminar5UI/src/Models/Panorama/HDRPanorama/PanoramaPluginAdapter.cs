/*
 * Turns the image items handed over by a panorama extension into selectable item view models with
 * EXIF data. It also decides whether HDR bracket settings may be offered, and builds
 * NavigationParams for the dialog. Init must run before GetNavigationParams with HDR settings,
 * because that overload reads the brackets held by the internal PanoramaHDRBracketsModel.
 * GetDeghostReferenceImageIndex also answers from that model.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.ImageProcessing.Primitives;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Models;
using Luminar.UI.Interfaces;
using Luminar5.UI.Models.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Library.Panorama;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Luminar5.UI.Models.Panorama.HDRPanorama
{
    public class PanoramaPluginAdapter : IPanoramaPluginAdapter
    {
        /// <summary>
        /// Created here and shared by Init, the HDR navigation parameters and the deghost index
        /// lookup.
        /// </summary>
        private readonly PanoramaHDRBracketsModel _bracketsModel;
        private readonly IExifLoader _exifLoader;

        public IList<IBracketExtensionItem> PanoramaItems { get; private set; }

        public bool IsHDRSettingsEnabled { get; private set; }

        public string ReferenceImagePath { get; set; }

        public PanoramaPluginAdapter(IExifLoader exifLoader)
        {
            _exifLoader = exifLoader;
            _bracketsModel = new PanoramaHDRBracketsModel();
        }

        public void Init(IList<IPanoramaExtensionItem> items)
        {
            PanoramaItems = CreatePanoramaItems(items);
            // HDR needs at least two items. A null or single-item list always disables it, without
            // asking the brackets model.
            if (items != null && items.Count > 1)
            {
                IsHDRSettingsEnabled = _bracketsModel.IsHDRBracketsWithConditions(PanoramaItems);
            }
            else
            {
                IsHDRSettingsEnabled = false;
            }
            
        }

        /// <summary>
        /// Plain panorama: brackets stay null in the result.
        /// </summary>
        public object GetNavigationParams(List<IDAMImageModel> imagesPaths, PanoramaSettings panoramaSettings)
        {
            return new NavigationParams(imagesPaths, panoramaSettings);
        }

        public object GetNavigationParams(PanoramaSettings panoramaSettings, ExtensionHDRSettings hdrSettings)
        {
            // Uses the model's current Brackets, not the PanoramaItems list.
            return new NavigationParams(_bracketsModel.Brackets, panoramaSettings, hdrSettings);
        }


        public int GetDeghostReferenceImageIndex(string imagePath)
        {
            return _bracketsModel.GetDeghostReferenceImageIndex(imagePath);
        }

        private IList<IBracketExtensionItem> CreatePanoramaItems(IList<IPanoramaExtensionItem> items)
        {
            // An ObservableCollection, so bound views see later adds and removes.
            var result = new ObservableCollection<IBracketExtensionItem>();
            items.ForEachNullSafe(item =>
            {
                var viewModel = CreatePanoramaModelItemViewModel(item);
                // EXIF is read per image path at creation time, so a list of N items makes N
                // reads.
                viewModel.ExifData = _exifLoader.ReadBatchExif(viewModel.ImagePath);
                result.Add(viewModel);
            });
            return result;
        }

        private PanoramaItemViewModel CreatePanoramaModelItemViewModel(IPanoramaExtensionItem item)
        {
            // Every item starts selected, and its ImagePath is taken from the image model.
            return new PanoramaItemViewModel
            {
                ImagePath = item.ImageModel.GetImagePath(),
                Preview = item.Preview,
                ImageModel =item.ImageModel,
                IsSelected = true
            };
        }
    }
}
