using Common.Core.Models.Instruments.Settings;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics.Special;

namespace Common.Core.Interfaces.Instruments
{
    /// <summary>
    /// The model of an editing tool.
    /// </summary>
    public interface IInstrumentModel
    {
        FilterType FilterType { get; }

        /// <summary>
        /// The tool is among the locked tools: those the licence or the installed extensions leave
        /// unavailable.
        /// </summary>
        bool IsFilterTypeInLockedTools { get; }

        void SendAnalyticsEvent(AnalyticsEventsEnum analyticsEvent, object additionalData = null);

        /// <summary>
        /// The id of the edit the tool works on; empty when it has none.
        /// </summary>
        string EditId { get; }

        /// <summary>
        /// The settings of the brush that paints the tool's mask.
        /// </summary>
        IInstrumentBrushSettings BrushSettings { get; }

        /// <summary>
        /// Readies the tool's edit for drawing its mask.
        /// </summary>
        void PrepareModelForEditMask();

        IDescriptionInfo GetDescriptionInfo(FilterType filterType);

        void NavigateToMask();

        void NavigateToAdjustments(int previousFilterTabIndex, int filterTabIndex);

        /// <summary>
        /// The sun rays' centre is being placed on the image.
        /// </summary>
        void NavigateToSunRays();

        /// <summary>
        /// The tool's edit was changed from outside the tool: its values are read again.
        /// </summary>
        void OnEditUpdated();

        /// <summary>
        /// Whether the tool's edit differs from its defaults.
        /// </summary>
        bool IsFilterChanged();
    }
}
