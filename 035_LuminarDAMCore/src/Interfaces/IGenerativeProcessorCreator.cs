/*
 * Builds generative erase and expand processors and exposes a CurrentProcessor, which
 * CleanCurrentProcessor clears. Each kind can be built from a catalog image model or from an
 * existing image composer, and each build also takes an event aggregator and a cancellation token.
 * Events report image and zoom data, preview exports, generated requests, restored states, the
 * start and end of loading, and export requests.
 */
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.ImageProcessing;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Infrastructure.DataModels;
using Prism.Events;
using System;
using System.Threading;

namespace Luminar.DAM.Core.Interfaces
{
    public interface IGenerativeProcessorCreator
    {
        event Action<GenerativeData> ImageDataChanged;
        event Action<RenderImageArgs> PreviewExportChanged;
        event Action<GenerativeData> ImageZoomDataChanged;
        event Action<RequestInput> RequestGenerated;
        event Action<OutState> StateRestored;
        event Action ProcessorLoading;
        /// <summary>
        /// ProcessorLoaded passes a bool, while ProcessorLoading passes nothing.
        /// </summary>
        event Action<bool> ProcessorLoaded;
        event Action<IExportImageInfo> ExportRequested;

        IGenerativeProcessor CurrentProcessor { get; }

        IGenEraseProcessor CreateGenEraseProcessor(
            IDAMImageModel imageModel,
            IEventAggregator eventAggregator,
            CancellationToken token);

        IGenEraseProcessor CreateGenEraseProcessor(
            Common.Infrastructure.ImageProcessing.Composer.IImageComposer composer,
            IEventAggregator eventAggregator,
            CancellationToken token);

        IGenExpandProcessor CreateGenExpandProcessor(
            IDAMImageModel imageModel,
            IEventAggregator eventAggregator,
            CancellationToken token);

        IGenExpandProcessor CreateGenExpandProcessor(
            Common.Infrastructure.ImageProcessing.Composer.IImageComposer composer,
            IEventAggregator eventAggregator,
            CancellationToken token);

        void CleanCurrentProcessor();
    }
}
