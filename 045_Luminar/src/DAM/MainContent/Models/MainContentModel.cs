/*
 * Builds and holds the main content area's sub-models and command managers, and turns aggregator
 * events into .NET events that its consumers subscribe to. Init creates ActionUserModel,
 * subscribes handlers on the UI thread, and then builds Loader, OpenImagesModel, MenuModel,
 * ExportModel, PrintModel and the two command managers from the shared DAMContainer, so all of
 * these properties are set once the constructor returns. The handler on the current
 * ProcessingManager's OperationFailed is attached when a document is created and again after a
 * successful reload. It is detached on unload and when it reports a failure, so later failures are
 * not reported until it is attached again. Load, history and processing failures are logged and
 * forwarded only when the file name resolves through NodeNavigator.TryGetSelectedImageModel.
 */
namespace Luminar.DAM.MainContent.Models
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using Common.Core.Events;
    using Common.Core.Events.DocumentEvents;
    using Common.Core.Interfaces;
    using Common.Infrastructure;
    using Common.Infrastructure.Common.CrashLogging;
    using Common.Infrastructure.Enums;
    using Common.Infrastructure.Events;
    using Common.Infrastructure.Events.PanelsVisibility;
    using Common.Infrastructure.Logics;
    using Common.Settings;
    using Luminar.DAM.Core.Containers;
    using Luminar.DAM.Core.DAMEvents;
    using Luminar.DAM.Core.Documents;
    using Luminar.DAM.Core.EventArgs;
    using Luminar.DAM.Core.Managers;
    using Luminar.DAM.Core.Mediators.CommandManagers;
    using Luminar.DAM.Core.Models;
    using Luminar.DAM.Core.Models.Export;
    using Luminar.DAM.Infrastructure.Interfaces;
    using Prism.Events;
    using Luminar.DAM.MainContent.Mediators;
    using Unity;

    public class MainContentModel
    {
        #region Fields

        private readonly IEventAggregator _eventAggregator;        
        private readonly DAMContainer _container;        
        /// <summary>
        /// Serializes RaiseImageProcessingOperationFailed, which can be raised off the UI thread
        /// because it marshals to the dispatcher itself.
        /// </summary>
        private readonly object _syncRoot = new object();
        private ActionUserModel _actionUserModel;
        /// <summary>
        /// Raised after IsPreviewLoadState has been updated, so handlers read the new value.
        /// </summary>
        public event Action ImageLoadStateChanged;
        
        public event Action<bool> PresetsPanelVisibilityChanged;
        public event Action<bool> RightPanelVisibilityChanged;
        public event Action<bool> LeftPanelVisibilityChanged;
        public event Action<bool> FiltersPanelVisibilityChanged;
        public event Action<bool> ImageAttributesPanelVisibilityChanged;

        public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> ImageProcessingOperationFailed;
        public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> ImageLoadFailed;
        public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> HistoryLoadFailed;
        /// <summary>
        /// This is a public delegate field, not an event, so outside code can also assign it or
        /// invoke it directly.
        /// </summary>
        public Action<SolidColorBrush> BackgroundColorChanged;

        #endregion Fields

        #region Properties

        public DAMLoader Loader { get; private set; }
        public OpenImagesModel OpenImagesModel { get; private set; }
        public MenuModel MenuModel { get; private set; }
        public ExportModel ExportModel { get; private set; }
        public PrintModel PrintModel { get; private set; }
        public DAMMediatorCommandManager CommandManager { get; private set; }
        public DialogMediatorCommandManager DialogCommandManager { get; private set; }

        /// <summary>
        /// Set to true on every selection change and set to the inverse of the editing flag on
        /// EditingEnabledChanged.
        /// </summary>
        public bool IsPreviewLoadState { get; private set; }

        #endregion Properties

        #region Construction

        public MainContentModel(DAMContainer container)
        {
            _container = container;
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            Init();
        }

        #endregion Construction

        #region Methods

        public SolidColorBrush GetSelectedColor()
        {
            return CommonSettings.Instance.GetSelectedBackgroundColor();
        }

        /// <summary>
        /// Returns Loader's result. On success it reattaches the failure handler to the document
        /// that is current after the reload, because the handler detaches itself when it reports a
        /// failure. On failure nothing is attached.
        /// </summary>
        public bool RemoveLastStepAndReload(IDAMImageModel model)
        {
            var result = Loader.TryRemoveCurrentStateAndReload(model);

            if (result)
            {
                var processingManager = _container?.CurrentImageDocument?.ProcessingManager;
                if (processingManager != null)
                {
                    processingManager.OperationFailed += RaiseImageProcessingOperationFailed;
                }
            }

            return result;
        }

        /// <summary>
        /// Same pattern as RemoveLastStepAndReload, but it clears the whole history through
        /// Loader.TryClearImageHistoryAndReload.
        /// </summary>
        public bool RemoveAllImageHistoryAndReload(IDAMImageModel model)
        {
            var result = Loader.TryClearImageHistoryAndReload(model);
            if (result && _container.CurrentImageDocument != null)
            {
                _container.CurrentImageDocument.ProcessingManager.OperationFailed += RaiseImageProcessingOperationFailed;
            }

            return result;
        }

        private void Init()
        {
            // ActionUserModel is created first and subscribes its own share events on the same
            // aggregator.
            _actionUserModel = new ActionUserModel(_container);
            _eventAggregator.GetEvent<NewDocumentCreated>().Subscribe(OnNewDocumentCreated, ThreadOption.UIThread);
            _eventAggregator.GetEvent<DocumentUnloaded>().Subscribe(OnDocumentUnloaded, ThreadOption.UIThread);
            _eventAggregator.GetEvent<PresetsPanelVisibilityChanged>().Subscribe(OnPresetsPanelVisibilityChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<RightPanelVisibilityChanged>().Subscribe(OnRightPanelVisibilityChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<LeftPanelVisibilityChanged>().Subscribe(OnLeftPanelVisibilityChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ImageAttributesPanelVisibilityChanged>()
                .Subscribe(OnImageAttributesPanelVisibilityChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<BackgroundColorChangedEvent>().Subscribe(OnBackgroundColorChangedEvent, ThreadOption.UIThread);
            _eventAggregator.GetEvent<FiltersPanelVisibilityChanged>().Subscribe(OnFiltersPanelVisibilityChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<SelectedImageModelChanged>().Subscribe(OnSelectedImageModelChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<EditingEnabledChanged>().Subscribe(OnImageLoadStateChanged, ThreadOption.UIThread);
            _eventAggregator.GetEvent<ImageLoadFailed>().Subscribe(OnImageLoadFailed, ThreadOption.UIThread);
            _eventAggregator.GetEvent<HistoryLoadFailed>().Subscribe(OnHistoryLoadFailed, ThreadOption.UIThread);

            // Resolved as IDAMPathsProvider and cast to ApplicationEnvironment.IPathsProvider when
            // OpenImagesModel is built.
            var pathesProvider = ApplicationEnvironment.IOContainer.Instance.Resolve<IDAMPathsProvider>();
            Loader = new DAMLoader(_container);
            OpenImagesModel = new OpenImagesModel((ApplicationEnvironment.IPathsProvider) pathesProvider, _container.NodeManager, _container.GalleryManager, _container.LoadManager, _container.TaskManager,
                _container.DocumentManager);
            MenuModel = new MenuModel();
            ExportModel = new ExportModel(_container);
            PrintModel = new PrintModel(_container);

            // The command managers are built last because they take the container and the models
            // just created.
            CommandManager = new DAMMediatorCommandManager(_container, OpenImagesModel, MenuModel, ExportModel, PrintModel);
            DialogCommandManager = new DialogMediatorCommandManager(_container.NodeManager, _container.FolderImporter);
        }

        private void OnDocumentUnloaded()
        {
            // Detaching a handler that is not attached has no effect, so this is harmless when the
            // handler has already removed itself.
            if (_container.CurrentImageDocument?.ProcessingManager != null)
            {
                _container.CurrentImageDocument.ProcessingManager.OperationFailed -=
                    RaiseImageProcessingOperationFailed;
            }
        }

        public void LoadImageFromSettings()
        {
            Loader.LoadImageFromSetting();
        }

        private void OnNewDocumentCreated(IImageDocument document)
        {
            // Every new document gets the failure handler. This assumes the document and its
            // ProcessingManager are not null.
            document.ProcessingManager.OperationFailed += RaiseImageProcessingOperationFailed;
        }

        private void OnImageLoadFailed(IPropagateExceptionEventArgs<IDAMImageModel> args)
        {
            // A failure whose file name does not resolve to a model is dropped without logging or
            // notification.
            var model = _container.NodeManager.NodeNavigator.TryGetSelectedImageModel(args.FileName);
            if (model != null)
            {
                LogPropagatedException(args.Exception, CrashType.EditingORBFailed, args.FileName);
                ImageLoadFailed?.Invoke(args);
            }
        }


        private void OnHistoryLoadFailed(IPropagateExceptionEventArgs<IDAMImageModel> args)
        {           
            var model = _container.NodeManager.NodeNavigator.TryGetSelectedImageModel(args.FileName);
            if (model != null)
            {
                LogPropagatedException(args.Exception, CrashType.HistoryLoad, args.FileName);
                HistoryLoadFailed?.Invoke(args);
            }
        }

        /// <summary>
        /// Inside the lock it resolves the model, detaches itself from the current document, logs
        /// the failure, disposes args.Model, and then raises ImageProcessingOperationFailed on the
        /// UI thread with a DAM args object carrying the resolved model in place of the disposable.
        /// </summary>
        private void RaiseImageProcessingOperationFailed(IPropagateExceptionEventArgs<IDisposable> args)
        {
            lock (_syncRoot)
            {
               var model = _container.NodeManager.NodeNavigator.TryGetSelectedImageModel(args.FileName);
                if (model != null)
                {
                    _container.CurrentImageDocument.ProcessingManager.OperationFailed -=
                        RaiseImageProcessingOperationFailed;
                    
                    LogPropagatedException(args.Exception, CrashType.PipelineChanging, args.FileName);
                    args.Model.Dispose();
                    // Dispatcher.Invoke blocks until the UI handlers return, and the lock is still
                    // held meanwhile, so another failure report waits for them.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        ImageProcessingOperationFailed?.Invoke(new PropagateDAMImageExceptionEventArgs
                        {
                            FileName = args.FileName,
                            Exception = args.Exception,
                            Model = model
                        });
                    });
                }
            }
        }

        private void OnImageLoadStateChanged(bool isEditEnabled)
        {
            // For example, EditingEnabledChanged(true) sets IsPreviewLoadState to false, and false
            // sets it to true.
            IsPreviewLoadState = !isEditEnabled;
            ImageLoadStateChanged?.Invoke();
        }

        private void OnSelectedImageModelChanged(IDAMImageModel currentImageModel)
        {
            // Any selection change returns the view to the preview state, whatever model is
            // passed.
            IsPreviewLoadState = true;
            ImageLoadStateChanged?.Invoke();
        }

        private void OnFiltersPanelVisibilityChanged(bool isVisible)
        {
            FiltersPanelVisibilityChanged?.Invoke(isVisible);
        }

        private void OnBackgroundColorChangedEvent(SolidColorBrush color)
        { 
            BackgroundColorChanged?.Invoke(color);
        }

        private void OnPresetsPanelVisibilityChanged(bool isVisible)
        {
            PresetsPanelVisibilityChanged?.Invoke(isVisible);
        }

        private void OnRightPanelVisibilityChanged(bool isVisible)
        {
            RightPanelVisibilityChanged?.Invoke(isVisible);
        }

        private void OnLeftPanelVisibilityChanged(bool isVisible)
        {
            LeftPanelVisibilityChanged?.Invoke(isVisible);
        }

        private void OnImageAttributesPanelVisibilityChanged(bool isVisible)
        {
            ImageAttributesPanelVisibilityChanged?.Invoke(isVisible);
        }


        /// <summary>
        /// Reports the error through SentryLogger.CaptureException. A file name tag is built only
        /// when a non-empty name is given.
        /// </summary>
        private void LogPropagatedException(Exception error, CrashType exceptionType, string fileName = null)
        {
            ExceptionTag imageFileNameTag = null;
            if (!string.IsNullOrEmpty(fileName))
            {
                imageFileNameTag = new ExceptionTag(CrashType.ImageFileName, fileName);
            }

            SentryLogger.CaptureException(error, CrashType.PropagateException, new[] { imageFileNameTag });
        }


        #endregion Methods
    }
}
