/*
 * Shared base of the erase and expand wrappers: render setup from an ImageContext, state storage
 * by string id, compare blind mode, applying a generated response as a string or by image path,
 * and export, with results delivered through five events.
 */
using System;
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base;

public interface IGenerativeProcessorWrapper : IDisposable
{
    event Action<OutState> StateRestored;

    event Action<GenerativeData> DataChanged;

    event Action<GenerativeData> UnderlayDataChanged;

    event Action<RequestInput> RequestGenerated;

    event Action<IExportImageInfo> ExportRequested;

    IntSize GetCanvasSize();

    void InitRender(ImageContext context);

    void InitUnderlayRender(int maxSide);

    void SetRenderContext(ImageContext context);

    string StoreState();

    void RestoreState(string stateId);

    void BeginCompareBlindMode();

    void FinishCompareBlindMode();

    /// <summary>
    /// Both apply calls take the inference size with the response, so the size used for the request
    /// has to be passed again.
    /// </summary>
    void ApplyGeneratedResponse(string response, IntSize inferenceSize);

    void ApplyGeneratedResponseByPath(string imagePath, IntSize inferenceSize);

    void GenerateDataForExport();

    void SetColorProfile(string profile);

    bool IsInInitialState();
}
