using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;

namespace Common.Infrastructure.ImageProcessing
{
    /// <summary>
    /// The generative erase: the mask drawn over what is to be erased, and its request.
    /// </summary>
    public interface IGenEraseProcessor : IGenerativeProcessor
    {
        void BeginDrawing();

        void SetDrawingMode(BrushModesEnum mode);

        void ClearMask();

        void FinishDrawing();

        void FinishStroke();

        void GenerateRequest(string prompt, IntSize inferenceSize);

        void SetColorProfile(string profile);

        void BeginCompareBlindMode();

        void FinishCompareBlindMode();

        void RestoreMask(string maskId);

        void SetShowMask(bool showMask);

        void StartStroke();

        string StoreMask();

        void Stroke(Offset point, RoundBrushSettings brushSetting);
    }
}
