/*
 * Generative erase contract: the shared processor wrapper plus a drawing mode with strokes, mask
 * storage by string id, and a request built from a prompt and an inference size.
 */
using System;
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base;

public interface IGenEraseWrapper : IGenerativeProcessorWrapper, IDisposable
{
    void BeginDrawing();

    void FinishDrawing();

    void StartStroke();

    void Stroke(Offset point, RoundBrushSettings brushSetting);

    void FinishStroke();

    void SetShowMask(bool showMask);

    void SetDrawingMode(BrushModesEnum mode);

    void ClearMask();

    string StoreMask();

    void RestoreMask(string maskId);

    void GenerateRequest(string prompt, IntSize inferenceSize);
}
