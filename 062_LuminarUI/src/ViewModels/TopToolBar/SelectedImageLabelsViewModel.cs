/*
 * Exposes toolbar label state for the selected image: whether the RAW/JPG pair label and the
 * virtual-copy label are visible, and the copy's number. It tracks selection through the
 * aggregator and attaches to the selected image's RawJpgAndVirtualCopyChanged event. It takes the
 * pair display mode from the selection's container or from a mediator event. Each change calls
 * Update, which copies the pair type, the index and virtual-copy visibility from the image.
 * Setters for these inputs re-raise the derived visibility properties only when a value changes.
 */
using Common.Infrastructure.Interfaces;
using Common.MVVM;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.Enums;
using Prism.Events;
using System;

namespace Luminar.UI.ViewModels.TopToolBar
{
    /// <summary>
    /// Toolbar labels for the selected image
    /// </summary>
    public class SelectedImageLabelsViewModel : ObservableItem
    {
        private readonly IEventSubscription _rawJpgPairDisplayOptionChangedSubscription;
        private readonly GalleryManager _galleryManager;
        private IDAMImageModel _selectedImageModel;
        private bool _hasSelectedImage;
        private bool _isVirtualCopy;
        private int _virtualCopyIndex;
        private RawJpgPairDisplayOptions _rawJpgMode;
        private RawJpgType _rawJpgType;

        public bool HasSelectedImage
        {
            get => _hasSelectedImage;
            // The callback runs only when the value changes, re-raising the derived label
            // properties that depend on this one.
            private set => SetProperty(ref _hasSelectedImage, value, RaiseLabelVisibilityProperties);
        }

        public bool IsVirtualCopy
        {
            get => _isVirtualCopy;
            private set => SetProperty(ref _isVirtualCopy, value, RaiseLabelVisibilityProperties);
        }

        public int VirtualCopyIndex
        {
            // The index is stored zero-based and exposed one-based: an image index of 0 is shown
            // as 1, and the cleared state also reads 1.
            get => _virtualCopyIndex + 1;
            private set => SetProperty(ref _virtualCopyIndex, value);
        }

        public RawJpgPairDisplayOptions RawJpgMode
        {
            get => _rawJpgMode;
            private set => SetProperty(ref _rawJpgMode, value, RaiseLabelVisibilityProperties);
        }

        public RawJpgType RawJpgType
        {
            get => _rawJpgType;
            private set => SetProperty(ref _rawJpgType, value, RaiseLabelVisibilityProperties);
        }

        /// <summary>
        /// Example: when the display mode is Both, no pair label is shown. In any other mode, the
        /// label shows for a selected image whose type is not NotBound.
        /// </summary>
        public bool IsRawJpgLabelVisible => HasSelectedImage && RawJpgMode != RawJpgPairDisplayOptions.Both && RawJpgType != RawJpgType.NotBound;

        public bool HasVisibleLabels => IsRawJpgLabelVisible || IsVirtualCopy;

        public SelectedImageLabelsViewModel(
            IEventAggregator eventAggregator,
            GalleryManager galleryManager,
            IEventMediatorContainer eventMediatorContainer)
        {
            _galleryManager = galleryManager;
            eventAggregator.GetEvent<SelectedImageModelChanged>()
                .Subscribe(OnSelectedImageChanged, ThreadOption.UIThread, true);
            // If the mediator container, the event group or the event is missing, the
            // null-conditional chain yields null and no mode updates arrive from this source.
            _rawJpgPairDisplayOptionChangedSubscription =
                eventMediatorContainer?.GetEvents<RawJpgPairEventsGroup>()
                    ?.RawJpgPairDisplayOptionChanged
                    ?.Subscribe(OnRawJpgPairDisplayOptionChanged);
            // Sets the starting labels: no image, NotBound, index 0 and not a virtual copy.
            // RawJpgMode keeps the enum's default value.
            ClearSelectedImage();
        }

        private void OnSelectedImageChanged(SelectedImageChangedParameters parameters)
        {
            SetSelectedImage(parameters?.SelectedModel);
            // The mode is taken from the container only when a pair manager is present; otherwise
            // the previous mode stays.
            if (parameters?.LuminarContainer?.RawJpgPairManager != null)
            {
                RawJpgMode = parameters.LuminarContainer.RawJpgPairManager.RawJpgPairDisplayOption;
            }
        }

        private void OnRawJpgAndVirtualCopyChanged()
        {
            Update();
        }

        private void OnRawJpgPairDisplayOptionChanged(RawJpgPairDisplayOptions rawJpgMode)
        {
            RawJpgMode = rawJpgMode;
            Update();
        }

        private void SetSelectedImage(IDAMImageModel imageModel)
        {
            // Reselecting the same reference returns early, which avoids tearing down and
            // re-adding the handler.
            if (_selectedImageModel == imageModel)
            {
                return;
            }

            // Detaches from the old image and resets every label before the new one is assigned.
            // When null is passed, the labels are left in this cleared state.
            ClearSelectedImage();
            _selectedImageModel = imageModel;
            if (_selectedImageModel != null)
            {
                _selectedImageModel.RawJpgAndVirtualCopyChanged += OnRawJpgAndVirtualCopyChanged;
                HasSelectedImage = true;
                Update();
            }
        }

        private void ClearSelectedImage()
        {
            if (_selectedImageModel == null)
            {
                // Do Nothing
            }
            else
            {
                _selectedImageModel.RawJpgAndVirtualCopyChanged -= OnRawJpgAndVirtualCopyChanged;
            }

            _selectedImageModel = null;
            HasSelectedImage = false;
            RawJpgType = RawJpgType.NotBound;
            VirtualCopyIndex = 0;
            IsVirtualCopy = false;
        }

        private void Update()
        {
            // With no image selected, events leave the cleared values untouched.
            if (_selectedImageModel != null)
            {
                RawJpgType = _selectedImageModel.RawJpgType;
                VirtualCopyIndex = _selectedImageModel.VirtualCopyIndex;
                IsVirtualCopy = GetIsVirtualCopyVisible();
            }
        }

        private void RaiseLabelVisibilityProperties()
        {
            RaisePropertyChanged(nameof(IsRawJpgLabelVisible));
            RaisePropertyChanged(nameof(HasVisibleLabels));
        }

        private bool GetIsVirtualCopyVisible()
        {
            // Images that are not virtual copies never show the label.
            if (_selectedImageModel.IsVirtualCopy == false)
            {
                return false;
            }

            try
            {
                // The label is hidden only when the gallery confirms this is the last virtual
                // copy. A null gallery manager yields null, which is not true, so the label shows.
                return _galleryManager?.IsLastVirtualCopy(_selectedImageModel) != true;
            }
            catch (NullReferenceException)
            {
                // If the check throws NullReferenceException, the label is shown rather than
                // hidden.
                return true;
            }
        }
    }
}
