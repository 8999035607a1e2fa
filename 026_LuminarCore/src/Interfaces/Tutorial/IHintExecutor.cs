using System;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics.Special;

namespace Luminar.Core.Interfaces.Tutorial
{
    /// <summary>
    /// Shows the tutorial's hints over the tools: opens the tools a hint names and tells the hints
    /// what the user did.
    /// </summary>
    public interface IHintExecutor
    {
        event Action DevelopCreated;
        event Action HookExport;
        event Action HookBrush;
        event Action<FilterType> HookMode;
        event Action<string> SuggestedTemplateSelected;
        event Action LayerSelected;
        event Action GenEraseApplied;

        void NavigateToFilter(FilterType filterType, AnalyticsEventsEnum? analyticsEvent);
        void NavigateToExport();
        void NavigateToTemplate();
        void NavigateToEdits();
        void NavigateToAddLayer();
        void NavigateToGenErase();

        void HookUserChange(FilterType filterType, IUserAction userAction);
        void UnHookUserChange(FilterType filterType, IUserAction userAction);

        /// <summary>
        /// Told when a tool changes the image.
        /// </summary>
        void InstrumentChanged(FilterType filterType);

        /// <summary>
        /// Told when an export ends.
        /// </summary>
        void ExportFinished();
        void UserSelectSuggestedTemplate(string templateName);
        void UserSelectLayer();
        void UserApplyGenErase();
    }
}
