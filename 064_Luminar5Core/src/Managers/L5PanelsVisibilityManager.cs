/*
 * Extends DAMPanelsVisibilityManager by taking over the histogram panel's visibility command. The
 * constructor replaces the command's execute and can-execute delegates and loads the saved
 * visibility flag. It publishes nothing at that point. Toggling flips the flag, saves it at once
 * and publishes HistogramVisibilityChangedEvent. The flag is published again after every module
 * navigation. A second field records the last value published, so the event goes out only when the
 * value actually changes.
 */
using Common.Core.Interfaces;
using Common.Core.Models.History;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Interfaces.Plugin;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.Settings;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Managers;
using Luminar.DAM.Core.Logics;
using Luminar.DAM.Core.Settings;
using Prism.Events;

namespace Luminar5.Core.Managers
{
    /// <summary>
    /// <see cref="DAMPanelsVisibilityManager"/>
    /// </summary>
    public class L5PanelsVisibilityManager : DAMPanelsVisibilityManager, IDAMPanelsVisibilityManager
    {
       

        private readonly IDAMSettings _settings;
        private readonly MainContainer _mainContainer;
        private readonly IRightPanelNavigationModel _rightPanelNavigationModel;
        /// <summary>
        /// The user's chosen visibility, loaded from settings and saved back on every toggle.
        /// </summary>
        private bool _isHistogramVisible;
        /// <summary>
        /// The last value published. It starts false, so a saved value of false is never published.
        /// A saved value of true is first published on the first navigation.
        /// </summary>
        private bool _isHistogramVisibleCurrentValue;

        public L5PanelsVisibilityManager(MainContainer mainContainer, ICommonSettings commonSettings, IDAMSettings damSettings,
            IPanelsVisibilitySettings panelsVisibilitySettings, INavigationManager navigationManager, IEventAggregator eventAggregator,
            IRightPanelNavigationModel rightPanelNavigationModel, IDAMSettings settings, IPluginHelper pluginHelper,
            ITopToolbarViewModel topToolbar, ILockedToolsHelper lockedToolsHelper, ILockedToolsDialog lockedToolsDialog, IToolsLocker toolsLocker,
            IRenderManager renderManager, ICompareSettingsViewModel compareSettingsViewModel, IImageOperationManager imageOperationManager,
            ILicenseChecker licenseChecker) : base(mainContainer, commonSettings, damSettings, panelsVisibilitySettings, navigationManager, eventAggregator,
            rightPanelNavigationModel, pluginHelper, topToolbar, lockedToolsHelper, lockedToolsDialog, toolsLocker, renderManager, compareSettingsViewModel, imageOperationManager, licenseChecker)
        {

            _mainContainer = mainContainer;
            // The constructor receives two IDAMSettings, damSettings and settings. The histogram
            // flag is read from and written to the one stored here.
            _settings = settings;
            _rightPanelNavigationModel = rightPanelNavigationModel;
            // These assignments run after the base constructor, so they replace any handlers the
            // base set on the shared command.
            _panelsVisibilityCommands.HistogramPanelVisibilityChange.ActionExecute = HistogramVisibilityChange;
            _panelsVisibilityCommands.HistogramPanelVisibilityChange.FunctionCanExecute = HistogramVisibilityChangeCanExecute;
            LoadHistogramVisible();
        }

        private void HistogramVisibilityChange()
        {
            // The flag is flipped and saved before publishing, so settings already hold the new
            // value when subscribers react.
            _isHistogramVisible = !_isHistogramVisible;
            SaveHistogramVisible();
            RaiseHistogramVisibility(_isHistogramVisible);
        }

        private void LoadHistogramVisible()
        {
            _isHistogramVisible = _settings.IsHistogramVisible;
        }

        public override void OnNavigateToModule(NavigationToViewEnum view)
        {
            base.OnNavigateToModule(view);
            // The base navigation logic runs first. Republishing here sends an event only if the
            // flag differs from the last published value.
            RaiseHistogramVisibility(_isHistogramVisible);
        }

        private void SaveHistogramVisible()
        {
            _settings.IsHistogramVisible = _isHistogramVisible;
        }

        private bool HistogramVisibilityChangeCanExecute()
        {
            // Comparing the nullable IsVideo with false gives false when nothing is selected. With
            // no selected model the toggle is disabled, just as it is for a video.
            var currentImageIsNotVideo = _mainContainer.SelectedModel?.IsVideo == false;
            // All three checks must hold: the module is not the slideshow player, the right panel
            // is in Edit mode, and the selection is not a video.
            return _currentModule != NavigationToViewEnum.MakeSlideshowPlayer
                && _rightPanelNavigationModel.IsCurrentMode(NavigationToViewRightPanelEnum.Edit) &&
                currentImageIsNotVideo;
        }

        private void RaiseHistogramVisibility(bool isHistogramVisible)
        {
            if (_isHistogramVisibleCurrentValue != isHistogramVisible)
            {
                _isHistogramVisibleCurrentValue = isHistogramVisible;
                _eventAggregator.GetEvent<HistogramVisibilityChangedEvent>().Publish(isHistogramVisible);
            }
        }
    }
}
