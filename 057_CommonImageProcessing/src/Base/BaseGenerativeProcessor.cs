/*
 * Publishes a generative processor's results through events. Subclasses call the protected
 * helpers, and each helper invokes its event only when a handler is attached and keeps nothing
 * otherwise, so handlers must be attached before work begins. Dispose forwards to the subclass's
 * DisposeNative.
 */
using System;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;

namespace Common.ImageProcessing.Base
{
    public abstract class BaseGenerativeProcessor : IGenerativeProcessorWrapper
    {
        #region Events

        public event Action<OutState> StateRestored;

        public event Action<GenerativeData> DataChanged;

        public event Action<GenerativeData> UnderlayDataChanged;

        public event Action<RequestInput> RequestGenerated;

        public event Action<IExportImageInfo> ExportRequested;

        /// <summary>
        /// Raises StateRestored with the OutState, though the helper's name differs from the
        /// event's.
        /// </summary>
        protected void RaiseOutStateRestored(OutState state)
        {
            if (StateRestored != null)
                StateRestored(state);
        }

        protected void RaiseDataChanged(GenerativeData data)
        {
            if (DataChanged != null)
                DataChanged(data);
        }

        protected void RaiseUnderlayDataChanged(GenerativeData data)
        {
            if (UnderlayDataChanged != null)
                UnderlayDataChanged(data);
        }

        /// <summary>
        /// Raises RequestGenerated; the helper's name adds "Data" but the payload is the
        /// RequestInput itself.
        /// </summary>
        protected void RaiseRequestDataGenerated(RequestInput requestInput)
        {
            if (RequestGenerated != null)
                RequestGenerated(requestInput);
        }

        protected void RaiseExportRequested(IExportImageInfo exportImageData)
        {
            if (ExportRequested != null) ExportRequested(exportImageData);
        }
        #endregion

        /// <summary>
        /// A response can be applied from its string or from an image file path; both forms take
        /// the inference size as an IntSize.
        /// </summary>
        public abstract void ApplyGeneratedResponse(string response, IntSize inferenceSize);
        public abstract void ApplyGeneratedResponseByPath(string imagePath, IntSize inferenceSize);
        public abstract IntSize GetCanvasSize();
        public abstract void InitRender(ImageContext context);
        public abstract void BeginCompareBlindMode();
        public abstract void FinishCompareBlindMode();
        public abstract void InitUnderlayRender(int maxSide);
        public abstract void RestoreState(String stateId);
        public abstract void SetRenderContext(ImageContext context);
        public abstract String StoreState();
        public abstract void GenerateDataForExport();
        public abstract void SetColorProfile(String profile);
        public abstract bool IsInInitialState();

        protected abstract void DisposeNative();

        /// <summary>
        /// All cleanup is left to DisposeNative.
        /// </summary>
        public void Dispose()
        {
            DisposeNative();
        }
    }
}
