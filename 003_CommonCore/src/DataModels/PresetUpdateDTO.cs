/*
 * Carries a document and a preset for a preset update. It raises PreviewUpdated through the
 * dispatcher resolved from the container at construction, so handlers run wherever that dispatcher
 * invokes them.
 */
using System;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.ApplicationEnvironment;
using Unity;

namespace Common.Core.DataModels
{
    public class PresetUpdateDTO
    {
        private readonly IDispatcher _dispatcher;

        /// <summary>
        /// Chains to the protected constructor first, so the dispatcher exists before any report.
        /// </summary>
        public PresetUpdateDTO(IImageDocument document, IFiltersGroupDTO preset):this()
        {
            Document = document;
            Preset = preset;
        }

        protected PresetUpdateDTO()
        {
            _dispatcher = IOContainer.Instance.Resolve<IDispatcher>();
        }

        public IImageDocument Document { get; }
        public IFiltersGroupDTO Preset { get; }

        public event Action<PresetUpdateResult> PreviewUpdated;

        public void ReportPreviewUpdated(PresetUpdateResult result)
        {
            _dispatcher.Invoke(() => PreviewUpdated?.Invoke(result));
        }
    }
}
