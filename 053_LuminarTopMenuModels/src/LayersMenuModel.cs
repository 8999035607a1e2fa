/*
 * Backs the Layers menu. Adjustment and image layers are added directly through the layers service
 * of the document last announced by NewDocumentCreated, while stamped and merge layers run
 * commands from the shared mediator. A flag set on each navigation event allows layer adding only
 * in certain modules, and every can-query combines that flag with document, service or mediator
 * checks. Navigation and current-layer changes, both delivered on the UI thread, invoke
 * EnabledAddLayersChanged so the view re-queries. A new document only replaces the stored document
 * and service and does not raise the callback.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Common.Core.Events.DocumentEvents;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Logics;
using static Common.Infrastructure.Logics.EventContainer;
using Common.Infrastructure.Mediators;
using Common.LoadImage.Models;
using Prism.Events;

namespace Luminar.TopMenu.Models
{
    public class LayersMenuModel
    {
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Replaced together with _layersService on every NewDocumentCreated event; a null document
        /// sets both to null.
        /// </summary>
        private IImageDocument _document;
        private ILayersService _layersService;

        private Boolean _isEnabledAddLayers;
        private ICommonCommandMediatorContainer _mediatorContainer;

        public Action EnabledAddLayersChanged;

        public LayersMenuModel()
        {
            _eventAggregator = EventInstance.EventAggregator;
            Init();
        }

        public void AddAdjustmentLayer()
        {
            try
            {
                // Both the document and the service must be set; otherwise the request is skipped
                // without any feedback.
                if (_document != null && _layersService != null)
                {
                    _layersService.AddAdjustmentLayerAfterCurrent(_document, _document.CancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        public void AddImageLayer(String pathToFile)
        {
            try
            {
                if (_layersService != null)
                {
                    // Loading runs in a thread-pool task that is not awaited, so this method
                    // returns at once. Exceptions thrown inside the task, including cancellation,
                    // do not reach the catch below. _document is read when the task runs, not when
                    // the method is called.
                    Task.Run(() =>
                    {
                        var textureContainer = new TextureLoader();
                        textureContainer.LoadImage(pathToFile, _document.CancellationToken, isRawDevelopApply: false,
                            isAddImageLayer: true);
                        // A layer is added only when the loader produced an image; otherwise the
                        // request ends quietly.
                        if (textureContainer.Image != null)
                        {
                            _layersService.AddImageLayerAfterCurrent(_document, textureContainer.Image,
                                Path.GetFileName(pathToFile), pathToFile, _document.CancellationToken, true);
                        }
                    });
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        public void AddStampedLayer()
        {
            _mediatorContainer.LayersCommands.AddStamped.Execute();
        }

        public void AddMergeAllLayer()
        {
            _mediatorContainer.LayersCommands.MergeAll.Execute();
        }

        public void AddMergeVisibleLayer()
        {
            _mediatorContainer.LayersCommands.MergeVisible.Execute();
        }

        public Boolean GetCanAddAdjustmentLayer()
        {
            // The null checks come first and && short-circuits, so CanAddNewLayer is never called
            // with a missing document or service.
            return _isEnabledAddLayers && _document != null && _layersService != null &&
                   _layersService.CanAddNewLayer(_document);
        }

        public Boolean GetCanAddImageLayer()
        {
            return _isEnabledAddLayers && _document != null && _layersService != null &&
                   _layersService.CanAddNewLayer(_document);
        }

        public Boolean GetCanAddMergeAllLayer()
        {
            // Merge availability does not check the document; beyond the flag, it is left entirely
            // to the mediator command.
            return _isEnabledAddLayers && _mediatorContainer.LayersCommands.MergeAll.CanExecute();
        }

        public Boolean GetCanAddMergeVisibleLayer()
        {
            return _isEnabledAddLayers && _mediatorContainer.LayersCommands.MergeVisible.CanExecute();
        }

        public Boolean GetCanAddStampedLayer()
        {
            return _isEnabledAddLayers && _mediatorContainer.LayersCommands.AddStamped.CanExecute() &&
                   _document != null && _layersService != null && _layersService.CanAddNewLayer(_document);
        }

        private void Init()
        {
            // Adding stays disabled until the first navigation event.
            _isEnabledAddLayers = false;
            _mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            _eventAggregator.GetEvent<NewDocumentCreated>().Subscribe(OnNewDocumentCreated, ThreadOption.UIThread);
            _eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(OnNavigationToModuleChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<CurrentLayerChanged>().Subscribe(OnCurrentLayerCanged, ThreadOption.UIThread);
        }

        private void OnNewDocumentCreated(IImageDocument document)
        {
            _document = document;
            _layersService = document?.LayersService;
        }

        private void OnNavigationToModuleChanged(NavigationToViewEnum module)
        {
            _isEnabledAddLayers = false;
            // The range check depends on NavigationToViewEnum order: every value from Edit1 to
            // SaveAndExport qualifies. Since && binds tighter than ||, Watermarking is accepted
            // separately.
            if (module >= NavigationToViewEnum.Edit1 && module <= NavigationToViewEnum.SaveAndExport ||
                module == NavigationToViewEnum.Watermarking)
            {
                // Layer adding is gated by the ShowFilters permission, so a disabled permission
                // keeps every add item off.
                _isEnabledAddLayers = ApplicationHelper.Instance.IsEnabled(PermissionEnum.ShowFilters);
            }

            EnabledAddLayersChanged?.Invoke();
        }

        /// <summary>
        /// The layer argument is not used; a change of current layer only triggers a re-query.
        /// </summary>
        private void OnCurrentLayerCanged(ILayer layer)
        {
            EnabledAddLayersChanged?.Invoke();
        }
    }
}
