/*
 * Forwards the render manager's zoom-scale, fit-to-screen-scale and zoom-mode changes to three
 * public callbacks. It turns toolbar requests into calls on the render manager's image state,
 * except quick compare, which is published through the global event aggregator. Image-state calls
 * use null-conditional access, so they do nothing while the render manager or its state is
 * missing.
 */
using System;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Luminar.DAM.Core.Containers;

namespace Luminar.UI.Models
{
    /// <summary>
    /// The image's zoom and compare behind the settings toolbar: zoom goes to the render manager's
    /// image state, split compare shows the original beside the image, quick compare is announced
    /// to the image view.
    /// </summary>
    public class ImageSettingsModel
    {
        private readonly IRenderManager _renderManager;
        private readonly MainContainer _mainContainer;

        /// <summary>
        /// These are public fields rather than events: assigning one replaces any earlier handler,
        /// and an unassigned one just drops the change.
        /// </summary>
        public Action<double> ZoomScaleChanged;
        public Action<double> FitToScreenScaleChanged;
        public Action<ZoomModeEnum> ZoomModeChanged;

        public ImageSettingsModel(MainContainer mainContainer, IRenderManager renderManager, ICommonCommandMediatorContainer mediatorContainer, IImageComposerStorage composerStorage)
        {
            _mainContainer = mainContainer;
            _renderManager = renderManager;
            // The lambdas read the fields each time they run, so handlers assigned after
            // construction still receive changes.
            _renderManager.ScaleChanged += value => ZoomScaleChanged?.Invoke(value);
            _renderManager.FitToScreenScaleChanged += value => FitToScreenScaleChanged?.Invoke(value);
            _renderManager.ZoomModeChanged += mode => ZoomModeChanged?.Invoke(mode);
        }

        public void ZoomValueChange(double value)
        {
            // Zero, negative and NaN values are dropped, as the generative view's zoom does.
            if (value > 0 && !double.IsNaN(value))
                _renderManager?.ImageState?.ZoomScaleChange(value);
        }

        public void ZoomIn()
        {
            _renderManager?.ImageState?.ZoomScaleStepChange(true);
        }

        public void ZoomOut()
        {
            _renderManager?.ImageState?.ZoomScaleStepChange(false);
        }

        public bool IsCanZoomIn()
        {
            // A null anywhere in the chain makes the lifted comparison false and disables zoom in.
            // For example, Scale 2 against MaxZoom 4 allows it unless IsCurrentNodeLuminarMobile
            // is true; zoom out mirrors this with MinZoom.
            return _renderManager?.ImageState?.ImageStateInfo?.Scale < _renderManager?.ImageState?.MaxZoom && !_mainContainer.IsCurrentNodeLuminarMobile;
        }

        public bool IsCanZoomOut()
        {
            return _renderManager?.ImageState?.ImageStateInfo?.Scale > _renderManager?.ImageState?.MinZoom && !_mainContainer.IsCurrentNodeLuminarMobile;
        }

        public void ImageQuickCompareExecute(bool isVisible)
        {
            EventContainer.EventInstance.EventAggregator.GetEvent<ImageQuickCompareVisibilityChangedEvent>().Publish(isVisible);
        }

        public void ImageSplitCompareExecute(bool isVisible)
        {
            _renderManager?.ImageState?.SetIsCompareVisible(isVisible);
        }
    }
}
