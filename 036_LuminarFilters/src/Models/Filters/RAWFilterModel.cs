/*
 * Filter model that tracks whether its edit is in RAW mode and asks the header to refresh. Each of
 * the seven events subscribed in the constructor leads to OnIsRawValidating, which raises
 * HeaderChanged. Composer initialisation goes through the dispatcher and may switch to a RAW edit
 * and rebuild the DTO. Expanding forwards every effect's ValueChangedByUser, collapsing stops
 * that, and Dispose must run to drop the constructor's subscriptions.
 */
using System;
using Common.Brush.Interfaces;
using Common.Brush.Interfaces.Layers;
using Common.Core.DataModels;
using Common.Core.Extensions;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Filters;
using Common.Infrastructure.RadialGradient.Interfaces;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Prism.Events;
using ApplicationBehavior = Common.Infrastructure.Settings.ApplicationBehavior;

namespace Luminar.Filters.Models.Filters;

public class RAWFilterModel : FilterModel
{
    private readonly IEditsManager _editsManager;
    private readonly IDispatcher _dispatcher;
    private readonly FilterType _filterType;
    private readonly IImageComposerStorage _composerStorage;

    public event Action HeaderChanged;
    public event Action<string> ValueChangedByUser;

    public event EventHandler<IImageComposer> ComposerChanged;

    public event EventHandler<CurrentLayerChangedEventArgs> CurrentLayerChanged;

    /// <summary>
    /// Masking is off while the filter is in RAW form.
    /// </summary>
    public override bool IsMaskingEnabled => !IsFilterRaw;

    /// <summary>
    /// Reads 0 when no image composer is current.
    /// </summary>
    public float ImageISO => _composerStorage.CurrentImageComposer?.ISO ?? 0f;

    public RAWFilterModel(
          IFilterDTO filter,
          IEffectsFactory effectsFactory,
          IDispatcher dispatcher,
          IEditsManager editsManager,
          IMaskManager maskManager,
          IImageComposerStorage composerStorage,
          IFiltersAvailabilityProvider filtersAvailabilityProvider,
          IEventAggregator eventAggregator,
          IDescriptionInfoProvider descriptionInfoProvider,
          IFreemiumFeatureHelper freemiumFeatureHelper)
          : base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator, descriptionInfoProvider, freemiumFeatureHelper)
    {
        _filterType = FilterType;
        _composerStorage = composerStorage;
        _editsManager = editsManager;
        _dispatcher = dispatcher;

        _editsManager.EditCreated += OnEditCreated;
        _composerStorage.ComposerInit += OnComposerInit;
        _composerStorage.ComposerReinit += OnIsRawValidating;
        _composerStorage.LayerReseted += OnLayerReseted;
        _composerStorage.CurrentEditChanged += OnCurrentEditChanged;
        _composerStorage.CurrentLayerChanged += OnCurrentLayerChanged;
        _composerStorage.PresetApplied += OnPresetApplied;
    }

    public bool GetIsRawMode()
    {
        return _editsManager.IsRawMode;
    }

    private void OnLayerReseted()
    {
        OnIsRawValidating();
    }

    private void OnCurrentEditChanged()
    {
        OnIsRawValidating();
    }

    private void OnEditCreated()
    {
        OnIsRawValidating();
    }

    private void OnPresetApplied()
    {
        OnIsRawValidating();
    }

    /// <summary>
    /// The work is queued on the dispatcher. A RAW edit is tried only while the filter is expanded,
    /// a successful switch rebuilds the DTO, and ComposerChanged then reports the storage's current
    /// composer.
    /// </summary>
    private void OnComposerInit(bool isRaw)
    {
        _dispatcher.BeginInvoke(() =>
        {
            OnIsRawValidating();
            if (IsFilterExpand && _editsManager.TrySetRawEdit(_filterType))
            {
                ReinitDTO();
            }
            OnComposerChanged(_composerStorage.CurrentImageComposer);
        });
    }

    /// <summary>
    /// SetIsFilterRaw runs first, so IsFilterRaw is read only after it has been set.
    /// </summary>
    public bool IsEditRaw()
    {
        SetIsFilterRaw();
        return IsFilterRaw;
    }

    protected virtual void OnIsRawValidating()
    {
        HeaderChanged?.Invoke();
    }

    /// <summary>
    /// Must alternate with StartCollapse: a second expand would add a second handler to each effect
    /// and forward every change twice.
    /// </summary>
    public override void StartExpand()
    {
        _editsManager.TrySetRawEdit(_filterType);
        OnIsRawValidating();
        Effects.ForEachNullSafe(x => { x.ValueChangedByUser += OnValueChangedByUser; });
        base.StartExpand();
    }

    public override void StartCollapse()
    {
        OnIsRawValidating();
        Effects.ForEachNullSafe(x => { x.ValueChangedByUser -= OnValueChangedByUser; });
        base.StartCollapse();
    }

    /// <summary>
    /// The header refreshes before the layer change is passed on, with this model as the sender.
    /// </summary>
    protected virtual void OnCurrentLayerChanged(CurrentLayerChangedEventArgs args)
    {
        OnIsRawValidating();
        CurrentLayerChanged?.Invoke(this, args);
    }

    protected virtual void OnComposerChanged(IImageComposer newImageComposer)
    {
        ComposerChanged?.Invoke(this, newImageComposer);
    }

    /// <summary>
    /// Base cleanup runs first; then every handler added in the constructor is removed with the
    /// same method, so nothing calls back into this model.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        _editsManager.EditCreated -= OnEditCreated;
        _composerStorage.ComposerInit -= OnComposerInit;
        _composerStorage.ComposerReinit -= OnIsRawValidating;
        _composerStorage.LayerReseted -= OnLayerReseted;
        _composerStorage.CurrentEditChanged -= OnCurrentEditChanged;
        _composerStorage.CurrentLayerChanged -= OnCurrentLayerChanged;
        _composerStorage.PresetApplied -= OnPresetApplied;
    }

    private void OnValueChangedByUser(string paramName)
    {
        ValueChangedByUser?.Invoke(paramName);
    }
}
