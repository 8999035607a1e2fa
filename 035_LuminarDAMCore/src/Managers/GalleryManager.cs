using System;
using System.Collections.Generic;
using System.Linq;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Images;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Operations.Images;
using Unity;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.DataModels;
using Common.Infrastructure.Logics;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The gallery's selection: the image that is current and the images selected with it, kept
    /// for the program's parts that act on the selection, and the requests to select an image in
    /// the gallery.
    /// </summary>
    public class GalleryManager
    {
        private readonly List<IDAMImageModel> _multiselectedModels = new List<IDAMImageModel>();

        public IDAMImageModel CurrentSelectedModel { get; private set; }

        /// <summary>
        /// Asks the gallery to make the image current.
        /// </summary>
        public event Action<IDAMImageModel> SelectGalleryImage;

        public event Action MultiselectionChanged;

        /// <summary>
        /// Asks the gallery to make the tutorial image of that id current.
        /// </summary>
        public event Action<int> SelectGalleryTutorialImage;

        /// <summary>
        /// The catalogue is open and the main window ready: the gallery may load its images.
        /// </summary>
        public event Action ReadyForImagesLoading;

        /// <summary>
        /// Moves within the gallery's rows and selections, which the gallery view model carries out.
        /// </summary>
        public event Action NextImageSelected;
        public event Action PreviousImageSelected;
        public event Action UpperImageSelected;
        public event Action LowerImageSelected;
        public event Action FirstInRowImageSelected;
        public event Action LastInRowImageSelected;
        public event Action FirstImageSelected;
        public event Action LastImageSelected;
        public event Action PageUpImageSelected;
        public event Action PageDownImageSelected;
        public event Action AllImagesSelected;
        public event Action AllImagesDeselected;

        private LuminarContainer _currentContainer;

        /// <summary>
        /// Asks the gallery to move to the image above or below the current one.
        /// </summary>
        public void SelectUpperImage() => UpperImageSelected?.Invoke();

        public void SelectLowerImage() => LowerImageSelected?.Invoke();

        /// <summary>
        /// Asks the gallery to move to the image after or before the current one, and to select
        /// all its images or none.
        /// </summary>
        public void SelectNextImage() => NextImageSelected?.Invoke();

        public void SelectPreviousImage() => PreviousImageSelected?.Invoke();

        public void SelectAllImages() => AllImagesSelected?.Invoke();

        public void DeselectAllImages() => AllImagesDeselected?.Invoke();

        /// <summary>
        /// Asks the gallery to move to the first or last image of the current row or of the
        /// gallery, or a screen of rows up or down.
        /// </summary>
        public void SelectFirstInRowImage() => FirstInRowImageSelected?.Invoke();

        public void SelectLastInRowImage() => LastInRowImageSelected?.Invoke();

        public void SelectFirstImage() => FirstImageSelected?.Invoke();

        public void SelectLastImage() => LastImageSelected?.Invoke();

        public void SelectPageUpImage() => PageUpImageSelected?.Invoke();

        public void SelectPageDownImage() => PageDownImageSelected?.Invoke();

        /// <summary>
        /// The preview size that suits the gallery's thumbnail height.
        /// </summary>
        public PreviewSizeEnum PreferredPreviewSize { get; private set; } = PreviewSizeEnum.Size300;

        /// <summary>
        /// The container whose images the gallery shows.
        /// </summary>
        public void SetCurrentContainer(LuminarContainer container)
        {
            _currentContainer = container;
        }

        public void SetPreferredItemHeight(PreferredItemHeightEnum itemHeight)
        {
            PreferredPreviewSize = itemHeight switch
            {
                PreferredItemHeightEnum.Small => PreviewSizeEnum.Size120,
                PreferredItemHeightEnum.Medium => PreviewSizeEnum.Size300,
                _ => PreviewSizeEnum.Large
            };
        }

        /// <summary>
        /// The gallery shows the node's images anew: the selected image, when it is among them and
        /// the caller asks for it, is selected in the gallery again.
        /// </summary>
        public void GalleryImagesUpdated(GalleryImagesUpdatedArgs args, bool needSetSelected)
        {
            if (needSetSelected && CurrentSelectedModel != null && args?.ChildImages?.Contains(CurrentSelectedModel) == true)
            {
                SelectGalleryImage?.Invoke(CurrentSelectedModel);
            }
        }

        /// <summary>
        /// Drops the previews still waiting to be loaded for the gallery's container.
        /// </summary>
        public void ClearImagesPreviewsQueue()
        {
            _currentContainer?.CommonPreviewTaskProvider?.Clear();
            _currentContainer?.GeneratingPreviewTaskProvider?.Clear();
        }

        public void RaiseReadyForImagesLoading()
        {
            ReadyForImagesLoading?.Invoke();
        }

        public void SelectTutorialImageById(int tutorialId)
        {
            SelectGalleryTutorialImage?.Invoke(tutorialId);
        }

        /// <summary>
        /// The image becomes the gallery's current image and its container's selected one; another
        /// image than the current one is announced through SelectedImageModelChanged.
        /// </summary>
        public void SelectImage(IDAMImageModel model, IPreviewImage previewImage = null, bool ignoreDelay = false)
        {
            var isChanged = !Equals(CurrentSelectedModel, model);
            CurrentSelectedModel = model;
            if (_currentContainer?.Storage != null)
            {
                _currentContainer.Storage.SelectedModel = model;
            }
            if (isChanged)
            {
                EventContainer.EventInstance.EventAggregator.GetEvent<SelectedImageModelChanged>().Publish(new SelectedImageChangedParameters(model, _currentContainer));
            }
        }

        public List<IDAMImageModel> GetMultiselectedImageModels()
        {
            lock (_multiselectedModels)
            {
                return _multiselectedModels.ToList();
            }
        }

        /// <summary>
        /// The selected images that can be published: the videos among them are left out.
        /// </summary>
        public List<IDAMImageModel> GetFilteredMultiselectedImageModels()
        {
            return GetMultiselectedImageModels().Where(model => !model.IsVideo).ToList();
        }

        public void AddImageToMultiselectedCollection(IDAMImageModel model, bool raiseMultiselectionChanged = true)
        {
            AddImagesToMultiselectedCollection(new[] { model }, raiseMultiselectionChanged);
        }

        /// <summary>
        /// Images already selected are not added twice.
        /// </summary>
        public void AddImagesToMultiselectedCollection(IEnumerable<IDAMImageModel> models, bool raiseMultiselectionChanged = true)
        {
            lock (_multiselectedModels)
            {
                _multiselectedModels.AddRange(models.Where(x => x != null && !_multiselectedModels.Contains(x)).Distinct());
            }
            if (raiseMultiselectionChanged)
            {
                MultiselectionChanged?.Invoke();
            }
        }

        public void RemoveImageFormMultiSelected(IDAMImageModel model)
        {
            lock (_multiselectedModels)
            {
                _multiselectedModels.Remove(model);
            }
            MultiselectionChanged?.Invoke();
        }

        public void ClearMultiselectedModels()
        {
            lock (_multiselectedModels)
            {
                _multiselectedModels.Clear();
            }
            MultiselectionChanged?.Invoke();
        }

        /// <summary>
        /// Whether the image is a virtual copy with no original or other copy left in the catalogue.
        /// </summary>
        public bool IsLastVirtualCopy(IDAMImageModel model)
        {
            return model is { IsVirtualCopy: true } && IOContainer.Instance.Resolve<IDBManager>() is DBManager dbManager &&
                   dbManager.ExecuteAsync(new IsLastVirtualCopyOperation(model.DBImage)).GetAwaiter().GetResult();
        }
    }
}
