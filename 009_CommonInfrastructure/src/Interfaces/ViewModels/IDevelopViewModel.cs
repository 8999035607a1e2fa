using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics.Special;

namespace Common.Infrastructure.Interfaces.ViewModels
{
    /// <summary>
    /// The view model of the develop tool.
    /// </summary>
    public interface IDevelopViewModel
    {
        /// <summary>
        /// Opens the filter's panel; the analytics event, when given, is sent for it.
        /// </summary>
        void ExpandFilter(FilterType filterType, AnalyticsEventsEnum? analyticsEvent);

        /// <summary>
        /// Opens the tool's panel, in its mask mode when asked, or the view that navigation names.
        /// </summary>
        void ExpandInstrument(FilterType filterType, AnalyticsEventsEnum? analyticsEvent, bool navigateToMaskMode, NavigationToViewEnum navigation);

        /// <summary>
        /// Lets the tutorial follow, or stop following, the user's changes in the filter.
        /// </summary>
        void HookUserChange(FilterType filterType, Interfaces.Filters.IUserAction userAction);

        void UnHookUserChange(FilterType filterType, Interfaces.Filters.IUserAction userAction);
    }
}
