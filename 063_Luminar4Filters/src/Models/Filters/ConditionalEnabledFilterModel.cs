/*
 * Gates a filter's applicability on a condition that subclasses supply, and re-checks it while the
 * filter panel is expanded. StartExpand subscribes to the current image composer's
 * DetectionChanged event and checks the condition at once, and StartCollapse unsubscribes. Each
 * check computes GetEnabledCondition on the calling thread, then sends the result through the
 * dispatcher. There the cached _isEnabled flag is updated, and FilterApplicableChanged fires only
 * when the value really changes. CanEnableFilter and GetFilterApplicable both read that cached
 * flag, so they show the last dispatched result, not a fresh check.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Filters;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Prism.Events;

namespace Luminar4.Filters.Models.Filters;

public abstract class ConditionalEnabledFilterModel : FilterModel
{
    private readonly IDispatcher _dispatcher;
    private readonly IImageComposerStorage _composerStorage;
    /// <summary>
    /// Starts false, so the filter reports not applicable until a dispatched check sets it to true.
    /// </summary>
    private bool _isEnabled;

    public override event Action<bool>? FilterApplicableChanged;

    public override bool CanEnableFilter => _isEnabled;

    public ConditionalEnabledFilterModel(
        IFilterDTO filter,
        IEffectsFactory effectsFactory,
        IImageComposerStorage composerStorage,
        IDispatcher dispatcher,
        IEditsManager editsManager,
        IMaskManager maskManager,
        IFiltersAvailabilityProvider filtersAvailabilityProvider,
        IEventAggregator eventAggregator,
        IDescriptionInfoProvider descriptionInfoProvider,
        IFreemiumFeatureHelper freemiumFeaturesHelper) 
            : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeaturesHelper)
    {
        _composerStorage = composerStorage;
        _dispatcher = dispatcher;
    }

    public override void StartExpand()
    {
        // With no current composer, nothing is subscribed and no check runs, so the flag keeps its
        // last value.
        if(_composerStorage.CurrentImageComposer != null)
        {
            _composerStorage.CurrentImageComposer.DetectionChanged += OnDetectionChanged;
            CheckFilterIsEnabled();
        }

        base.StartExpand();
    }

    public override void StartCollapse()
    {
        if (_composerStorage.CurrentImageComposer != null)
        {
            _composerStorage.CurrentImageComposer.DetectionChanged -= OnDetectionChanged;
        }
        
        base.StartCollapse();
    }

    protected override bool GetFilterApplicable()
    {
        return _isEnabled;
    }

    protected abstract bool GetEnabledCondition();


    private void CheckFilterIsEnabled()
    {
        var isEnabled = GetEnabledCondition();
        // The condition is captured before dispatching; the flag update is queued through the
        // dispatcher and not awaited, so the caller does not wait for it.
        _dispatcher.InvokeAsync(() => RaiseIsApplicableChanged(isEnabled)).DontAwait();
    }


    private void RaiseIsApplicableChanged(bool isEnabled)
    {
        // Comparing first means repeated detections with the same result raise nothing; for
        // example, two detections that both yield true fire one event, not two.
        if(_isEnabled != isEnabled)
        {
            _isEnabled = isEnabled;
            FilterApplicableChanged?.Invoke(_isEnabled);
        }
    }
    

    private void OnDetectionChanged()
    {
        CheckFilterIsEnabled();
    }   
}
