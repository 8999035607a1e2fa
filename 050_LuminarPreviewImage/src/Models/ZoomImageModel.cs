/*
 * Relays the render manager's scale, zoom-mode, position and images-grid-size changes to its own
 * events, and passes view size changes back to the image state. LoadModel attaches the four
 * render-manager handlers and a UI-thread FlipRotateChanged subscription; UnloadModel detaches
 * them using the stored token. SetCurrentValues pushes the current view size into the image state,
 * then re-raises zoom mode, scale and position from the stored state, so listeners can sync
 * without waiting for a change. A flip or rotate triggers the same resync.
 */
namespace Luminar.PreviewImage.Models
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using Common.Core.Interfaces;
    using Common.Infrastructure.Enums;
    using Common.Infrastructure.Events.FlipRotateEvents;
    using Common.Infrastructure.Logics;
    using Common.Infrastructure.Models;
    using Common.Infrastructure.Models.FlipRotate;
    using Prism.Events;

    public class ZoomImageModel
    {
        private readonly IRenderManager _renderManager;
        protected readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Holds only the token from the latest LoadModel, so LoadModel and UnloadModel need to
        /// alternate for UnloadModel to remove the right subscription.
        /// </summary>
        private SubscriptionToken? _flipRotateChangedSubcriptionToken;

        public event Action<double> ZoomScaleChanged;
        public event Action<ZoomModeEnum> ZoomModeChanged;
        public event Action<Point> ZoomPositionChanged;
        public event Action<SolidColorBrush> BackgroundColorChanged;
        public event Action<Size> ImagesGridSizeChanged;

        public bool SpacePressed { get; private set; }
        public Func<Size>? GetSizeView = null;

        /// <summary>
        /// Yields false when the image state is null instead of throwing.
        /// </summary>
        public bool IsCanMoveImage => _renderManager.ImageState?.IsCanMoveImage() ?? false;

        public ZoomImageModel(IRenderManager renderManager)
        {
            _renderManager = renderManager;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
        }

        public void GridSizeChanged(Size size)
        {
            // Forwards the grid size directly; the render manager reports any resulting change
            // back through its events.
            _renderManager.ImageState.ParentGridSizeChanged(size);
        }

        public void LoadModel()
        {
            _renderManager.ScaleChanged += OnScaleChanged;
            _renderManager.ZoomModeChanged += OnZoomModeChanged;
            _renderManager.PositionChanged += OnPositionChanged;
            _renderManager.ImagesGridSizeChanged += OnImagesGridSizeChanged;

            _flipRotateChangedSubcriptionToken = _eventAggregator.GetEvent<FlipRotateChanged>().
                Subscribe(OnFlipRotateChanged, ThreadOption.UIThread);
        }

        private void OnFlipRotateChanged(FlipRotateInfo flipRotateInfo)
        {
            SetCurrentValues();
        }

        public void UnloadModel()
        {
            _renderManager.ScaleChanged -= OnScaleChanged;
            _renderManager.ZoomModeChanged -= OnZoomModeChanged;
            _renderManager.PositionChanged -= OnPositionChanged;
            _renderManager.ImagesGridSizeChanged -= OnImagesGridSizeChanged;

            // Relies on LoadModel having stored the token; the null-forgiving operator only
            // silences the compiler warning.
            _eventAggregator.GetEvent<FlipRotateChanged>().Unsubscribe(_flipRotateChangedSubcriptionToken!);
        }

        public void SetCurrentValues()
        {
            // An empty view size, as returned when no GetSizeView delegate is set, leaves the grid
            // size untouched; the delegate is invoked a second time to get the value it passes on.
            if (RaiseGetSizeView() != Size.Empty)
            {
                _renderManager.ImageState.ParentGridSizeChanged(RaiseGetSizeView());
            }

            // Raised in the order mode, scale, position, through the same events used for live
            // changes, so listeners cannot tell a resync from a real change.
            OnZoomModeChanged(_renderManager.ImageState.ImageStateInfo.ZoomMode);
            OnScaleChanged(_renderManager.ImageState.ImageStateInfo.Scale);
            OnPositionChanged(_renderManager.ImageState.ImageStateInfo.Position);
        }

        private void OnPositionChanged(Point position)
        {
            RaiseZoomPositionChanged(position);
        }

        private void OnZoomModeChanged(ZoomModeEnum zoomMode)
        {
            RaiseZoomModeChanged(zoomMode);
        }

        private void OnScaleChanged(double scale)
        {
            RaiseZoomScaleChanged(scale);
        }

        private void OnImagesGridSizeChanged(Size size)
        {
            RaiseImagesGridSizeChanged(size);
        }

        private void RaiseZoomPositionChanged(Point newPosition)
        {
            ZoomPositionChanged?.Invoke(newPosition);
        }

        private void RaiseZoomScaleChanged(double scale)
        {
            ZoomScaleChanged?.Invoke(scale);
        }

        private void RaiseZoomModeChanged(ZoomModeEnum zoomMode)
        {
            ZoomModeChanged?.Invoke(zoomMode);
        }

        /// <summary>
        /// Raises no event: it returns Size.Empty when no delegate is set, which SetCurrentValues
        /// treats as no known size.
        /// </summary>
        private Size RaiseGetSizeView()
        {
            if (GetSizeView == null)
            {
                return Size.Empty;
            }

            return GetSizeView.Invoke();
        }

        private void RaiseImagesGridSizeChanged(Size size)
        {
            ImagesGridSizeChanged?.Invoke(size);
        }
    }
}
