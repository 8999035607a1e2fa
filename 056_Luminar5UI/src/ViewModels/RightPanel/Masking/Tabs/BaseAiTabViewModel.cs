/*
 * Base for AI masking tabs. It tracks whether AI mask objects have arrived and moves between the
 * Masking and FilterWithMask modules on navigation. OnAiMaskingReceived sets the readiness flag;
 * CleanPreviousResults clears it and runs on every layer change and on filter collapse, and
 * IsInProgress is its negation. On entry the tab subscribes to filter collapse, filter reset and
 * mask-cleared events; the last two call the subclass's ResetTabState, and a collapse drops all
 * three subscriptions.
 */
using Common.Core.Events.DocumentEvents;
using Common.Core.Extensions;
using Common.Core.FiltersModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.Events.FiltersCommandEvents;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Models;
using Common.Localizer.Helpers;
using Common.Web.Events;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Luminar.UI.Events;
using Luminar5.UI.Models;
using Luminar5.UI.Models.RightPanel;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Windows;
using Common.Filters;
using Luminar.UI.Industry;
using Luminar5.UI.ViewModels.RightPanel.Masking.Common;

namespace Luminar5.UI.ViewModels.RightPanel.Masking.Tabs
{
    public abstract class BaseAiTabViewModel : BaseMaskingTabContent
    {
        #region ReadOnly fields
        private readonly IImageComposerStorage _composerStorage;
        private readonly INavigationManager _navigationManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        #endregion

        #region Backing Field
        private bool _aiMaskObjectsAreReady;
        private SubscriptionToken _filterCollapsedSubscription;
        private SubscriptionToken _filterResetSubscription;
        private SubscriptionToken _maskClearedSubscription;
        #endregion

        #region Constructors

        public BaseAiTabViewModel(MaskingType type, IImageComposerStorage composerStorage,
            INavigationManager navigationManager, IEventAggregator eventAggregator, ICurrentInstrumentStorage instrumentStorage)
            : base(type, navigationManager, composerStorage, instrumentStorage)
        {
            _composerStorage = composerStorage;
            _navigationManager = navigationManager;
            _eventAggregator = eventAggregator;
            _instrumentStorage = instrumentStorage;
            // Subscribed for the object's lifetime, so switching layers discards results even
            // while the tab is hidden.
            _composerStorage.CurrentLayerChanged += OnCurrentLayerChanged;
        }

        #endregion

        #region Base Implementation

        public override void OnNavigateTo()
        {
            //When masking settings are shown, we show the selected masking submenu
            SetCurrentMaskingType();
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.Masking);
            _filterCollapsedSubscription = _eventAggregator.GetEvent<FilterCollapsed>().Subscribe(OnFilterCollapsed);
            _filterResetSubscription = _eventAggregator.GetEvent<FilterReset>().Subscribe(ResetTabState);
            _maskClearedSubscription = _eventAggregator.GetEvent<MaskCleared>().Subscribe(ResetTabState);
        }

        public override void OnNavigateFrom()
        {
            // Only acts while still in Masking. A null instrument or null brush settings count as
            // a hidden mask, so the composer's mask overlay is turned off.
            if (_navigationManager.IsCurrentModule(NavigationToViewEnum.Masking))
            {
                _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.FilterWithMask);
                
                if (_instrumentStorage.CurrentInstrument?.BrushSettings?.IsMaskVisible != true)
                {
                    _composerStorage.CurrentImageComposer?.SetShowMask(false);
                }
            }
        }

        protected abstract void ResetTabState();

        #endregion

        #region Public Properties

        /// <summary>
        /// Translated on each read, so a language change shows on the next property refresh.
        /// </summary>
        public virtual string ProgressText => @"Our AI is just getting ready".Translate();

        /// <summary>
        /// True before the first OnAiMaskingReceived and again after each CleanPreviousResults.
        /// </summary>
        public virtual bool IsInProgress => !_aiMaskObjectsAreReady;

        #endregion

        #region Methods

        protected virtual void OnAiMaskingReceived(IReadOnlyCollection<AIMaskingObject> maskingObjects)
        {
            _aiMaskObjectsAreReady = true;
            RaisePropertyChanged(nameof(IsInProgress));
        }

        protected virtual void CleanPreviousResults()
        {
            _aiMaskObjectsAreReady = false;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// With the BackgroundRemoval instrument, it checks whether the layer has a mask. Otherwise
        /// it checks whether the current edit has one. A null at any step gives false.
        /// </summary>
        protected bool CurrentEditOrLayerHasMask()
        {
            return _instrumentStorage.CurrentInstrument?.FilterType != FilterType.BackgroundRemoval
                ? _composerStorage.CurrentImageComposer?.CurrentLayer?.GetCurrentEditHasMask() == true
                : _composerStorage.CurrentImageComposer?.CurrentLayer?.HasMask == true;
        }

        /// <summary>
        /// FilterCollapsed is left out here because OnFilterCollapsed removes that subscription
        /// itself; overrides can add their own unsubscriptions.
        /// </summary>
        protected virtual void UnsubscribeFromEvents()
        {
            _eventAggregator.GetEvent<FilterReset>().Unsubscribe(_filterResetSubscription);
            _eventAggregator.GetEvent<MaskCleared>().Unsubscribe(_maskClearedSubscription);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Leaves brush mode and clears the results before dropping the collapse subscription, and
        /// then the reset and mask-cleared ones.
        /// </summary>
        private void OnFilterCollapsed()
        {
            _navigationManager.ExitBrushModeAsync();
            CleanPreviousResults();
            _eventAggregator.GetEvent<FilterCollapsed>().Unsubscribe(_filterCollapsedSubscription);
            UnsubscribeFromEvents();
        }

        private void OnCurrentLayerChanged(CurrentLayerChangedEventArgs args)
        {
            CleanPreviousResults();
        }
        #endregion
    }
}
