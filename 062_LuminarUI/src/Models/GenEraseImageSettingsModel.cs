/*
 * Connects the generative erase view's zoom controls to a render manager and to commands shared
 * across the app. The constructor stores its dependencies and then calls InitToolbar, which
 * subscribes to the render manager's scale events. InitToolbar also installs execute and
 * can-execute delegates on four shared zoom commands, then pushes the current scales through the
 * same handlers. Zoom changes are forwarded to the render manager's ImageState, and quick compare
 * toggles the GenErase processor's blind compare mode.
 */
using Common.Core.Interfaces;
using Common.Core.Models.Image;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using System;

namespace Luminar.UI.Models
{
    public class GenEraseImageSettingsModel
    {
        private readonly IGenerativeProcessorCreator _generativeProcessorCreator;
        private readonly IGenerativeRenderManager _renderManager;
        private readonly MainContainer _mainContainer;

        /// <summary>
        /// Invoked with the new zoom scale whenever the render manager raises ScaleChanged; as a
        /// public delegate field, assigning it replaces any earlier listener.
        /// </summary>
        public Action<double> ZoomScaleChanged;
        public Action<double> FitToScreenScaleChanged;

        public GenEraseImageSettingsModel(MainContainer mainContainer,
                                          IGenerativeRenderManager renderManager,
                                          IGenerativeProcessorCreator generativeProcessorCreator)
        {
            _mainContainer = mainContainer;
            _generativeProcessorCreator = generativeProcessorCreator;

            _renderManager = renderManager;
            InitToolbar();
        }

        private void InitToolbar()
        {
            _renderManager.ScaleChanged += OnZoomScaleChanged;
            _renderManager.FitToScreenScaleChanged += OnFitToScreenScaleChanged;

            // The mediator is a process-wide instance and these delegates are assigned, not added,
            // so the most recently constructed model decides what the four generative zoom
            // commands do and when they are enabled.
            ICommonCommandMediatorContainer mediator = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            mediator.ContentCommands.GenerativeFitToScreen.ActionExecute = FitToScreen;
            mediator.ContentCommands.GenerativeFitToScreen.FunctionCanExecute = FitToScreenZoom100CanExecute;
            mediator.ContentCommands.GenerativeZoom100.ActionExecute = Zoom100;
            mediator.ContentCommands.GenerativeZoom100.FunctionCanExecute = FitToScreenZoom100CanExecute;
            mediator.ContentCommands.GenerativeZoomIn.ActionExecute = ZoomInCommandExecute;
            mediator.ContentCommands.GenerativeZoomIn.FunctionCanExecute = ZoomInCommandCanExecute;
            mediator.ContentCommands.GenerativeZoomOut.ActionExecute = ZoomOutCommandExecute;
            mediator.ContentCommands.GenerativeZoomOut.FunctionCanExecute = ZoomOutCommandCanExecute;

            // Reports the fit-to-screen scale first and the current zoom scale second, through the
            // same handlers the events use.
            ImageStateInfo info = _renderManager.ImageState.ImageStateInfo;
            OnFitToScreenScaleChanged(_renderManager.ImageState.GetFitToScreenScale());
            OnZoomScaleChanged(info.Scale);
        }

        public void ZoomValueChange(double value)
        {
            // Rejects zero, negative and NaN values, so 0.5 is forwarded to the image state while
            // -1 or NaN is dropped with no effect.
            if (value > 0 && !double.IsNaN(value))
                _renderManager?.ImageState?.ZoomScaleChange(value);
        }

        private void OnZoomScaleChanged(double value)
        {
            ZoomScaleChanged?.Invoke(value);
        }

        private void OnFitToScreenScaleChanged(double value)
        {
            FitToScreenScaleChanged?.Invoke(value);
        }

        private bool FitToScreenZoom100CanExecute()
        {
            // Enabled only when rendering is idle, a non-video item is selected (no selection
            // counts as disabled), brush mode is off and IsCurrentNodeLuminarMobile is false.
            return !_renderManager.IsBusy && _mainContainer.SelectedModel?.IsVideo == false &&
                   !NavigationManager.Instance.IsBrushMode() && _mainContainer.IsCurrentNodeLuminarMobile == false;
        }

        private void FitToScreen()
        {
            _renderManager?.ImageState?.ZoomModeChange(ZoomModeEnum.Fit);
        }

        private void Zoom100()
        {
            _renderManager?.ImageState?.ZoomModeChange(ZoomModeEnum.Zoom100);
        }

        private void ZoomInCommandExecute()
        {
            _renderManager?.ImageState?.ZoomScaleStepChange(true);
        }

        private bool ZoomInCommandCanExecute()
        {
            // A null ImageState, ImageStateInfo or MaxZoom makes the lifted comparison false and
            // disables the command; otherwise the scale must be strictly below MaxZoom.
            return !_renderManager.IsBusy && (_renderManager?.ImageState?.ImageStateInfo?.Scale < _renderManager?.ImageState?.MaxZoom) && _mainContainer.IsCurrentNodeLuminarMobile == false;
        }

        private void ZoomOutCommandExecute()
        {
            _renderManager?.ImageState?.ZoomScaleStepChange(false);
        }

        private bool ZoomOutCommandCanExecute()
        {
            // The comparison is >=, so the command stays enabled when the scale equals MinZoom; a
            // null along the chain makes it false.
            return !_renderManager.IsBusy && (_renderManager?.ImageState?.ImageStateInfo?.Scale >= _renderManager?.ImageState?.MinZoom) && _mainContainer.IsCurrentNodeLuminarMobile == false;
        }

        public void ImageQuickCompareExecute(bool isVisible)
        {
            // The as cast yields null when the current processor is not a GenErase processor; the
            // quick compare flag is still set, but the blind mode calls are skipped.
            IGenEraseProcessor genEraseProcessor = _generativeProcessorCreator.CurrentProcessor as IGenEraseProcessor;

            if (isVisible)
            {
                // The flag is set before the main compare view is checked, and blind mode is begun
                // or finished only while IsCompareVisibile is false, so an open compare view
                // leaves blind mode untouched.
                _renderManager.ImageState.SetIsQuickCompareVisible(true);

                if (_renderManager.ImageState.ImageStateInfo.IsCompareVisibile == false)
                {
                    genEraseProcessor?.BeginCompareBlindMode();
                }
            }
            else
            {
                _renderManager.ImageState.SetIsQuickCompareVisible(false);

                if (_renderManager.ImageState.ImageStateInfo.IsCompareVisibile == false)
                {
                    genEraseProcessor?.FinishCompareBlindMode();
                }
            }
        }
    }
}
