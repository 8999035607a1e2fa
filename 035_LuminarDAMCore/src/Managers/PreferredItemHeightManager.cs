using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Settings;
using Prism.Events;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The gallery's zoom: keeps the chosen thumbnail height in the settings and tells the
    /// galleries, which resize through PreferredItemHeightChanged.
    /// </summary>
    public class PreferredItemHeightManager
    {
        private readonly IDAMSettings _damSettings;
        private readonly IEventAggregator _eventAggregator;

        public PreferredItemHeightManager(IDAMSettings damSettings, IEventAggregator eventAggregator)
        {
            _damSettings = damSettings;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Writes and publishes only on a real change.
        /// </summary>
        public void Zoom(PreferredItemHeightEnum preferredHeight)
        {
            if (_damSettings.SelectedGalleryItemHeight != preferredHeight)
            {
                _damSettings.SelectedGalleryItemHeight = preferredHeight;
                _eventAggregator.GetEvent<PreferredItemHeightChanged>().Publish(preferredHeight);
            }
        }
    }
}
