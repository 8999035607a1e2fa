using System;
using System.Windows;
using Common.Core.DataModels;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;
using Prism.Events;

namespace Common.RadialGradient.Models
{
    /// <summary>
    /// Draws the radial gradient into the current layout's mask through the document's brush
    /// controller. Moves are previewed or applied; the gradient becomes one history step when the
    /// module is left or the layout changes, unless it was cancelled. Also forwards the mask
    /// commands of the toolbar and the image size, part image and layout changes while navigated
    /// to a document.
    /// </summary>
    public class RadialGradientModel : IRadialModel
    {
        private readonly IRenderManager _renderManager;
        private readonly ILayersManager _layersManager;
        private readonly IEventAggregator _eventAggregator;
        private IImageDocument _document;
        private ILayout _layout;
        private SubscriptionToken _currentLayoutChangedToken;
        private RadialGradientSettingWrapper _setting;
        private bool _isMaskInverted;

        /// <summary>
        /// Whether the layout's mask holds a gradient not yet recorded in the history.
        /// </summary>
        private bool _isGradientChanged;

        public event Action CurrentLayoutChanged;
        public event Action<ImageVary> PartImageCurrentChanged;
        public event Action<Size> ImageSizeChanged;

        public RadialGradientModel(IRenderManager renderManager, ILayersManager layersManager)
        {
            _renderManager = renderManager;
            _layersManager = layersManager;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
        }

        /// <summary>
        /// The orientation of the document's image; unturned while no document is open.
        /// </summary>
        public FlipRotateInfo FlipRotateInfo => _document?.ImageStorage?.FlipRotateInfo ?? new FlipRotateInfo();

        public void NavigateTo(IImageDocument document)
        {
            _document = document;
            _layersManager.SetCurrentModeLayout(document);
            _renderManager.ImageCurrentPartZoomChanged += OnImageCurrentPartZoomChanged;
            _renderManager.ImagesGridSizeChanged += OnImagesGridSizeChanged;
            _currentLayoutChangedToken = _eventAggregator.GetEvent<Core.Events.DocumentEvents.CurrentLayoutChanged>().Subscribe(OnCurrentLayoutChanged, ThreadOption.UIThread);

            CreateBrushController(document.CurrentLayout);

            if (_renderManager.ImageState != null)
            {
                OnImagesGridSizeChanged(_renderManager.ImageState.ImageStateInfo.ImagesGridSize);
            }
        }

        /// <summary>
        /// Records a gradient still pending, then drops the brush controller.
        /// </summary>
        public void NavigateFrom()
        {
            _renderManager.ImageCurrentPartZoomChanged -= OnImageCurrentPartZoomChanged;
            _renderManager.ImagesGridSizeChanged -= OnImagesGridSizeChanged;
            if (_currentLayoutChangedToken != null)
            {
                _eventAggregator.GetEvent<Core.Events.DocumentEvents.CurrentLayoutChanged>().Unsubscribe(_currentLayoutChangedToken);
                _currentLayoutChangedToken = null;
            }
            if (_document == null)
            {
                return;
            }
            SaveGradient();
            _document.BrushService.FreeResources();
            _document = null;
        }

        /// <summary>
        /// False when the control is set up again: the mask no longer holds the last gradient (the
        /// layout changed or the mask was cleared), so there is nothing left to record.
        /// </summary>
        public void SetGradientChanged(bool isChanged)
        {
            _isGradientChanged = isChanged;
            if (!isChanged)
            {
                _setting = null;
            }
        }

        /// <summary>
        /// Radii are fractions of the image size; the ratio is the inner ellipse's width over its
        /// height. A null preview flag applies the gradient.
        /// </summary>
        public void UpdateGradient(Point centerPoint, double angleRadians, float innerRadius, float outerRadius, float axesAspectRatio, bool? isPreview)
        {
            if (_document == null)
            {
                return;
            }
            _setting = new RadialGradientSettingWrapper
            {
                CenterPoint = centerPoint,
                RotationRadians = (float)angleRadians,
                InnerRadius = innerRadius,
                OuterRadius = outerRadius,
                AxesAspectRatio = axesAspectRatio,
                DoInvert = _isMaskInverted
            };
            _isGradientChanged = true;
            _document.BrushService.ApplyRadialGradient(_setting, isPreview == true);
        }

        /// <summary>
        /// Kept for the next gradient; a gradient already drawn is applied again inverted.
        /// </summary>
        public void SetMaskInvert(bool isInverted)
        {
            _isMaskInverted = isInverted;
            if (_document == null || _setting == null)
            {
                return;
            }
            _setting.DoInvert = isInverted;
            _document.BrushService.ApplyRadialGradient(_setting, false);
        }

        /// <summary>
        /// Takes the layout's mask back to where the brush controller started, with no history step.
        /// </summary>
        public void CancelGradient()
        {
            if (_document == null)
            {
                return;
            }
            _document.BrushService.CancelBrush();
            SetGradientChanged(false);
        }

        public void StartReceiveMask() => _document?.BrushService.StartReceiveMask();

        public void StopReceiveMask() => _document?.BrushService.StopReceiveMask();

        public void ClearMask(uint idLayout) => _document.MasksService.ClearMask(_document, idLayout);

        public void InvertMask(uint idLayout) => _document.MasksService.InvertMask(_document, idLayout);

        public void FillMask(uint idLayout) => _document.MasksService.FillMask(_document, idLayout);

        public void CopyMask(uint idLayout) => _document.MasksService.CopyMask(_document, idLayout);

        public void PasteMask(uint idLayout) => _document.MasksService.PasteMask(_document, idLayout);

        private void CreateBrushController(ILayout layout)
        {
            _layout = layout;
            _document.BrushService.CreateMiplBrushController(layout);
            _document.BrushService.SetImageOrientation(FlipRotateInfo);
        }

        /// <summary>
        /// Only a gradient drawn since the last step is recorded. The mask is rendered again before
        /// the step is added, so the step holds the gradient.
        /// </summary>
        private void SaveGradient()
        {
            if (!_isGradientChanged || _setting == null)
            {
                return;
            }
            _layersManager.LayoutMaskUpdate(_document, _layout.ID);
            _document.BrushService.SaveRadialGradient(_document.CancellationToken);
            SetGradientChanged(false);
        }

        /// <summary>
        /// The gradient of the previous layout is recorded before the brush moves to the new one.
        /// </summary>
        private void OnCurrentLayoutChanged(ILayout layout)
        {
            if (_document == null || layout == null || layout.ID == _layout?.ID)
            {
                return;
            }
            SaveGradient();
            CreateBrushController(layout);
            CurrentLayoutChanged?.Invoke();
        }

        private void OnImageCurrentPartZoomChanged(ImageVary image)
        {
            PartImageCurrentChanged?.Invoke(image);
        }

        private void OnImagesGridSizeChanged(Size size)
        {
            ImageSizeChanged?.Invoke(size);
        }
    }
}
