/*
 * Links the render manager's image state to listeners in the view. LoadModel first sets up the
 * image state with the view size. It then subscribes to the manager's state-changing and
 * state-changed events and to the space-key event, and pushes the current state info once. State
 * changes are passed on as ImageStateInfoChanged, a pending change becomes
 * VisibilityChange(false), and each space-key event becomes SpacePressedChanged. UnloadModel
 * removes these subscriptions. Unlike GenerativeMoveModel, these methods use ImageState without a
 * null check.
 */
using Common.Core.Interfaces;
using Common.Core.Models.Image;
using Common.Infrastructure.Extensions;
using Common.MVVM;
using Prism.Events;
using System;
using ImageStateInfo = Common.Core.Models.Image.ImageStateInfo;
using KeyDown = Common.UI.Events.KeyDownEvents;

namespace Luminar5.UI.Models.RightPanel.Generative;

public class GenerativeZoomImageModel {
    private readonly IGenerativeRenderManager _renderManager;
    protected readonly IEventAggregator _eventAggregator;
    /// <summary>
    /// Assigned in LoadModel and used by UnloadModel to remove the space-key subscription, so
    /// UnloadModel relies on LoadModel having run first.
    /// </summary>
    private SubscriptionToken _spaceKeyDownEventSubscriptionToken = null!;
    public event System.Action<ImageStateInfo>? ImageStateInfoChanged;
    public event System.Action<bool>? VisibilityChange;
    public event System.Action? SpacePressedChanged;
    /// <summary>
    /// Supplied by the view. When it is unset, LoadModel passes Size.Empty to the image state.
    /// </summary>
    public Func<System.Windows.Size>? GetSizeView;
    public bool IsCanMoveImage => _renderManager.ImageState != null && _renderManager.ImageState.IsCanMoveImage();

    public GenerativeZoomImageModel(IGenerativeRenderManager renderManager, IEventAggregator eventAggregator) {
        _renderManager = renderManager;
        _eventAggregator = eventAggregator;
    }

    public void LoadModel() {
        // GetSizeView must be assigned before this call for the image state to receive the real
        // view size.
        _renderManager.ImageState.LoadMode(RaiseGetSizeView(), true);
        _renderManager.ImageStateInfoChanged += OnImageStateInfoChanged;
        _renderManager.ImageStateInfoChanging += OnImageStateInfoChanging;
        _spaceKeyDownEventSubscriptionToken = _eventAggregator.GetEvent<KeyDown.SpaceKeyEvent>()
            .Subscribe(OnSpaceKeyEvent, ThreadOption.UIThread, false);
        // Listeners get the current state right away instead of waiting for the next change.
        RaiseImageStateInfoChanged(_renderManager.ImageState.ImageStateInfo);
    }

    public void UnloadModel() {
        _renderManager.ImageStateInfoChanging -= OnImageStateInfoChanging;
        _renderManager.ImageStateInfoChanged -= OnImageStateInfoChanged;
        _eventAggregator.GetEvent<KeyDown.SpaceKeyEvent>().Unsubscribe(_spaceKeyDownEventSubscriptionToken);
    }

    public void SetParentGridSize(System.Windows.Size size) {
        _renderManager.ImageState.ParentGridSizeChanged(size);
    }

    public void DpiChanged(double dpi) {
        _renderManager.ImageState.DpiChanged(dpi);
    }

    /// <summary>
    /// The pressed flag is ignored, so listeners are notified on both press and release.
    /// </summary>
    private void OnSpaceKeyEvent(bool isPressed) {
        SpacePressedChanged?.Invoke();
    }

    private void OnImageStateInfoChanged(ImageStateInfo imageStateInfo) {
        RaiseImageStateInfoChanged(imageStateInfo);
    }

    private void OnImageStateInfoChanging() {
        RaiseVisibilityChange();
    }

    private void RaiseImageStateInfoChanged(ImageStateInfo imageStateInfo) {
        ImageStateInfoChanged?.Invoke(imageStateInfo);
    }

    /// <summary>
    /// Always reports false, which hides the view while the image state is changing.
    /// </summary>
    public void RaiseVisibilityChange() {
        VisibilityChange?.Invoke(false);
    }

    private System.Windows.Size RaiseGetSizeView() {
        if (GetSizeView == null) {
            return System.Windows.Size.Empty;
        }

        return GetSizeView();
    }
}
