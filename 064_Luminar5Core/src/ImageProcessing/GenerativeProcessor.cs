/*
 * Connects a generative processing wrapper to the rest of the app. It re-raises the wrapper's
 * data, underlay, request, export and state-restore events as its own, forwards commands, and
 * keeps the wrapper's render context in step with the visible part of the image. Rendering is
 * gated by _isRender, which is switched on only when the wrapper's canvas size equals the current
 * image size. That check runs at construction and on each RenderInitialized. After that, every
 * ImageStateInfoChanged pushes a fresh context built from the visible rect and zoom size. Dispose
 * removes every subscription and disposes the wrapper.
 */
using System;
using Common.Core.Interfaces;
using Common.Core.Models.Image;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Common.UI.Events;
using Common.UI.Events.SystemEvents;
using Prism.Events;

namespace Luminar5.Core.ImageProcessing;

public class GenerativeProcessor : IGenerativeProcessor
{
    private readonly IGenerativeProcessorWrapper _generativeWrapper;
    private readonly IGenerativeRenderManager _renderManager;
    private readonly IEventAggregator _eventAggregator;
    /// <summary>
    /// Kept so Dispose can remove the monitor color profile subscription from the event aggregator.
    /// </summary>
    private readonly SubscriptionToken _colorProfileChangedToken;
    /// <summary>
    /// False until StartRender or a successful RenderInitialized. While false, image state changes
    /// do not update the wrapper's context.
    /// </summary>
    private bool _isRender;

    public event Action<OutState> StateRestored;
    public event Action<GenerativeData> DataChanged;
    public event Action<GenerativeData> UnderlayDataChanged;
    public event Action<RequestInput> RequestGenerated;
    public event Action<IExportImageInfo> ExportRequested;

    public GenerativeProcessor(IGenerativeProcessorWrapper generativeWrapper,
        IGenerativeRenderManager renderManager, IEventAggregator eventAggregator)
    {
        // A new GUID per instance; nothing else in this class reads it.
        ProcessorGuid = Guid.NewGuid().ToString();
        _generativeWrapper = generativeWrapper;
        _renderManager = renderManager;
        _eventAggregator = eventAggregator;
        // Handlers are attached before RenderInitialized runs below, so events raised during that
        // first context push already reach this object's listeners.
        _generativeWrapper.DataChanged += OnDataChanged;
        _generativeWrapper.UnderlayDataChanged += OnUnderlayDataChanged;
        _generativeWrapper.RequestGenerated += OnRequestGenerated;
        _generativeWrapper.ExportRequested += OnExportRequested;
        _generativeWrapper.StateRestored += OnStateRestored;
        _renderManager.ImageStateInfoChanged += OnImageStateInfoChanged;
        _renderManager.RenderInitialized += OnRenderInitialized;
        // Only the profile path from the payload is passed on, through OnColorProfileChanged to
        // the wrapper.
        _colorProfileChangedToken = _eventAggregator
            .GetEvent<MonitorColorProfileChanged>()
            .Subscribe(payload => OnColorProfileChanged(payload.ColorProfilePath));
        
        // Tries to start rendering at once in case the canvas already matches the image. If it
        // does not, rendering waits for the render manager's RenderInitialized event.
        RenderInitialized();
    }

    public string ProcessorGuid { get; private set; }

    public void ApplyGeneratedResponse(string response, IntSize inferenceSize)
    {
        _generativeWrapper.ApplyGeneratedResponse(response, inferenceSize);
    }

    public void ApplyGeneratedResponseByPath(string imagePath, IntSize inferenceSize)
    {
        _generativeWrapper.ApplyGeneratedResponseByPath(imagePath, inferenceSize);
    }

    public IntSize GetCanvasSize()
    {
        return _generativeWrapper.GetCanvasSize();
    }

    public void InitRender(ImageContext context)
    {
        _generativeWrapper.InitRender(context);
    }

    public void InitUnderlayRender(int maxSide)
    {
        _generativeWrapper.InitUnderlayRender(maxSide);
    }

    public virtual void RestoreState(string stateId)
    {
        _generativeWrapper.RestoreState(stateId);
    }

    public void SetRenderContext(ImageContext context)
    {
        _generativeWrapper.SetRenderContext(context);
    }

    public string StoreState()
    {
        return _generativeWrapper.StoreState();
    }

    public void GenerateDataForExport()
    {
        _generativeWrapper.GenerateDataForExport();
    }

