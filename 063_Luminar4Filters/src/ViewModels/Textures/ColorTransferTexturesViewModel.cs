/*
 * Builds the popup for choosing a reference texture. The constructor creates the texture list and
 * routes the list's selection changes to the base handler. It then builds a filtering view over
 * that list and sets PopupItems to the filter, the list and a margin. The steps must keep this
 * order because the filtering view model takes the TextureItemsCollection that was just created.
 */
using System.Collections.ObjectModel;
using Luminar4.Filters.Interfaces;
using Luminar4.Filters.Models.Textures;
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces;
using Prism.Events;

namespace Luminar4.Filters.ViewModels.Textures
{
    public class ColorTransferTexturesViewModel : BaseImageTexturesViewModel
    {
        protected override string DefaultTextureBitmapName => string.Empty;

        public override string HeaderText => Common.Localizer.Helpers.TranslatorExtension.Translate("Reference Selection");
        
        public ColorTransferTexturesViewModel(ColorTransferTexturesModel model, ITexturesStorage storage,
            TextureLoader textureLoader, IPreviewLoader previewLoader, IEventAggregator eventAggregator,
            IProcessingStatusReporter processingReporter) : base(model)
        {
            InitPopupItems(model, storage, textureLoader, previewLoader, eventAggregator, processingReporter);
        }

        private void InitPopupItems(ColorTransferTexturesModel model, ITexturesStorage storage, TextureLoader textureLoader, 
            IPreviewLoader previewLoader, IEventAggregator eventAggregator, IProcessingStatusReporter processingReporter)
        {
            TextureItemsCollection = new ColorTransferCollectionViewModel(model, storage, textureLoader, previewLoader, 
                eventAggregator, processingReporter);
            // Subscribing here lets every selection made in the list reach the base
            // OnSelectedTextureChanged handler.
            TextureItemsCollection.SelectedTextureChanged += OnSelectedTextureChanged;

            // Passes the base Model property, which was set by base(model). This line must run
            // after TextureItemsCollection is assigned, because that collection is passed in.
            TextureFilteringViewModel = new ColorTransferFilteringViewModel(Model, TextureItemsCollection);

            // The popup shows its entries in this order: filter, texture list, then an empty
            // margin item that carries no data.
            ObservableCollection<IPopupItem>
                popupItems = new ObservableCollection<IPopupItem>
                {
                    TextureFilteringViewModel,
                    TextureItemsCollection,
                    new MarginViewModel(),
                };
            PopupItems = popupItems;
        }
    }
}
