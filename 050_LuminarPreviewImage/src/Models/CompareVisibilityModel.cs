/*
 * Forwards two visibility signals to listeners, each gated by a permission flag taken from control
 * settings. Compare visibility comes from the render manager's IsCompareVisibleChanged, and
 * quick-compare visibility comes from a Prism aggregator event handled on the UI thread. The
 * aggregator subscription is made once in the constructor, while the render-manager handler is
 * attached in LoadModel and detached in UnloadModel. Until LoadModel runs, both flags are false,
 * so quick-compare notifications that arrive earlier are dropped.
 */
namespace Luminar.PreviewImage.Models
{
    using System;
    using Common.Core.Interfaces;
    using Common.Core.Interfaces.ImageView;
    using Common.Infrastructure.Enums;
    using Common.Infrastructure.Events;
    using Common.Infrastructure.Logics;
    using Prism.Events;

    public class CompareVisibilityModel
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IRenderManager _renderManager;
        private bool _isCanCompare;
        private bool _isCanQuickCompare;

        public event Action<bool> CompareVisibilityChanged;
        public event Action<bool> QuickCompareVisibilityChanged;

        public CompareVisibilityModel(IRenderManager renderManager)
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _renderManager = renderManager;

            Init();
        }

        public void LoadModel(IControlSettings controlSettings)
        {
            _isCanCompare = controlSettings.IsCanCompare;
            _isCanQuickCompare = controlSettings.IsCanQuickCompare;

            // Each LoadModel call adds the handler again, so without an UnloadModel between two
            // loads every change would be raised once per attachment.
            _renderManager.IsCompareVisibleChanged += OnImageCompareVisibilityChanged;

            // After subscribing, the image state's compare visibility is reset to false; any
            // notification the render manager raises for that reset reaches listeners only when
            // IsCanCompare is set.
            SetCurrentValues();
        }

        public void UnloadModel()
        {
            _renderManager.IsCompareVisibleChanged -= OnImageCompareVisibilityChanged;
        }

        private void Init()
        {
            _eventAggregator.GetEvent<ImageQuickCompareVisibilityChangedEvent>().
                Subscribe(OnImageQuickCompareVisibilityChanged, ThreadOption.UIThread);
        }

        private void SetCurrentValues()
        {
            _renderManager.ImageState.SetIsCompareVisible(false);
        }

        private void OnImageCompareVisibilityChanged(bool isVisible)
        {
            // When the permission is off, changes are dropped rather than reported as false.
            if (_isCanCompare)
            {
                RaiseCompareVisibilityChanged(isVisible);
            }
        }

        private void OnImageQuickCompareVisibilityChanged(bool isVisible)
        {
            if (_isCanQuickCompare)
            {
                RaiseQuickCompareVisibilityChanged(isVisible);
            }
        }

        private void RaiseCompareVisibilityChanged(bool isVisible)
        {
            CompareVisibilityChanged?.Invoke(isVisible);
        }

        private void RaiseQuickCompareVisibilityChanged(bool isVisible)
        {
            QuickCompareVisibilityChanged?.Invoke(isVisible);
        }
    }
}
