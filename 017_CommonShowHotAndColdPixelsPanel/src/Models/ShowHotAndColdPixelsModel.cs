/*
 * Tracks the current image document and the active navigation view through Prism event-aggregator
 * subscriptions, and forwards hot and cold pixel display requests to that document's layers
 * service. The subscriptions are made in the constructor, run on the UI thread, and pass false for
 * keepSubscriberReferenceAlive, so the aggregator holds only weak references. A new document
 * replaces the cached document and service, then raises DocumentStateChanged so listeners reset
 * their toggles.
 */
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Logics;
using System;

namespace Common.ShowHotAndColdPixelsPanel.Models
{
    public class ShowHotAndColdPixelsModel
    {
        #region Fields

        /// <summary>
        /// Shared aggregator taken from EventContainer, used both to subscribe and to publish
        /// clipping visibility.
        /// </summary>
        private readonly Prism.Events.IEventAggregator _eventAggregator;
        private IImageDocument _document;
        private ILayersService _layersService;
        /// <summary>
        /// Holds the enum's default value until the first NavigationToModuleEvent arrives.
        /// </summary>
        private NavigationToViewEnum _currentModule;

        #endregion Fields

        #region Events

        public event Action<bool> DocumentStateChanged;

        #endregion Events

        #region Constructors and Destructor

        public ShowHotAndColdPixelsModel()
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            Init();
        }

        #endregion Constructors and Destructor

        #region Methods

        public void SetShowColdPixels(bool show)
        {
            // Both fields stay null until a NewDocumentCreated event arrives, or after a null
            // document is published, so calls before then are ignored.
            if (_document == null || _layersService == null)
            {
                return;
            }

            _layersService?.SetShowColdPixels(_document, show);
        }

        public void SetShowHotPixels(bool show)
        {
            if (_document == null || _layersService == null)
            {
                return;
            }

            _layersService.SetShowHotPixels(_document, show);
        }

        /// <summary>
        /// Broadcasts the combined visibility to other subscribers; the view model passes true only
        /// when both toggles are on.
        /// </summary>
        public void ShowHotAndColdPixelsChanged(bool state)
        {
            _eventAggregator.GetEvent<ClippingVisibilityChangedEvent>().Publish(state);
        }

        /// <summary>
        /// For example, in the Histogram view this returns false and the clipping command is
        /// disabled, while any view not listed returns true.
        /// </summary>
        public bool ShowHideClippingCanExecute()
        {
            bool result = true;
            switch (_currentModule)
            {
                case NavigationToViewEnum.Histogram:
                case NavigationToViewEnum.Geometric:
                case NavigationToViewEnum.Local:
                case NavigationToViewEnum.Others:
                case NavigationToViewEnum.RecordedAction:
                    result = false;
                    break;
                default:
                    result = true;
                    break;
            }
            return result;
        }

        #region Init
        private void Init()
        {
            _eventAggregator.GetEvent<NewDocumentCreated>().Subscribe(OnNewDocumentCreated, Prism.Events.ThreadOption.UIThread, false);
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModuleChanged, Prism.Events.ThreadOption.UIThread, false);
        }
        #endregion

        #region Events

        private void RaiseDocumentStateChanged()
        {
            // Always passes false, so subscribers switch both toggles off for the new document.
            DocumentStateChanged?.Invoke(false);
        }
        #endregion Events

        #region Events

        private void OnNavigationToModuleChanged(NavigationToViewEnum view)
        {
            _currentModule = view;
        }

        private void OnNewDocumentCreated(IImageDocument document)
        {
            _document = document;
            // The null-conditional clears the service when the document is null instead of
            // throwing.
            _layersService = document?.LayersService;
            RaiseDocumentStateChanged();
        }

        #endregion Events

        #endregion Methods
    }
}
