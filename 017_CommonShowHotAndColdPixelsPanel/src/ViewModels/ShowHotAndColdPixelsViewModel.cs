/*
 * Exposes two bindable toggles for hot and cold pixels. Each real change is pushed to the model,
 * raised as a property change, and then published as a combined clipping flag. Init subscribes to
 * the model's document reset and assigns this instance's handlers to the shared ShowHideClipping
 * tools command. A later instance doing the same replaces those handlers.
 */
using Common.MVVM;
using Common.ShowHotAndColdPixelsPanel.Models;

namespace Common.ShowHotAndColdPixelsPanel.ViewModels
{
    public class ShowHotAndColdPixelsViewModel : ObservableItem
    {
        private ShowHotAndColdPixelsModel _model;
        private bool _showHotPixels;
        private bool _showColdPixels;

        public ShowHotAndColdPixelsViewModel()
        {
            _model = new ShowHotAndColdPixelsModel();
            Init();
        }

        #region Properties

        public bool ShowColdPixels
        {
            get => _showColdPixels;

            set
            {
                // The equality check avoids redundant service calls and duplicate clipping events.
                if (_showColdPixels != value)
                {
                    _showColdPixels = value;

                    _model.SetShowColdPixels(_showColdPixels);

                    RaisePropertyChanged(() => ShowColdPixels);

                    PublishShowPixelChanged();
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
                    _showHotPixels = value;

                    _model.SetShowHotPixels(_showHotPixels);

                    RaisePropertyChanged(() => ShowHotPixels);

                    PublishShowPixelChanged();
                }
            }
        }

        #endregion Properties

        #region Methods

        private void Init()
        {
            _model.DocumentStateChanged += OnDocumentStateChanged;

            var commonMediator = Infrastructure.Mediators.CommandMediatorContainer.Instance.GetMediator<
                Infrastructure.Mediators.ICommonCommandMediatorContainer>();

            commonMediator.ToolsCommands.ShowHideClipping.ActionExecute = ShowHideClipping;
            commonMediator.ToolsCommands.ShowHideClipping.FunctionCanExecute = _model.ShowHideClippingCanExecute;
        }

        /// <summary>
        /// If both toggles are on, both go off; any other combination, such as only hot on, turns
        /// both on. Each setter that actually changes updates the model, the UI and the clipping
        /// event.
        /// </summary>
        private void ShowHideClipping()
        {
            if (ShowColdPixels && ShowHotPixels)
            {
                // The chained assignment sets ShowHotPixels first, so the intermediate publish
                // reports false.
                ShowColdPixels = ShowHotPixels = false;
                return;
            }

            ShowColdPixels = ShowHotPixels = true;
        }

        /// <summary>
        /// Writes the backing fields directly, bypassing the setters, so only the UI refreshes. The
        /// new document's layers service is not called and no clipping event is published.
        /// </summary>
        private void OnDocumentStateChanged(bool show)
        {
            if (_showColdPixels != show)
            {
                _showColdPixels = show;
                RaisePropertyChanged(() => ShowColdPixels);
            }

            if (_showHotPixels != show)
            {
                _showHotPixels = show;
                RaisePropertyChanged(() => ShowHotPixels);
            }
        }

        /// <summary>
        /// For example, hot on with cold off publishes false.
        /// </summary>
        private void PublishShowPixelChanged()
        {
            if (ShowHotPixels && ShowColdPixels)
            {
                _model.ShowHotAndColdPixelsChanged(true);
                return;
            }

            _model.ShowHotAndColdPixelsChanged(false);
        }

        #endregion Methods
    }
}
