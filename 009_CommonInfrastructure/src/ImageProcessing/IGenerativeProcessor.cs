/*
 * Contract for a disposable generative processor. Callers set a render context, feed generated
 * responses back in and store or restore states. Data, requests, restored states and export
 * requests come out through the events.
 */
using System;
using Common.ImageProcessing.Primitives;

namespace Common.Infrastructure.ImageProcessing
{
    /// <summary>
    /// A generative tool's processor over the engine: its renders, requests, answers and states.
    /// </summary>
    public interface IGenerativeProcessor : IDisposable
    {
        event Action<OutState> StateRestored;
        event Action<GenerativeData> DataChanged;
        event Action<GenerativeData> UnderlayDataChanged;
        event Action<RequestInput> RequestGenerated;
        event Action<IExportImageInfo> ExportRequested;

        string ProcessorGuid { get; }

        /// <summary>
        /// One response can enter in two ways, as a string or as an image file path, each with the
        /// inference size.
        /// </summary>
        void ApplyGeneratedResponse(string response, IntSize inferenceSize);

        void ApplyGeneratedResponseByPath(string imagePath, IntSize inferenceSize);

        IntSize GetCanvasSize();

        void InitRender(ImageContext context);

        void InitUnderlayRender(int maxSide);

        void RestoreState(string stateId);

        void SetRenderContext(ImageContext context);

        string StoreState();

        void GenerateDataForExport();

        bool IsInInitialState();

        void StartRender();

        void StopRender();
    }
}
