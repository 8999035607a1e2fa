using Common.Core.Events.DocumentEvents;
using Prism.Events;

namespace Common.PresetsList.Models.PresetPreview.Cache
{
    /// <summary>
    /// The presets' rendered previews: clearing them tells the looks to render theirs anew.
    /// </summary>
    public class PresetPreviewManager : IPresetPreviewManager
    {
        private readonly IEventAggregator _eventAggregator;

        public PresetPreviewManager(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void ClearCache()
        {
            _eventAggregator.GetEvent<PresetsPreviewUpdated>().Publish();
        }
    }
}
