/*
 * One version-onboarding step tied to a single FilterType. NavigateTo subscribes to the
 * collapser's CollapseStarted event and asks the onboarding executor to open that filter. The
 * first collapse afterward unsubscribes and publishes GoNextVersionOnboarding only when the
 * current instrument has the same filter type. NavigateFrom drops the subscription when the step
 * is left before any collapse.
 */
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Logics.Special;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Prism.Events;
using System.Windows;

namespace Luminar5.EducationCenter.ViewModels
{
    public class VersionFilterStep : IVersionElementStep
    {
        private readonly IVersionOnboardingExecutor _versionOnboardingExecutor;

        private readonly IInstrumentCollapser _instrumentCollapser;

        private readonly IEventAggregator _eventAggregator;

        public FilterType FilterType { get; }

        public VersionFilterStep(FilterType filterType, IVersionOnboardingExecutor versionOnboardingExecutor, 
            IInstrumentCollapser instrumentCollapser, IEventAggregator eventAggregator)
        {
            _versionOnboardingExecutor = versionOnboardingExecutor;
            _instrumentCollapser = instrumentCollapser;
            FilterType = filterType;
            _eventAggregator = eventAggregator;
        }

        public void NavigateTo()
        {
            // Subscribing before navigating means a collapse raised during the navigation itself
            // is still seen.
            _instrumentCollapser.CollapseStarted += OnCollapsed;
            _versionOnboardingExecutor.NavigateToFilter(FilterType);
        }

        public void NavigateFrom()
        {
            _instrumentCollapser.CollapseStarted -= OnCollapsed;
        }

        private void OnCollapsed()
        {
            // The handler removes itself on the first collapse, so a collapse of a different
            // instrument ends this step's listening without advancing.
            _instrumentCollapser.CollapseStarted -= OnCollapsed;

            // A null CurrentInstrument makes the comparison false, so onboarding does not advance.
            if (_instrumentCollapser.CurrentInstrument?.FilterType == FilterType)
            {
                _eventAggregator.GetEvent<GoNextVersionOnboarding>().Publish();
            }
        }
    }
}
