using Common.Brush.ViewModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.RadialGradient.ViewModels;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Web.Interfaces;
using Common.Core.Events.DocumentEvents;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Filters.ViewModels;

/// <summary>
/// Represents what needs to be exposed for individual Masks such as
/// Debris, Background, Gradient etc. Depth Mask will not extend from
/// this parent as it handles the Depth Mask quite differently
/// </summary>
public abstract class BaseBrushViewModel : BaseInstrumentViewModel
{
        private DelegateCommand _fillMaskCommand;
        private DelegateCommand _clearMaskCommand;
        private DelegateCommand _copyMaskCommand;
        private DelegateCommand _pasteMaskCommand;
        private DelegateCommand _invertMaskCommand;

        /// <summary>
        /// The editor's mask commands, which the mask mediator command manager handles: a tool's
        /// mask actions go there unless the tool has its own.
        /// </summary>
        private static MaskCommandManager MaskCommands =>
            CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().MaskCommands;


        /// <summary>
        /// Gets or sets the MaskMode.
        /// </summary>
        /// <value>The current mask mode.</value>
        public virtual NavigationToViewEnum MaskMode { get; set; }

        /// <summary>
        /// Gets the paint settings view model.
        /// </summary>
        public virtual PaintBrushSettingsViewModel PaintSettingsViewModel { get; }

        /// <summary>
        /// Gets the radial settings view model.
        /// </summary>
        public virtual RadialSettingsViewModel RadialSettingsViewModel { get; }

        /// <summary>
        /// Gets a value indicating whether the mask is visible.
        /// </summary>
        /// <value>Is the mask visible (true/false).</value>
        public virtual bool IsMaskVisible => false;

        /// <summary>
        /// Gets the show mask command.
        /// </summary>
        /// <value>The show mask command.</value>
        public virtual DelegateCommand<bool?> ShowMaskCommand { get; }

        /// <summary>
        /// Gets the fill mask command.
        /// </summary>
        /// <value>The fill mask command.</value>
        public virtual DelegateCommand FillMaskCommand => _fillMaskCommand ??= MaskCommands.FillMask.ToDelegateCommand();

        /// <summary>
        /// Gets the clear mask command.
        /// </summary>
        /// <value>The clear mask command.</value>
        public virtual DelegateCommand ClearMaskCommand => _clearMaskCommand ??= MaskCommands.ClearMask.ToDelegateCommand();

        /// <summary>
        /// Gets the copy mask command.
        /// </summary>
        /// <value>The copy mask command.</value>
        public virtual DelegateCommand CopyMaskCommand => _copyMaskCommand ??= MaskCommands.CopyMask.ToDelegateCommand();

        /// <summary>
        /// Gets the paste mask command.
        /// </summary>
        /// <value>The paste mask command.</value>
        public virtual DelegateCommand PasteMaskCommand => _pasteMaskCommand ??= MaskCommands.PasteMask.ToDelegateCommand();

        /// <summary>
        /// Gets the invert mask command.
        /// </summary>
        /// <value>The invert mask command.</value>
        public virtual DelegateCommand InvertMaskCommand => _invertMaskCommand ??= MaskCommands.InvertMask.ToDelegateCommand();

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseBrushViewModel"/> class.
        /// </summary>
        protected BaseBrushViewModel(IInstrumentCollapser collapser, IInstrumentModel model, ICommonSettings commonSettings, IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper, IFreemiumFeatureHelper freemiumFeatureHelper, IApplicationInfo applicationInfo)
            : base(collapser, model, commonSettings, featuresDiscoverabilityHelper, freemiumFeatureHelper, applicationInfo)
        {
            EventContainer.EventInstance.EventAggregator.GetEvent<MaskChanged>().Subscribe(OnMaskChanged);
        }

        /// <summary>
        /// The mask actions can run once the edit has a mask.
        /// </summary>
        private void OnMaskChanged()
        {
            _fillMaskCommand?.RaiseCanExecuteChanged();
            _clearMaskCommand?.RaiseCanExecuteChanged();
            _copyMaskCommand?.RaiseCanExecuteChanged();
            _pasteMaskCommand?.RaiseCanExecuteChanged();
            _invertMaskCommand?.RaiseCanExecuteChanged();
        }
}