    public bool IsInInitialState()
    {
        return _generativeWrapper.IsInInitialState();
    }

    /// <summary>
    /// Only sets the flag and pushes no context; the next image state change or RenderInitialized
    /// does that.
    /// </summary>
    public void StartRender()
    {
        _isRender = true;
    }

    public void StopRender()
    {
        _isRender = false;
    }

    private void OnDataChanged(GenerativeData data)
    {
        DataChanged?.Invoke(data);
    }

    private void OnRenderInitialized()
    {
        RenderInitialized();
    }

    private void RenderInitialized()
    {
        // If sizes differ or the image size is unknown, nothing changes. _isRender is not cleared
        // here, so an earlier StartRender stays in effect.
        if (!IsNativeCanvasInSync())
        {
            return;
        }

        StartRender();
        RaiseUpdateComposer();
    }

    private void OnUnderlayDataChanged(GenerativeData data)
    {
        UnderlayDataChanged?.Invoke(data);
    }

    private void OnRequestGenerated(RequestInput request)
    {
        RequestGenerated?.Invoke(request);
    }

    private void OnExportRequested(IExportImageInfo image)
    {
        ExportRequested?.Invoke(image);
    }

    private void OnStateRestored(OutState state)
    {
        StateRestored?.Invoke(state);
    }

    private void OnImageStateInfoChanged(ImageStateInfo imageStateInfo)
    {
        // Viewport changes are ignored until rendering is started, so the wrapper is not sent
        // contexts for a canvas that does not match the image.
        if (!_isRender)
        {
            return;
        }

        RaiseUpdateComposer();
    }

    private void RaiseUpdateComposer()
    {
        // Builds the context from the current viewport and hands it straight to the wrapper; no
        // copy is kept here.
        var context = GetMoveContext();
        _generativeWrapper.SetRenderContext(context);
    }

    private bool IsNativeCanvasInSync()
    {
        IntSize canvasSize = _generativeWrapper.GetCanvasSize();
        // Any null link in this chain gives null, which the next line treats as out of sync.
        IntSize? imageSize = _renderManager.ImageStorage?.ImageInfo?.CurrentImageSize;

        // Both width and height must match. For example, a 4000×3000 canvas against a 4000×2999
        // image keeps rendering off.
        return imageSize.HasValue && imageSize.Value == canvasSize;
    }

    private void OnColorProfileChanged(string profile)
    {
        _generativeWrapper.SetColorProfile(profile);
    }

    /// <summary>
    /// Detaches only the wrapper and render manager handlers. The event aggregator subscription is
    /// removed in Dispose, so a subclass calling this alone still receives color profile changes.
    /// </summary>
    protected void Unsubscribe()
    {
        _generativeWrapper.DataChanged -= OnDataChanged;
        _generativeWrapper.UnderlayDataChanged -= OnUnderlayDataChanged;
        _generativeWrapper.RequestGenerated -= OnRequestGenerated;
        _generativeWrapper.ExportRequested -= OnExportRequested;
        _generativeWrapper.StateRestored -= OnStateRestored;
        _renderManager.ImageStateInfoChanged -= OnImageStateInfoChanged;
        _renderManager.RenderInitialized -= OnRenderInitialized;
    }

    private ImageContext GetMoveContext()
    {
        // For example, a visible rect at (100, 50) of 800×600 is passed on as the context rect
        // unchanged, paired with whatever zoom size the image state reports for 800×600.
        IntRect contextRect = _renderManager.ImageState.GetVisibleImageRect();
        IntSize zoomSize = _renderManager.ImageState.GetZoomImageSize(contextRect.Size);
        IntRect intRect = new IntRect(contextRect.X, contextRect.Y, contextRect.Width, contextRect.Height);
        IntSize intSize = new IntSize(zoomSize.Width, zoomSize.Height);

        return new ImageContext(intSize, intRect);
    }

    /// <summary>
    /// Unsubscribes before disposing the wrapper so no wrapper event can reach this object during
    /// or after its disposal.
    /// </summary>
    public virtual void Dispose()
    {
        Unsubscribe();
        _eventAggregator.GetEvent<MonitorColorProfileChanged>().Unsubscribe(_colorProfileChangedToken);
        // The token is released only after the explicit unsubscribe on the line above.
        _colorProfileChangedToken.Dispose();
        _generativeWrapper.Dispose();
    }
}
