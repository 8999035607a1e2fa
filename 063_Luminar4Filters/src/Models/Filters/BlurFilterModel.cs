/*
 * Builds the model for a blur filter whose BlurType radio value chooses the mode: 2 is twisted and
 * 3 is tilt-shift, and only these two enable the place-center button. When the filter data is
 * applied, the button's state is synced and center-point or tilt-shift events are published.
 * Before the blur type changes, an undo action that re-enters center placement is added to the
 * current image transaction. GetFilterItems creates the button, and SetDTO uses it, so
 * GetFilterItems must run first.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Models.History;
using Common.Filters.Events;
using FiltersEvents = Common.Filters.Events.FiltersEvents;
using Common.Filters.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Filters;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics;
using Common.Web.Interfaces;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.Models;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Base;
using Luminar4.Filters.ViewModels;
using Luminar4.Filters.ViewModels.Buttons;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Luminar4.Filters.Models.Filters
{
    public class BlurFilterModel : FilterModel
    {
        private const int _twistedBlurTypeValue = 2;
        private const int _tiltShiftBlurTypeValue = 3;
        private readonly IImageOperationManager _imageOperationManager;
        private readonly RadioButtonModel _blurType;
        private readonly IEventAggregator _eventAggregator;
        private PlaceBlurCenterViewModel _button;
        /// <summary>
        /// The last X and Y seen in twisted mode, used to publish a center change only when the
        /// point has moved.
        /// </summary>
        private double _x;
        private double _y;

        public BlurFilterModel(
            IFilterDTO filter,
            IEffectsFactory effectsFactory,
            IEditsManager editsManager,
            IMaskManager maskManager,
            IFiltersAvailabilityProvider filtersAvailabilityProvider,
            IEventAggregator eventAggregator,
            IImageOperationManager imageOperationManager,
            IDescriptionInfoProvider descriptionInfoProvider,
            IFreemiumFeatureHelper freemiumFeaturesHelper) :
            base(filter, effectsFactory, editsManager, maskManager, filtersAvailabilityProvider, eventAggregator,
                descriptionInfoProvider, freemiumFeaturesHelper)
        {
            _imageOperationManager = imageOperationManager;
            _blurType = GetEffect("BlurType") as RadioButtonModel;
            _blurType!.StartUpdateValue += OnStartUpdateValue;
            _blurType.ValueChanged += OnBlurTypeValueChanged;
            _eventAggregator = eventAggregator;
        }

        public override void SetDTO(IFilterDTO filter)
        {
            base.SetDTO(filter);
            // For blur type values 0 and 1, the button is also unchecked without adding a history
            // step.
            _button.IsEnabled = _blurType!.Value == _twistedBlurTypeValue || _blurType!.Value == _tiltShiftBlurTypeValue;
            if (_blurType!.Value == 0 || _blurType!.Value == 1)
            {
                _button.UncheckWithoutHistory();
            }

            var param = new FilterChangedParameters(this);
            // Twisted mode returns early after caching X and Y, so only tilt-shift mode reaches
            // the event below. For example, X 0.5 → 0.6 publishes once, and applying the same
            // point again publishes nothing.
            if (_blurType!.Value == _twistedBlurTypeValue)
            {
                var xValue = filter.GetEffect("X").Value;
                var yValue = filter.GetEffect("Y").Value;
                if (_x != xValue || _y != yValue)
                {
                    _eventAggregator.GetEvent<FiltersEvents.BlurCenterPointChanged>().Publish(param);
                }

                _x = xValue;
                _y = yValue;
                return;
            }

            if (_blurType!.Value == _tiltShiftBlurTypeValue)
            {
                // Unlike twisted mode, tilt-shift publishes on every SetDTO call, with no
                // comparison.
                _eventAggregator.GetEvent<FiltersEvents.TiltShiftChanged>().Publish(param);
            }
        }

        public override List<IFilterItem> GetFilterItems()
        {
            var itemsList = base.GetFilterItems();
            _button = new PlaceBlurCenterViewModel(this, _imageOperationManager);
            itemsList.Add(_button);
            itemsList.Add(new MarginItemViewModel(MarginItemsEnum.BokehBlurParamsPlusButton));
            return itemsList;
        }

        public override void OnDeleted()
        {
            base.OnDeleted();
            _button?.Uncheck();
        }

        /// <summary>
        /// Runs before the blur type value updates. When the user is in the blur or tilt-shift
        /// placement view, it adds an action pair to the transaction: undo re-checks the button and
        /// navigates back to that mode, and redo does nothing.
        /// </summary>
        private void OnStartUpdateValue()
        {
            var currentModule = NavigationManager.Instance.GetCurrentModule();
            var undoAction = new Func<Task>(() =>
            {
                _button.CheckAndNavigateToMode();
                return Task.CompletedTask;
            });
            var redoAction = new Func<Task>(() => Task.CompletedTask);
            if (currentModule == NavigationToViewEnum.BlurFilter || currentModule == NavigationToViewEnum.TiltShift)
            {
                _imageOperationManager.AddActionToTransaction(redoAction, undoAction);
            }
        }

        /// <summary>
        /// Any change of blur type leaves center placement without creating history.
        /// </summary>
        private void OnBlurTypeValueChanged()
        {
            _button?.UncheckWithoutHistory();
        }
    }
}
