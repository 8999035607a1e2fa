using System;
using Common.Core.Interfaces;
using Common.Core.Models.Image;
using Common.UI.Events.KeyDownEvents;
using Prism.Events;

namespace Luminar5.UI.Models.RightPanel
{
    /// <summary>
    /// Relays the panorama view's image state changes and the space key to its zoom view model, and
    /// hands the view's size and dpi on to the image state.
    /// </summary>
    public class PanoramaZoomImageModel
    {
        private readonly IPanoramaRenderManager _renderManager;
        private readonly IEventAggregator _eventAggregator;
        private SubscriptionToken _spaceKeyToken;

        public event Action<ImageStateInfo> ImageStateInfoChanged;
        public event Action<bool> VisibilityChange;
        public event Action SpacePressedChanged;

        public Func<System.Windows.Size> GetSizeView;

        public PanoramaZoomImageModel(IPanoramaRenderManager renderManager, IEventAggregator eventAggregator)
        {
            _renderManager = renderManager;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Loads the view's size into the image state and pushes the current state at once.
        /// </summary>
        public void LoadModel()
        {
            _renderManager.ImageState.LoadMode(GetSizeView?.Invoke() ?? System.Windows.Size.Empty, true);
            _renderManager.ImageStateInfoChanged += OnImageStateInfoChanged;
            _spaceKeyToken = _eventAggregator.GetEvent<SpaceKeyDownEvent>().Subscribe(OnSpaceKey, ThreadOption.UIThread);
            OnImageStateInfoChanged(_renderManager.ImageState.ImageStateInfo);
        }

        public void UnloadModel()
        {
            _renderManager.ImageStateInfoChanged -= OnImageStateInfoChanged;
            if (_spaceKeyToken != null)
            {
                _eventAggregator.GetEvent<SpaceKeyDownEvent>().Unsubscribe(_spaceKeyToken);
                _spaceKeyToken = null;
            }
        }

        public void SetParentGridSize(System.Windows.Size size)
        {
            _renderManager.ImageState.ParentGridSizeChanged(size);
        }

        public void DpiChanged(double dpi)
        {
            _renderManager.ImageState.DpiChanged(dpi);
        }

        /// <summary>
        /// Hides the zoomed images while the image state changes.
        /// </summary>
        public void RaiseVisibilityChange()
        {
            VisibilityChange?.Invoke(false);
        }

        private void OnSpaceKey()
        {
            SpacePressedChanged?.Invoke();
        }

        private void OnImageStateInfoChanged(ImageStateInfo imageStateInfo)
        {
            ImageStateInfoChanged?.Invoke(imageStateInfo);
        }
    }
}
