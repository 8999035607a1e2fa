/*
 * Binds nine shared tool commands to handlers that switch mask modes, expand or collapse
 * instruments, or navigate to a module. Most can-execute checks start with CanNavigateToModule.
 * That check allows a switch only from a listed editing module to a different target, and only
 * while the gallery's selected model exists and is not trashed. The mask-mode tools also need the
 * current instrument's filter type to be outside the locked tools. Crop, clone-and-stamp and erase
 * need the right panel to be in Develop mode, and finish-crop only needs Crop to be the current
 * module.
 */
using Luminar.DAM.Core.Managers;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Common.Errors;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Mediators;

namespace Luminar.DAM.Core.Mediators.CommandManagers
{
    public class ToolsMediatorCommandManager
    {
        /// <summary>
        /// Used only to read whether the selected gallery model is trashed.
        /// </summary>
        private readonly GalleryManager _galleryManager;
        private readonly IPluginHelper _pluginHelper;
        private readonly IInstrumentExpander _instrumentExpander;
        private readonly IInstrumentCollapser _instrumentCollapser;
        private readonly INavigationManager _navigationManager;
        private readonly IMaskNavigator _maskNavigator;
        private readonly ICurrentInstrumentStorage _instrumentStorage;
        private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
        private readonly IToolsFiltersTabStateNotifier _toolsTabNotifier;

        /// <summary>
        /// The dependencies are stored without null checks, and Init then wires the commands, so
        /// the handlers exist as soon as the instance is built.
        /// </summary>
        public ToolsMediatorCommandManager(
            GalleryManager galleryManager,
            IPluginHelper pluginHelper,
            IInstrumentExpander instrumentExpander,
            IInstrumentCollapser instrumentCollapser,
            INavigationManager navigationManager,
            IMaskNavigator maskNavigator,
            ICurrentInstrumentStorage instrumentStorage,
            IRightPanelNavigationModel rightPanelNavigationModel,
            IToolsFiltersTabStateNotifier toolsFiltersTabStateNotifier)
        {
            _galleryManager = galleryManager;
            _pluginHelper = pluginHelper;
            _instrumentExpander = instrumentExpander;
            _instrumentCollapser = instrumentCollapser;
            _navigationManager = navigationManager;
            _maskNavigator = maskNavigator;
            _instrumentStorage = instrumentStorage;
            _rightPanelNavigationModel = rightPanelNavigationModel;
            _toolsTabNotifier = toolsFiltersTabStateNotifier;

            Init();
        }

        /// <summary>
        /// The container is global, so these assignments set the app-wide tool commands' behaviour.
        /// </summary>
        private void Init()
        {
            var toolsContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().ToolsCommands;

            toolsContainer.Brush.ActionExecute = BrushExecute;
            toolsContainer.Brush.FunctionCanExecute = BrushCanExecute;

            toolsContainer.Crop.ActionExecute = CropExecute;
            toolsContainer.Crop.FunctionCanExecute = CropCanExecute;

            toolsContainer.FinishCrop.ActionExecute = FinishCropExecute;
            toolsContainer.FinishCrop.FunctionCanExecute = FinishCropCanExecute;

            toolsContainer.Gradient.ActionExecute = GradientExecute;
            toolsContainer.Gradient.FunctionCanExecute = GradientCanExecute;

            toolsContainer.Move.ActionExecute = MoveExecute;
            toolsContainer.Move.FunctionCanExecute = MoveCanExecute;

            toolsContainer.Radial.ActionExecute = RadialExecute;
            toolsContainer.Radial.FunctionCanExecute = RadialCanExecute;

            toolsContainer.AiMasking.ActionExecute = AiMaskingExecute;
            toolsContainer.AiMasking.FunctionCanExecute = AiMaskingCanExecute;

            toolsContainer.CloneNStamp.ActionExecute = CloneNStampExecute;
            toolsContainer.CloneNStamp.FunctionCanExecute = CloneNStampCanExecute;

            toolsContainer.Erase.ActionExecute = EraseExecute;
            toolsContainer.Erase.FunctionCanExecute = EraseCanExecute;
        }

        /// <summary>
        /// The navigation task is started and not awaited; in this class only MoveExecute calls it.
        /// </summary>
        public void Navigate(NavigationToViewEnum target)
        {
            _navigationManager.NavigateToModuleAsync(target);
        }

