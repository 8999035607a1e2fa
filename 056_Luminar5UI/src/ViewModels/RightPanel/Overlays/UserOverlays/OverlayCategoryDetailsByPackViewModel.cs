using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Luminar5.Core.Overlays.Models;
using Luminar5.Core.Overlays.Serialization;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Factories;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.UserOverlays
{
    /// <summary>
    /// View model for overlay category that has packs.
    /// </summary>
    internal class OverlayCategoryDetailsByPackViewModel : BaseOverlayCategoryViewModel
    {
        private readonly IOverlaysDeserializer _overlaysDeserializer;
        
        /// <inheritdoc />
        public OverlayCategoryDetailsByPackViewModel(IOverlayCategoryModel categoryModel, 
            OverlayViewModelsFactory overlayViewModelsFactory,
            IOverlaysDeserializer overlaysDeserializer, IEventAggregator eventAggregator, IImageComposerStorage composerStorage) 
            : base(categoryModel, overlayViewModelsFactory, eventAggregator, composerStorage)
        {
            _overlaysDeserializer = overlaysDeserializer;
            // The subscription is removed in Dispose; without that the deserializer would keep
            // this view model alive and keep rebuilding its packs.
            overlaysDeserializer.OverlaysChanged += OnOverlaysChanged;
        }

        private void OnOverlaysChanged(IOverlayCategoryModel categoryModel, OverlayType type)
        {
            // Only a change to this view's own category (matched by overlay type) is taken. The
            // category is replaced before the packs are rebuilt so that GetPacks reads the new model.
            if (type != CategoryModel.OverlayType)
            {
                return;
            }
            CategoryModel = categoryModel;
            Packs = GetPacks();
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            _overlaysDeserializer.OverlaysChanged -= OnOverlaysChanged;
            base.Dispose();
        }
    }
}
