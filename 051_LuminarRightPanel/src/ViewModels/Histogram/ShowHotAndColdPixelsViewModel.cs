/*
 * Holds the hot and cold clipping toggles for binding and routes the shared ShowHideClipping
 * command to them through the command mediator. Each toggle change stores the field, pushes the
 * flag to the current composer through the model, raises IsClippingVisible, publishes the combined
 * visibility and sends analytics tagged "Highlights" or "Shadows". The command flips both toggles
 * together, and the model's HideClipping event forces both off.
 */
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.MVVM;
using Common.Web.Helpers;
using Luminar.RightPanel.Models;

namespace Luminar.RightPanel.ViewModels.Histogram
{
    public class ShowHotAndColdPixelsViewModel : ObservableItem
    {
        private readonly ShowHotAndColdPixelsModel _model;
        private bool _showHotPixels;
        private bool _showColdPixels;

        public bool ShowColdPixels
        {
            get => _showColdPixels;
            set
            {
                // Change-only guard: setting the same value sends no composer update, event or
                // analytics.
                if (_showColdPixels != value)
                {
                    SetShowColdPixels(value);
                    RaisePropertyChanged(nameof(ShowColdPixels));
                }
            }
        }

        public bool ShowHotPixels
        {
            get => _showHotPixels;
            set
            {
                if (_showHotPixels != value)
                {
                    SetShowHotPixels(value);
                    RaisePropertyChanged(nameof(ShowHotPixels));
                }
            }
        }

        /// <summary>
        /// Clipping counts as visible when either overlay is on.
        /// </summary>
        public bool IsClippingVisible => ShowHotPixels || ShowColdPixels;

        public ShowHotAndColdPixelsViewModel(
            IImageComposerStorage composerStorage,
            IRightPanelStateReporter rightPanelStateReporter)
        {
            _model = new ShowHotAndColdPixelsModel(composerStorage, rightPanelStateReporter);
            Init();
        }

        private void Init()
        {
            _model.HideClipping += OnHideClipping;

            ICommonCommandMediatorContainer mediator = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            // Routes the mediator's ShowHideClipping command to this instance's execute and
            // can-execute logic.
            mediator.ToolsCommands.ShowHideClipping.ActionExecute = ShowHideClippingExecute;
            mediator.ToolsCommands.ShowHideClipping.FunctionCanExecute = ShowHideClippingCanExecute;
        }

        private void OnHideClipping()
        {
            SwitchClippings(false);
        }

        private void ShowHideClippingExecute()
        {
            // If either overlay is on, both turn off; both turn on only when both are off. For
            // example, with hot on and cold off, IsClippingVisible is true, so both become false.
            bool showClippings = !IsClippingVisible;
            SwitchClippings(showClippings);
        }

        private bool ShowHideClippingCanExecute() => _model.ShowHideClippingCanExecute();

        private void SwitchClippings(bool showClippings)
        {
            // Each setter fires on its own, so turning both off from both on publishes true and
            // then false. The first publish is true because hot is still on when cold changes.
            ShowColdPixels = showClippings;
            ShowHotPixels = showClippings;
        }

        private void SetShowColdPixels(bool showCold)
        {
            // The field is written before publishing, so IsClippingVisible already reflects the
            // new value.
            _showColdPixels = showCold;
            _model.SetShowColdPixels(showCold);
            PublishClippingVisibilityChanged();
            SendClippingAnalytics(showCold, "Shadows");
        }

        private void SetShowHotPixels(bool showHot)
        {
            _showHotPixels = showHot;
            _model.SetShowHotPixels(showHot);
            PublishClippingVisibilityChanged();
            SendClippingAnalytics(showHot, "Highlights");
        }

        private void PublishClippingVisibilityChanged()
        {
            RaisePropertyChanged(nameof(IsClippingVisible));
            _model.PublishClippingVisibilityChanged(IsClippingVisible);
        }

        private static void SendClippingAnalytics(bool show, string clippingsMode)
        {
            Analytics.Send(show ? AnalyticsEventsEnum.ClippingShown : AnalyticsEventsEnum.ClippingHidden, clippingsMode);
        }
    }
}
