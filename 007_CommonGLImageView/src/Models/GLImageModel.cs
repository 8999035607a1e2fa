/*
 * Forwards the render manager's image, image-state and update events, plus the flip-rotate event
 * from the shared event aggregator, to the view through its own events and callbacks. LoadModel
 * attaches all handlers and then replays the current state, and UnloadModel detaches them. The two
 * must be called in pairs, because calling LoadModel twice in a row would forward every render
 * manager event twice.
 */
using System;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Models.Image;
using Common.Infrastructure.Events.FlipRotateEvents;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;
using Prism.Events;

namespace Common.GLImageView.Models
{
    /// <summary>
    /// Relays what the render manager draws (current and original image, image size,
    /// orientation) to the GL image view while it is loaded.
    /// </summary>
    public class GLImageModel
    {
        private readonly IRenderManager _renderManager;
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Held so the aggregator subscription can be removed on unload; null while unloaded.
        /// </summary>
        private SubscriptionToken _flipRotateChangedToken;

        public event Action<ImageVary> ImageCurrentChanged;
        public event Action<ImageVary> ImageOriginalChanged;
        public event Action<ImageOrientationEnum> ImageOrientationChanged;
        public event Action<bool> GridLinesVisibilityChanged;

        /// <summary>
        /// A public delegate field, not an event, so assigning it replaces any handler set before.
        /// </summary>
        public Action<System.Drawing.Size> ImageSizeChanged;

        /// <summary>
        /// Called after each finished render, when the document's content may have changed.
        /// </summary>
        public Action DocumentContentChanged;

        public GLImageModel(IRenderManager renderManager)
        {
            _renderManager = renderManager;
            // Uses the process-wide event aggregator rather than one passed in.
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
        }

        /// <summary>
        /// Subscribes, then sends the images and size the render manager already holds.
        /// </summary>
        public void LoadModel()
        {
            _renderManager.ImageCurrentChanged += OnImageCurrentChanged;
            _renderManager.ImageOriginalChanged += OnImageOriginalChanged;
            _renderManager.ImageStateInfoChanged += OnImageStateInfoChanged;
            _renderManager.ImageUpdated += OnImageUpdated;
            // Flip-rotate changes are delivered on the UI thread, whatever thread publishes them.
            _flipRotateChangedToken = _eventAggregator.GetEvent<FlipRotateChanged>().Subscribe(OnFlipRotateChanged, ThreadOption.UIThread);

            // Handlers are attached first, so a change made while the current values are being
            // read is still forwarded. The replay gives the view the state it missed before
            // loading.
            OnImageCurrentChanged(_renderManager.GetImageCurrent());
            OnImageOriginalChanged(_renderManager.GetImageOriginal());
            // Without image state the size is not sent, and the view gets it on the next state
            // change.
            if (_renderManager.ImageState != null)
            {
                OnImageStateInfoChanged(_renderManager.ImageState.ImageStateInfo);
            }
        }

        public void UnloadModel()
        {
            _renderManager.ImageCurrentChanged -= OnImageCurrentChanged;
            _renderManager.ImageOriginalChanged -= OnImageOriginalChanged;
            _renderManager.ImageStateInfoChanged -= OnImageStateInfoChanged;
            _renderManager.ImageUpdated -= OnImageUpdated;
            if (_flipRotateChangedToken != null)
            {
                _eventAggregator.GetEvent<FlipRotateChanged>().Unsubscribe(_flipRotateChangedToken);
                // Clearing the token makes a second unload skip the aggregator call.
                _flipRotateChangedToken = null;
            }
        }

        private void OnImageCurrentChanged(ImageVary image)
        {
            ImageCurrentChanged?.Invoke(image);
        }

        private void OnImageOriginalChanged(ImageVary image)
        {
            ImageOriginalChanged?.Invoke(image);
        }

        private void OnImageStateInfoChanged(ImageStateInfo imageStateInfo)
        {
            ImageSizeChanged?.Invoke(imageStateInfo.ImagePixelSize);
        }

        private void OnImageUpdated()
        {
            DocumentContentChanged?.Invoke();
        }

        private void OnFlipRotateChanged(FlipRotateInfo flipRotateInfo)
        {
            // Passes only the orientation difference, not the full flip-rotate info.
            ImageOrientationChanged?.Invoke(flipRotateInfo.FlipRotateDiff);
        }
    }
}