        /// <summary>
        /// Returns false when the target is already current. Returns true only when the current
        /// module is one of the listed cases and the selected model's IsTrashed is false; a null
        /// model compares as not false, so it gives false. Any unlisted current module also gives
        /// false. For example: from Develop to Crop with an untrashed selection gives true, and
        /// from Crop to Crop gives false.
        /// </summary>
        public bool CanNavigateToModule(NavigationToViewEnum target)
        {
            var currentModule = _navigationManager.GetCurrentModule();

            if (currentModule == target)
                return false;

            var canNavigate = false;
            switch (currentModule)
            {
                case NavigationToViewEnum.Develop:
                case NavigationToViewEnum.SingleImageEdit:
                case NavigationToViewEnum.Editor:
                case NavigationToViewEnum.Masking:
                case NavigationToViewEnum.GradientMask:
                case NavigationToViewEnum.RadialMask:
                case NavigationToViewEnum.Brush:
                case NavigationToViewEnum.MaskAI:
                case NavigationToViewEnum.Crop:
                case NavigationToViewEnum.Move:
                case NavigationToViewEnum.Composition:
                case NavigationToViewEnum.Erase:
                case NavigationToViewEnum.CloneAndStamp:
                case NavigationToViewEnum.BatchProcessing:
                case NavigationToViewEnum.RemoveBackground:
                case NavigationToViewEnum.Watermarking:
                case NavigationToViewEnum.Export:
                    canNavigate = _galleryManager.CurrentSelectedModel?.IsTrashed == false;
                    break;
            }

            return canNavigate;
        }

        private void GradientExecute()
        {
            _maskNavigator.SelectMaskMode(NavigationToViewEnum.GradientMask);
        }

        /// <summary>
        /// With no current instrument, the null-conditional comparison yields false and disables
        /// the command, as in the radial, AI masking and brush checks below.
        /// </summary>
        private bool GradientCanExecute()
        {
            return CanNavigateToModule(NavigationToViewEnum.GradientMask) &&
                   _instrumentStorage.CurrentInstrument?.IsFilterTypeInLockedTools == false;
        }

        private void RadialExecute()
        {
            _maskNavigator.SelectMaskMode(NavigationToViewEnum.RadialMask);
        }

        private bool RadialCanExecute()
        {
            return CanNavigateToModule(NavigationToViewEnum.RadialMask) &&
                   _instrumentStorage.CurrentInstrument?.IsFilterTypeInLockedTools == false;
        }

        private void AiMaskingExecute()
        {
            _maskNavigator.SelectMaskMode(NavigationToViewEnum.MaskAI);
        }

        private bool AiMaskingCanExecute()
        {
            return CanNavigateToModule(NavigationToViewEnum.MaskAI) &&
                   _instrumentStorage.CurrentInstrument?.IsFilterTypeInLockedTools == false;
        }

        private void BrushExecute()
        {
            _maskNavigator.SelectMaskMode(NavigationToViewEnum.Brush);
        }

        private bool BrushCanExecute()
        {
            return CanNavigateToModule(NavigationToViewEnum.Brush) && _instrumentStorage.CurrentInstrument
                ?.IsFilterTypeInLockedTools == false;
        }

        /// <summary>
        /// The tools view is shown unless the presets tab is current, and then the Crop instrument
        /// is expanded without awaiting.
        /// </summary>
        private void CropExecute()
        {
            if (_toolsTabNotifier.CurrentTab != ButtonType.PresetButton)
                _rightPanelNavigationModel.ShowToolsView();

            _instrumentExpander.TryExpandAsync(FilterType.Crop);
        }

        /// <summary>
        /// Crop is additionally disabled when running as the Photoshop plugin.
        /// </summary>
        private bool CropCanExecute()
        {
            return CanNavigateToModule(NavigationToViewEnum.Crop) && !_pluginHelper.IsPhotoshopPlugin() &&
                   _rightPanelNavigationModel.IsCurrentMode(NavigationToViewRightPanelEnum.Develop);
        }

        private void FinishCropExecute()
        {
            _instrumentCollapser.CollapseLastExpandedAsync().DontAwait();
        }

        /// <summary>
        /// This check does not use CanNavigateToModule, so finish-crop stays enabled inside Crop
        /// even though CanNavigateToModule(Crop) returns false there.
        /// </summary>
        private bool FinishCropCanExecute()
        {
            return _navigationManager.IsCurrentModule(NavigationToViewEnum.Crop);
        }

        private void MoveExecute()
        {
            Navigate(NavigationToViewEnum.Move);
        }

        /// <summary>
        /// Move is the only tool here that navigates directly instead of expanding an instrument or
        /// changing mask mode.
        /// </summary>
        private bool MoveCanExecute()
        {
            return CanNavigateToModule(NavigationToViewEnum.Move);
        }

        /// <summary>
        /// Clone-and-stamp and erase expand an instrument without awaiting, but their can-execute
        /// checks test navigation to the CloneAndStamp and Erase modules.
        /// </summary>
        private void CloneNStampExecute()
        {
            _instrumentExpander.TryExpandAsync(FilterType.CloneStamp);
        }

        private bool CloneNStampCanExecute()
        {
            return CanNavigateToModule(NavigationToViewEnum.CloneAndStamp) &&
                   _rightPanelNavigationModel.IsCurrentMode(NavigationToViewRightPanelEnum.Develop);
        }

        private void EraseExecute()
        {
            _instrumentExpander.TryExpandAsync(FilterType.Erase);
        }

        private bool EraseCanExecute()
        {
            return CanNavigateToModule(NavigationToViewEnum.Erase) &&
                   _rightPanelNavigationModel.IsCurrentMode(NavigationToViewRightPanelEnum.Develop);
        }
    }
}
