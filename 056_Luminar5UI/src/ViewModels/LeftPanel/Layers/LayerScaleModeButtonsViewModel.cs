/*
 * Exposes three scale-mode commands (fit, fill and stretch) for the current layer, plus a
 * visibility flag for the buttons. Each command snapshots the layer's transform before it records
 * anything. Its do action selects the layer by Id, sets the auto-scale mode and sends analytics.
 * Its undo action selects the layer and restores the snapshot. The view is told to re-read
 * IsVisible whenever storage reports a current-layer change, a composer change or a composer
 * reinit.
 */
using Common.Core.Interfaces.History;
using Common.Core.Models.History;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Logics.Special;
using Common.ImageProcessing.Primitives;
using Common.UI.Extensions;
using Common.Web.Helpers;
using Luminar.Filters.ViewModels.Base;
using Luminar5.Core.Layers;
using Prism.Commands;
using System.Threading.Tasks;

namespace Luminar5.UI.ViewModels.LeftPanel.Layers
{
    public class LayerScaleModeButtonsViewModel : BaseFilterItem
    {
        #region Private Fields

        private readonly IImageComposerStorage _composerStorage;
        private readonly IImageOperationManager _historyService;
        private readonly IHistoryNavigator _historyNavigator;
        private DelegateCommand _aspectFitCommand;
        private DelegateCommand _aspectFillCommand;
        private DelegateCommand _scaleToFillCommand;

        #endregion

        #region Public Properties

        public DelegateCommand AspectFitCommand => _aspectFitCommand ??= new DelegateCommand(AspectFitCommandxecute);

        public DelegateCommand AspectFillCommand => _aspectFillCommand ??= new DelegateCommand(AspectFillCommandExecute);

        public DelegateCommand ScaleToFillCommand => _scaleToFillCommand ??= new DelegateCommand(ScaleToFillCommandExecute);

        /// <summary>
        /// True unless the current layer is the base layer. A missing composer or layer also yields
        /// true, because null compared with true is not equal.
        /// </summary>
        public bool IsVisible => _composerStorage.CurrentImageComposer?.CurrentLayer?.IsBaseLayer != true;

        #endregion

        #region Constructors

        public LayerScaleModeButtonsViewModel(
            IImageComposerStorage imageComposerStorage,
            IImageOperationManager historyService,
            IHistoryNavigator historyNavigator)
        {
            _composerStorage = imageComposerStorage;
            _historyService = historyService;
            _historyNavigator = historyNavigator;
            // These subscriptions keep IsVisible current. None of the handlers reads its argument;
            // each just raises a change for IsVisible.
            _composerStorage.CurrentLayerChanged += OnCurrentLayerChanged;
            _composerStorage.ComposerChanged += OnComposerChanged;
            _composerStorage.ComposerReinit += OnComposerReinit;
        }

        private void OnComposerReinit()
        {
            RaisePropertyChanged(nameof(IsVisible));
        }

        private void OnComposerChanged(Common.Infrastructure.ImageProcessing.Composer.IImageComposer composer)
        {
            RaisePropertyChanged(nameof(IsVisible));
        }

        private void OnCurrentLayerChanged(CurrentLayerChangedEventArgs args)
        {
            RaisePropertyChanged(nameof(IsVisible));
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Does nothing and records no history if there is no current layer.
        /// </summary>
        private void AspectFitCommandxecute()
        {
            var layer = _composerStorage?.CurrentImageComposer?.CurrentLayer;

            if (layer != null)
            {
                // The transform is taken when the command runs, not when do executes, so undo
                // returns the layer to its state before this scale change.
                var prevoiusTransform = layer.GetTransform();

                var doFunc = () =>
                {
                    SetScaleMode(layer.Id, ScaleMode.Fit);
                    SendAnalytics("Fit");
                    return Task.CompletedTask;
                };

                // Undo restores the saved matrix through SetTransform rather than calling
                // SetAutoScale with an earlier mode.
                var undoFunc = () =>
                {
                    SetTransform(layer.Id, prevoiusTransform);
                    return Task.CompletedTask;
                };

                _historyService.RecordAction(doFunc, undoFunc);
            }
        }

        private void AspectFillCommandExecute()
        {
            var layer = _composerStorage?.CurrentImageComposer?.CurrentLayer;
            if (layer != null)
            {
                var prevoiusTransform = layer.GetTransform();

                var doFunc = () =>
                {
                    SetScaleMode(layer.Id, ScaleMode.Fill);
                    SendAnalytics("Fill");
                    return Task.CompletedTask;
                };

                var undoFunc = () =>
                {
                    SetTransform(layer.Id, prevoiusTransform);
                    return Task.CompletedTask;
                };

                _historyService.RecordAction(doFunc, undoFunc);
            }
        }

        /// <summary>
        /// The scale-to-fill button maps to ScaleMode.Stretch and reports "Stretch" to analytics.
        /// </summary>
        private void ScaleToFillCommandExecute()
        {
            var layer = _composerStorage?.CurrentImageComposer?.CurrentLayer;
            if (layer != null)
            {
                var prevoiusTransform = layer.GetTransform();

                var doFunc = () =>
                {
                    SetScaleMode(layer.Id, ScaleMode.Stretch);
                    SendAnalytics("Stretch");
                    return Task.CompletedTask;
                };

                var undoFunc = () =>
                {
                    SetTransform(layer.Id, prevoiusTransform);
                    return Task.CompletedTask;
                };

                _historyService.RecordAction(doFunc, undoFunc);
            }
        }

        /// <summary>
        /// All three commands report under ActionInvokedLayer, with the labels Fit, Fill or
        /// Stretch.
        /// </summary>
        private void SendAnalytics(string action)
        {
            Analytics.Send(AnalyticsEventsEnum.ActionInvokedLayer, action);
        }

        /// <summary>
        /// Selects the recorded layer first so the auto-scale lands on it. It returns quietly if no
        /// layer is current after the selection.
        /// </summary>
        private void SetScaleMode(string layerId, ScaleMode mode)
        {
            _historyNavigator.SelectLayer(layerId);
            var layer = _composerStorage.CurrentImageComposer?.CurrentLayer;
            if(layer == null)
            {
                return;
            }

            layer.SetAutoScale(mode);
        }

        /// <summary>
        /// Restores the saved matrix on the recorded layer, then raises the layer's
        /// transform-changed notification with that matrix converted by ToMatrix. That step
        /// requires the current layer to be a LayerModel.
        /// </summary>
        private void SetTransform(string layerId, MatrixData prevoiusTransform)
        {
            _historyNavigator.SelectLayer(layerId);
            var layer = _composerStorage.CurrentImageComposer?.CurrentLayer;
            layer?.SetTransform(prevoiusTransform);
            if(layer == null)
            {
                return;
            }

            ((LayerModel)layer).RaiseTransformChanged(prevoiusTransform.ToMatrix());
        }

        #endregion
    }
}
