using Common.Infrastructure.Events.ExportEvents;
using Common.Infrastructure.Events.PopupEvents;
using Common.Infrastructure.Events.ShareEvents;
using Common.Infrastructure.Logics;
using Prism.Events;

namespace Common.TabMenu.Models
{
    /// <summary>
    /// Passes the action chosen in the share popup to the program as an event, and closes the popup.
    /// </summary>
    public class SelectActionModel
    {
        private readonly IEventAggregator _eventAggregator = EventContainer.EventInstance.EventAggregator;

        public void ShareFacebook()
        {
            _eventAggregator.GetEvent<ShareToFacebook>().Publish(true);
        }

        public void ShareTwitter()
        {
            _eventAggregator.GetEvent<ShareToTwitter>().Publish(true);
        }

        public void ShareEmail()
        {
            _eventAggregator.GetEvent<ShareByEmail>().Publish(true);
        }

        public void Export()
        {
            _eventAggregator.GetEvent<OpenExportDialog>().Publish();
        }

        /// <summary>
        /// The blurred popup closes on this event.
        /// </summary>
        public void ClosePopup()
        {
            _eventAggregator.GetEvent<PopupActionSelectedEvent>().Publish(true);
        }
    }
}
