/*
 * Builds the image collection and its multiselection set, registers the collection as the gallery
 * manager's image selector, and forwards the manager's selection events to the navigation view
 * model. Model updates, removals and aspect-ratio changes all schedule a delayed size
 * recalculation. When a recalculation finishes, the rows, sorted images, row offsets and header
 * statistics are replaced on the dispatcher, and then the current item is chosen again. Picking an
 * image first leaves every module except Retouch, LayerResManage and Library, then selects the
 * image in the model and may run the Open command.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.MenuItems;
using Common.Infrastructure.Mediators;
using Common.MVVM;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Engine.GraphNodes;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Helpers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Gallery.Collections;
using Luminar.DAM.Gallery.Interfaces;
using Luminar.DAM.Gallery.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.ViewModels;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Gallery.MenuItems.GalleryHeader.Filtering;
using Luminar.DAM.Gallery.Helpers;
using Luminar.DAM.Gallery.ViewModels;
namespace Luminar.DAM.Gallery.VIewModels
{
    public class GalleryViewModel : ObservableItem, INavigateAware, IGalleryImageViewModelUIBehavior
    {
        private readonly IDispatcher _dispatcher;
        private readonly ICommonCommandMediatorContainer _commandMediator;
        private readonly GalleryModel _model;
        private readonly MultiselectedImagesCollection _multiselectedImages;
        /// <summary>
        /// Snapshot of the selected image models, refreshed from the model every time the
        /// multiselection collection changes.
        /// </summary>
        private IReadOnlyCollection<IDAMImageModel> _imagesListToDrop;
        /// <summary>
        /// Set when the current image changes and cleared when the catalog node changes;
        /// SelectImage uses it to decide whether to restore the model's selected image after a
        /// relayout.
        /// </summary>
        private bool _isImageSelectedByUser;
        /// <summary>
        /// This one list instance is given to Navigation at construction, and OnSizesRecalculated
        /// refills it in place, so Navigation always sees the current rows.
        /// </summary>
        private readonly List<GalleryImagesRowViewModel> _imagesRows;

        public GalleryImagesCollection Images { get; }

        public GalleryHeaderViewModel HeaderViewModel { get; }

        public GalleryNavigationViewModel Navigation { get; }

        public GallerySizesViewModel Sizes { get; }

        public IReadOnlyCollection<IDAMImageModel> ImagesListToDrop
        {
            get { return _imagesListToDrop; }
            set
            {
                // The static Equals handles null on either side and skips the notification when
                // the same value is assigned again.
                if (!Equals(_imagesListToDrop, value))
                {
                    _imagesListToDrop = value;
                    RaisePropertyChanged(nameof(ImagesListToDrop));
                }
            }
        }

        public List<GalleryImagesRowViewModel> ImagesRows => _imagesRows;
        /// <summary>
        /// Handed to the sizes view model as the delay for its scheduled tile recalculations.
        /// </summary>
        private readonly System.TimeSpan _tileRecalculationDelay = System.TimeSpan.FromSeconds(0.25);

        public GalleryViewModel(
            DAMLoader loader, 
            IContextMenuItemsFactory menuItemsFactory,
            GalleryManager galleryManager,
            IDispatcher dispatcher,
            INodeManager nodeManager,
            IPreviewManager previewManager,
            IRawJpgPairManager rawJpgPairManager,
            ITaskManager taskManager,
            IDAMSettings damSettings,
            IEventMediatorContainer mediatorContainer,
            IFilterMenuItemsCollection filterSettingsMenuItems,
            IDateIntervalFormatter dateIntervalFormatter,
            Prism.Events.IEventAggregator eventAggregator)
        {
            // Only the manager and the dispatcher are null-checked here; the result of the manager
            // check is discarded.
            galleryManager.OrThrowIfNull(nameof(galleryManager));
            _dispatcher = dispatcher.OrThrowIfNull(nameof(dispatcher));
            nodeManager.NodeNavigator.CurrentNodeChanged += OnNodeChanged;

            // Images wraps the multiselection set and is then installed as the manager's
            // ImageSelector, so the manager and the gallery share one selection state.
            _multiselectedImages = new MultiselectedImagesCollection(galleryManager);
            Images = new GalleryImagesCollection(_multiselectedImages);
            galleryManager.ImageSelector = Images;

            _model = new GalleryModel(
                galleryManager, loader, menuItemsFactory, nodeManager, previewManager, taskManager, rawJpgPairManager, this, damSettings, mediatorContainer, eventAggregator);

            _imagesRows = new List<GalleryImagesRowViewModel>();

            Images.CurrentImageChanged += ImagesOnCurrentImageChanged;

            HeaderViewModel = new GalleryHeaderViewModel(rawJpgPairManager, _model, Images, mediatorContainer, filterSettingsMenuItems, dateIntervalFormatter);

            // The delegate lets Sizes fetch the model's sorted images when it recalculates instead
            // of holding a fixed list.
            Sizes = new GallerySizesViewModel(_tileRecalculationDelay, () => _model.GetSortedImages(), dispatcher);
            Sizes.SizesRecalculated += OnSizesRecalculated;
            Navigation = new GalleryNavigationViewModel(Images, _imagesRows, Sizes);

            _commandMediator = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();

            // Keyboard-style moves from the manager go to Navigation, while select-all and
            // deselect-all act directly on the image collection.
            galleryManager.NextImageSelected += Navigation.OnMoveRightRequested;
            galleryManager.PreviousImageSelected += Navigation.OnMoveLeftRequested;
            galleryManager.UpperImageSelected += Navigation.OnMoveUpRequested;
            galleryManager.LowerImageSelected += Navigation.OnMoveDownRequested;
            galleryManager.FirstInRowImageSelected += Navigation.OnMoveFirstInRowRequested;
            galleryManager.LastInRowImageSelected += Navigation.OnMoveLastInRowRequested;
            galleryManager.FirstImageSelected += Navigation.OnMoveFirstRequested;
            galleryManager.LastImageSelected += Navigation.OnMoveLastRequested;
            galleryManager.PageUpImageSelected += Navigation.OnMovePageUpRequested;
            galleryManager.PageDownImageSelected += Navigation.OnMovePageDownRequested;
            galleryManager.AllImagesSelected += Images.SelectAll;
            galleryManager.AllImagesDeselected += Images.DeselectAll;

            // Model events are hooked only after Sizes and Navigation exist, because their
            // handlers call into Sizes.
            Init(damSettings);
        }

        public void OnNavigateTo(IImageDocument document)
        {
            _model.NavigateTo();
        }

        public void OnNavigateFrom()
        {
            _model.NavigateFrom();
        }

        private void Init(IDAMSettings damSettings)
        {
            _model.ImagesUpdated += OnImagesUpdated;
            _model.ImagesRemoved += OnImagesRemoved;
            _model.PreferredItemHeightChanged += OnPreferredItemHeightChanged;

            // Applies the stored height once, so Sizes starts from the saved setting instead of
            // waiting for a change event.
            OnPreferredItemHeightChanged(damSettings.SelectedGalleryItemHeight);

            _multiselectedImages.CollectionChanged += MultiselectedImagesChanged;
        }
        private void ExitFromImageEditingMode()
        {
            var currentModule = NavigationManager.Instance.GetCurrentModule();

            switch (currentModule)
            {
                // Retouch and LayerResManage keep their module; any other module except Library
                // switches to Library.
                case NavigationToViewEnum.Retouch:
                case NavigationToViewEnum.LayerResManage:
                    break;

                default:
                    if(currentModule != NavigationToViewEnum.Library )
                    {
                        NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Library);
                        // Pumps the Windows Forms message queue so the module switch is processed
                        // before the selection goes on.
                        System.Windows.Forms.Application.DoEvents();
                    }
                    break;
            }
        }
        private void ImagesOnCurrentImageChanged(GalleryImageViewModel selectedItem)
        {
            
            // Runs before the open check, so CanOpenCurrentImage sees the module after any switch.
            // For example, coming from Retouch means no switch and no Open, while any other
            // editing module switches to Library and then opens.
            ExitFromImageEditingMode();

            _isImageSelectedByUser = true;
            // A null item passes null for both the model and the preview.
            _model.SelectImage(selectedItem?.Model.DamModel, selectedItem?.Model?.PreviewImage);
            OpenCurrentImage();

            // The reference check keeps Navigation from being updated again when the change
            // already came from Navigation.
            if (!ReferenceEquals(selectedItem, Navigation.SelectedImage))
            {
                Navigation.UpdateSelected(selectedItem);
            }
        }

        private void OnPreferredItemHeightChanged(PreferredItemHeightEnum preferredHeight)
        {
            // Turns the enum setting into the cell height that Sizes lays rows out with.
            int cellHeight = PreferredItemHeightHelper.ToCellHeight(preferredHeight);
            Sizes.PreferredItemHeight = cellHeight;
        }

        private void MultiselectedImagesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ImagesListToDrop = _model.GetSelectedImageModels();
        }

        private void OnNodeChanged(CatalogNodeModel nodeModel)
        {
            // The header update is queued on the dispatcher, but the flag below is cleared at
            // once, before that update runs.
            _dispatcher.InvokeAsync(() => HeaderViewModel.SetCurrentNode(nodeModel));
            _isImageSelectedByUser = false;
        }

        private void OnImagesUpdated()
        {
            // Updates and removals both feed the same delayed recalculation rather than relaying
            // out immediately.
            Sizes.ScheduleSizesRecalculation(true);
        }

        private void OnImagesRemoved()
        {
            Sizes.ScheduleSizesRecalculation(true);
        }

        private void OpenCurrentImage()
        {
            if (CanOpenCurrentImage())
            {
                // Runs the shared Open command from the common command mediator.
                _commandMediator.FilesCommands.Open.Execute();
            }
        }

        private bool CanOpenCurrentImage()
        {
            var currentModule = NavigationManager.Instance.GetCurrentModule();
            return currentModule == NavigationToViewEnum.Library
                   || currentModule == NavigationToViewEnum.LayerResManage;

        }

        private void OnSizesRecalculated(List<GalleryImageViewModel> sortedImages, List<GalleryImagesRowViewModel> rows)
        {
            // Offsets are gathered before marshalling, on the thread that raised the event.
            var rowsOffsets = rows.Select(x => x.VerticalOffset).ToArray();

            // Invoke is synchronous, so the caller waits until the UI state has been replaced.
            _dispatcher.Invoke(() =>
            {
                // Order matters here: the rows are replaced before the images, the offsets follow
                // the new rows, the statistics are read from the replaced collection, and
                // selection comes last so its index lookup uses the new order.
                ImagesRows.Clear();
                ImagesRows.AddRange(rows);

                Images.Replace(sortedImages);
                Navigation.SetRowsOffsets(rowsOffsets);

                HeaderViewModel.UpdateImagesStatistic(Images.Count, Images.MinImageDate, Images.MaxImageDate);
                SelectImage();
            });
        }

        private void SelectImage()
        {

            // Stays -1 when the collection is empty or the user has not picked an image since the
            // last node change. A selected model that is missing from the new list also gives -1,
            // because FirstOrDefault returns null and IndexOf then finds nothing.
            int indexToSelect = -1;

            if (Images.HasItems() && _isImageSelectedByUser)
            {
               var model = Images.FirstOrDefault(x => ReferenceEquals(x.Model.DamModel, _model.GetSelectedImageModel()));            
               indexToSelect = Images.IndexOf(model);                 
            }

            Images.SetCurrentItemByIndex(indexToSelect);
        }

        #region IGalleryImageViewModelUIBehavior implementation

        void IGalleryImageViewModelUIBehavior.UIAspectRatioChanged()
        {
            // A tile's aspect-ratio change triggers the same delayed relayout as an image update.
            Sizes.ScheduleSizesRecalculation(true);
        }

        #endregion
    }
}
