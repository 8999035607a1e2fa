/*
 * Exposes mask drawing, strokes, mask storage, compare-blind mode and generation requests by
 * forwarding each call unchanged to the erase wrapper. It inherits the shared render gating and
 * event relaying from GenerativeProcessor. The same wrapper instance goes to the base constructor
 * and is also kept here, so the base class's subscriptions and these calls act on one object.
 */
using Common.Core.Interfaces;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.ImageProcessing;
using Prism.Events;

namespace Luminar5.Core.ImageProcessing;

public class GenEraseProcessor : GenerativeProcessor, IGenEraseProcessor
{
    private readonly IGenEraseWrapper _genEraseWrapper;

    /// <summary>
    /// The base constructor runs first. It subscribes to the wrapper's events and may already push
    /// a render context before _genEraseWrapper is assigned here.
    /// </summary>
    public GenEraseProcessor(IGenEraseWrapper genEraseWrapper, IGenerativeRenderManager renderManager, IEventAggregator eventAggregator) : base(genEraseWrapper, renderManager, eventAggregator)
    {
        _genEraseWrapper = genEraseWrapper;
    }

    public void BeginDrawing()
    {
        _genEraseWrapper.BeginDrawing();
    }

    public void SetDrawingMode(BrushModesEnum mode)
    {
        _genEraseWrapper.SetDrawingMode(mode);
    }

    public void ClearMask()
    {
        _genEraseWrapper.ClearMask();
    }

    public void FinishDrawing()
    {
        _genEraseWrapper.FinishDrawing();
    }

    public void FinishStroke()
    {
        _genEraseWrapper.FinishStroke();
    }

    public void GenerateRequest(string prompt, IntSize inferenceSize)
    {
        _genEraseWrapper.GenerateRequest(prompt, inferenceSize);
    }

    public void SetColorProfile(string profile)
    {
        _genEraseWrapper.SetColorProfile(profile);
    }

    public void BeginCompareBlindMode()
    {
        _genEraseWrapper.BeginCompareBlindMode();
    }

    public void FinishCompareBlindMode()
    {
        _genEraseWrapper.FinishCompareBlindMode();
    }

    public void RestoreMask(string maskId)
    {
        _genEraseWrapper.RestoreMask(maskId);
    }

    public void SetShowMask(bool showMask)
    {
        _genEraseWrapper.SetShowMask(showMask);
    }

    public void StartStroke()
    {
        _genEraseWrapper.StartStroke();
    }

    /// <summary>
    /// Returns the wrapper's string unchanged. RestoreMask hands a mask id string back to the same
    /// wrapper.
    /// </summary>
    public string StoreMask()
    {
        return _genEraseWrapper.StoreMask();
    }

    public void Stroke(Offset point, RoundBrushSettings brushSetting)
    {
        _genEraseWrapper.Stroke(point, brushSetting);
    }
}
