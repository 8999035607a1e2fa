/*
 * Builds the crop instrument panel as a list of a crop mode picker, a Composition AI button,
 * straighten buttons, flip/rotate buttons and an Apply button, separated by margin items. Change
 * signals from the crop model (ModifiedChanged, UpdateIsCropChanged), the FlipRotateChanged event
 * and the end of expansion all lead to RaiseInstrumentChanged. That method refreshes
 * IsFilterChanged and the Apply button's enabled state. Each expansion sets the Composition AI
 * button's visibility from the license, hiding it in the lite version, and the button is enabled
 * only in Custom or NoXmp crop mode. Apply collapses the instrument, and collapsing finishes the
 * current edit.
 */
using Common.Core.Interfaces.Instruments;
using Common.Crop.Models;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.FlipRotateEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Models.FlipRotate;
using Common.Infrastructure.Models.Instruments;
using Common.Infrastructure.Tutorials.Instruments.InstrumentsHandbooks;
using Common.Infrastructure.Tutorials.Instruments.InstrumentsHandbooks.Widgets;
using Common.Localizer.Helpers;
using Common.Settings;
using Common.Settings.FeaturesDiscoverability;
using Common.Infrastructure.MenuItems;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.Filters.Edits;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Base;
using Luminar.Instruments.ViewModels;
using Luminar.Instruments.ViewModels.Crop;
using Prism.Events;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Luminar5.UI.ViewModels.RightPanel.Instruments
{
    public class L5CropInstrumentViewModel : InstrumentViewModel
    {
        /// <summary>
        /// Automation ids passed to the Composition AI and Apply buttons.
        /// </summary>
        private const string _compostionAutomationId = "composition_ai_btn";
        private const string _applyAutomationId = "apply_crop_ai_btn";

        private readonly CropImageModel _cropModel;
        private readonly FlipRotateButtonsViewModel _flipRotateButtonsViewModel;
        private readonly IHintExecutor _hintExecutor;
        private readonly ILicenseChecker _licenseChecker;
        private readonly IFreemiumFeatureHelper _freemiumFeatureHelper;
        private readonly IEditsManager _editsManager;
        private readonly IDispatcher _dispatcher;

        private bool _isMouseOver;

        /// <summary>
        /// The margin above the Composition AI button is kept in a field so that it can be hidden
        /// together with the button.
        /// </summary>
        private IFilterItem _aiCompositionMargin;

        private InstrumentButtonViewModel _compositionAiViewModel;
        private CropModeViewModel _cropModeViewModel;
        private InstrumentExecuteButtonViewModel _applyCropViewModel;

        public override string Name => TranslatorExtension.Translate("Crop ᴬᴵ");
        public override bool IsQuickCompareVisible => false;
        public override bool DisplayBackground => false;
        /// <summary>
        /// Computed from the crop model on each read, so RaiseInstrumentChanged must be called
        /// after model changes for bindings to pick up the new value.
        /// </summary>
        public override bool IsFilterChanged => _cropModel.IsCropChanged();

        public bool IsMouseOver
        {
            get => _isMouseOver;
            set => SetProperty(ref _isMouseOver, value);
        }

        public L5CropInstrumentViewModel(
            CropImageModel cropImageModel,
            IInstrumentCollapser collapser,
            IEventAggregator eventAggregator,
            IHintExecutor hintExecutor,
            IEditsManager editsManager,
            ICommonSettings commonSettings,
            ILicenseChecker licenseChecker,
            IFeaturesDiscoverabilityHelper featuresDiscoverabilityHelper,
            IFreemiumFeatureHelper freemiumFeatureHelper,
            IApplicationInfo applicationInfo,
            IDispatcher dispatcher)
            : base(NavigationToViewEnum.Crop, collapser, cropImageModel, editsManager, commonSettings, featuresDiscoverabilityHelper, freemiumFeatureHelper, applicationInfo, true)
        {
            _cropModel = cropImageModel;
            _hintExecutor = hintExecutor;
            _editsManager = editsManager;
            _licenseChecker = licenseChecker;
            _freemiumFeatureHelper = freemiumFeatureHelper;
            _dispatcher = dispatcher;

            cropImageModel.ModifiedChanged += OnCropModifiedChanged;
            cropImageModel.UpdateIsCropChanged += RaiseInstrumentChanged;
            // The event payload is ignored; any flip or rotate change just refreshes the changed
            // state and the Apply button.
            eventAggregator.GetEvent<FlipRotateChanged>()
                .Subscribe((_) => OnFlipRotateChanged());

            // Must be created before InitItems, which adds this view model to Items.
            _flipRotateButtonsViewModel = new FlipRotateButtonsViewModel(hintExecutor, _cropModel);

            InitItems(cropImageModel);
        }

        protected override void ExpandFinished()
        {
            base.ExpandFinished();

            // Refreshes the changed flag and Apply availability once the panel has opened, so it
            // reflects the current crop state.
            RaiseInstrumentChanged();
        }

        protected override void StartExpand()
        {
            base.StartExpand();

            // Re-evaluated on every expansion, so a license change takes effect the next time the
            // panel opens.
            SetIsVisibleCompositionAI(!_licenseChecker.IsLiteVersion);
        }

        protected override Task FinishCollapseAsync()
        {
            // The current edit is finished before the base collapse runs; this is also the path
            // taken by Apply.
            _editsManager?.FinishCurrentEdit();

            return base.FinishCollapseAsync();
        }

        /// <summary>
        /// The isModified argument is not used, because IsFilterChanged and ApplyCropCanExecute
        /// read the model directly.
        /// </summary>
        private void OnCropModifiedChanged(bool isModified)
        {
            RaiseInstrumentChanged();
        }

        private void InitItems(CropImageModel cropImageModel)
        {
            _compositionAiViewModel = new InstrumentButtonViewModel(TranslatorExtension.Translate("Composition ᴬᴵ"),
                    CompositionAi, cropImageModel, _freemiumFeatureHelper, CompositionAiCropCanExecute, _compostionAutomationId);

            _aiCompositionMargin = new MarginItemViewModel(MarginItemsEnum.Height12);

            // The crop mode picker's changes drive whether Composition AI can run, through
            // OnCropModeValueChanged.
            _cropModeViewModel = new CropModeViewModel(cropImageModel, _hintExecutor, _dispatcher);
            _cropModeViewModel.CropModeValueChanged += OnCropModeValueChanged;

            var straightenButtonsViewModel = new StraightenButtonsViewModel(cropImageModel, _hintExecutor);

            _applyCropViewModel = new InstrumentExecuteButtonViewModel(TranslatorExtension.Translate("Apply"), ApplyCrop, ApplyCropCanExecute, _applyAutomationId);

            // Items are added in panel order, with margin items spacing out the groups.
            Items.Add(_cropModeViewModel);
            Items.Add(_aiCompositionMargin);
            Items.Add(_compositionAiViewModel);
            Items.Add(new MarginItemViewModel(MarginItemsEnum.Height20));
            Items.Add(straightenButtonsViewModel);
            Items.Add(new MarginItemViewModel(MarginItemsEnum.Height20));
            Items.Add(_flipRotateButtonsViewModel);
            Items.Add(new MarginItemViewModel(MarginItemsEnum.Height26));
            Items.Add(_applyCropViewModel);
            Items.Add(new MarginItemViewModel(MarginItemsEnum.Height26));

            // Subscribed only after _compositionAiViewModel exists, because OnCropChanged calls
            // into it.
            _cropModel.CropChanged += OnCropChanged;
        }

        private void OnCropChanged(Common.ImageProcessing.Primitives.CropAdjustment cropAdjustment)
        {
            // Every crop change on the model is reported to the Composition AI button through
            // CommandExecuted.
            _compositionAiViewModel.CommandExecuted();
        }

        private void OnCropModeValueChanged()
        {
            // A crop mode change makes the button query CompositionAiCropCanExecute again.
            _compositionAiViewModel.RaiseButtonCanExecuteChanged();
        }

        private void CompositionAi()
        {
            // Asks the crop model for an automatic crop rectangle, then notifies the hint executor
            // and sends the applied-effect analytics event.
            _cropModel.GetAutoCropRect();
            _hintExecutor.InstrumentChanged(FilterType.CompositionAiCrop);
            Analytics.Send(AnalyticsEventsEnum.EffectApplied_CompositionAiCrop, null);
        }

        /// <summary>
        /// Applying only collapses the instrument; the edit itself is finished in
        /// FinishCollapseAsync.
        /// </summary>
        private async void ApplyCrop()
        {
            await CollapseAsync();
        }

        private bool CompositionAiCropCanExecute()
        {
            // When no crop mode is selected, cropMode is null and neither comparison matches. For
            // example, a null mode gives false and Custom gives true.
            var cropMode = _cropModeViewModel.CropMode?.CropMode;

            return cropMode == CropModeEnum.Custom
                || cropMode == CropModeEnum.NoXmp;
        }

        private bool ApplyCropCanExecute()
        {
            // Apply is enabled only while the crop model reports a modification;
            // RaiseInstrumentChanged re-queries this.
            return _cropModel.IsModified;
        }

        protected override void DeleteCommandExecute()
        {
            Delete();
        }

        private void Delete()
        {
            // Delete resets the crop model.
            _cropModel.Reset();
        }

        private void RaiseInstrumentChanged()
        {
            RaisePropertyChanged(nameof(IsFilterChanged));
            // The Apply button is told to re-check ApplyCropCanExecute along with the
            // IsFilterChanged notification.
            _applyCropViewModel.RaiseButtonCanExecuteChanged();
        }

        private void OnFlipRotateChanged()
        {
            RaiseInstrumentChanged();
        }

        private void SetIsVisibleCompositionAI(bool isVisible)
        {
            // The button and its margin are toggled together, so hiding the button leaves no extra
            // gap.
            _compositionAiViewModel.SetIsVisible(isVisible);
            _aiCompositionMargin.SetIsVisible(isVisible);
        }

        /// <summary>
        /// Removing the edit and quick compare do nothing for crop; reset is done through
        /// DeleteCommandExecute.
        /// </summary>
        protected override void RemoveEditCommandExecute()
        {
        }

        protected override void QuickCompareCommandExecute(bool? isQuickCompare)
        {
        }

        /// <summary>
        /// A new empty collection on each call means the crop instrument has no context-menu items.
        /// </summary>
        public override ObservableCollection<ICommonMenuItem> GetContextMenu() => new();
    }
}
