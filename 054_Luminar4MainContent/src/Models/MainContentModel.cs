/*
 * Acts as the model behind the main content area. It subscribes to application-wide Prism events
 * on the UI thread and re-raises most of them as plain .NET events for its view-side consumers. It
 * builds the loader, open-images, menu, export, print and command-manager objects it exposes, and
 * handles command-line arguments at startup. It also hooks its failure handler onto image
 * documents' processing managers: it attaches on document creation or after a successful history
 * reload, and detaches on unload or on the first failure for the selected image. Load, history and
 * processing failures are logged and forwarded only when their file name resolves to a selected
 * image model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Luminar.Core.Containers;
using Luminar.DAM.Core;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Export;
using Luminar.DAM.Core.Mediators.CommandManagers;
using Luminar.DAM.Core.EventArgs;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.DAM.MainContent.Mediators;
using Common.Core.Interfaces;
using Common.Core.Events.DocumentEvents;
using Common.Core.Events.HistoryEvents;
using Common.Core.DataModels;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Events.LicenseEvents;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Events.PanelsVisibility;
using Common.Infrastructure.Events;
using Common.Plugin;
using Common.Settings;
using Common.Settings.Trace;
using Luminar.DAM.Core.Interfaces.Managers;
using Prism.Events;
using Unity;
using System.Threading.Tasks;
using Common.Infrastructure.Extensions;
using Luminar.DAM.Core.Interfaces;

namespace Luminar4.MainContent.Models
{
	public class MainContentModel
	{
		private readonly IEventAggregator _eventAggregator;
		private readonly DAMContainer _container;
		private ActionUserModel _actionUserModel;
		private IDebugSettingsProvider _debugSettingsProvider;
		/// <summary>
		/// Guards RaiseImageProcessingOperationFailed, which marshals to the dispatcher itself and
		/// so can be called off the UI thread. The lock makes concurrent calls run their lookup,
		/// detach, log and dispose steps one after another rather than interleaved.
		/// </summary>
		private readonly object _syncRoot = new object();
		public event Action ImageLoadStateChanged;
		public event Action<bool> PresetsPanelVisibilityChanged;
		/// <summary>
		/// A public delegate field rather than an event, so assigning it replaces any handler
		/// already stored.
		/// </summary>
		public Action<SolidColorBrush> BackgroundColorChanged;
		public event Action<bool> RightPanelVisibilityChanged;
		public event Action<bool> LeftPanelVisibilityChanged;
		public event Action<bool> FiltersPanelVisibilityChanged;
		public event Action<bool> ImageAttributesPanelVisibilityChanged;
		public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> ImageProcessingOperationFailed;
		public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> ImageLoadFailed;
		public event Action<IPropagateExceptionEventArgs<IDAMImageModel>> HistoryLoadFailed;

		public DAMLoader Loader { get; private set; }
		public OpenImagesModel OpenImagesModel { get; private set; }
		public MenuModel MenuModel { get; private set; }
		public ExportModel ExportModel { get; private set; }
		public PrintModel PrintModel { get; private set; }
		public DAMMediatorCommandManager CommandManager { get; private set; }
		public DialogMediatorCommandManager DialogCommandManager { get; private set; }

		public MainContentModel(DAMContainer container, ICropSelector cropSelector)
		{
			_container = container;
			// The aggregator comes from the static EventContainer and must be set before Init,
			// which subscribes through it.
			_eventAggregator = EventContainer.EventInstance.EventAggregator;
			Init(cropSelector);
		}

		/// <summary>
		/// Set to true whenever the selected image changes, and to the inverse of the editing flag
		/// on EditingEnabledChanged. Consumers read it after ImageLoadStateChanged fires.
		/// </summary>
		public bool IsPreviewLoadState { get; private set; }

		public SolidColorBrush GetSelectedColor()
		{
			return CommonSettings.Instance.GetSelectedBackgroundColor();
		}

		/// <summary>
		/// RaiseImageProcessingOperationFailed detaches itself on the first failure, so after a
		/// successful reload the handler is attached to whatever processing manager the current
		/// document then has. The loader's result is returned unchanged. On false, nothing is
		/// attached.
		/// </summary>
		public bool RemoveLastStepAndReload(IDAMImageModel model)
		{
		    bool isSuccessReload = Loader.TryRemoveCurrentStateAndReload(model);
            if (isSuccessReload)
			{
				IProcessingManager processingManager = _container?.CurrentImageDocument?.ProcessingManager;
				if (processingManager != null)
				{
					processingManager.OperationFailed += RaiseImageProcessingOperationFailed;
				}
			}
			return isSuccessReload;
		}

		/// <summary>
		/// Same pattern as RemoveLastStepAndReload, but the loader clears the whole image history
		/// instead of only the latest state.
		/// </summary>
		public bool RemoveAllImageHistoryAndReload(IDAMImageModel model)
		{
			bool isSuccessReload = Loader.TryClearImageHistoryAndReload(model);
            if (isSuccessReload && _container.CurrentImageDocument != null)
			{
				_container.CurrentImageDocument.ProcessingManager.OperationFailed += RaiseImageProcessingOperationFailed;
			}
			return isSuccessReload;
		}

		/// <summary>
		/// Example: for args ["a.luminar", "b.jpg"] only the catalog is opened and b.jpg is
		/// ignored. With no arguments at all, nothing happens.
		/// </summary>
		public async void CheckAppArgs()
		{
			string[] args = GetArguments();
			if (args.Any())
			{
				if (HasCatalogPathInArgs(args, out string catalogPath))
				{
					await _container.UIDispatcher.InvokeAsync(async () =>
					{
						await _container.CatalogOperationsManager.OpenCatalogAsync(catalogPath).ConfigureAwait(true);
					}).ConfigureAwait(true);
				}
				else
				{ 
				    // The plugin manager must be initialised first, because TryAddOpenedImages
				    // reads its smart-object flags and paths.
				    PluginManager.Instance.Initialize(args);
                    await TryAddOpenedImages(args).ConfigureAwait(true);
                
                    _eventAggregator.GetEvent<TrialChanged>().Publish();
                }
                
			}
		}

		private void Init(ICropSelector cropSelector)
		{
			// Every subscription uses ThreadOption.UIThread, so each re-raised event reaches its
			// listeners on the UI thread.
			_eventAggregator.GetEvent<NewDocumentCreated>().Subscribe(OnNewDocumentCreated, ThreadOption.UIThread);
			_eventAggregator.GetEvent<DocumentUnloaded>().Subscribe(OnDocumentUnloaded, ThreadOption.UIThread);
			_eventAggregator.GetEvent<PresetsPanelVisibilityChanged>().Subscribe(OnPresetsPanelVisibilityChanged, ThreadOption.UIThread);
			_eventAggregator.GetEvent<RightPanelVisibilityChanged>().Subscribe(OnRightPanelVisibilityChanged, ThreadOption.UIThread);
			_eventAggregator.GetEvent<LeftPanelVisibilityChanged>().Subscribe(OnLeftPanelVisibilityChanged, ThreadOption.UIThread);
			_eventAggregator.GetEvent<ImageAttributesPanelVisibilityChanged>().Subscribe(OnImageAttributesPanelVisibilityChanged, ThreadOption.UIThread);
			_eventAggregator.GetEvent<BackgroundColorChangedEvent>().Subscribe(OnBackgroundColorChangedEvent, ThreadOption.UIThread);
		    _eventAggregator.GetEvent<FiltersPanelVisibilityChanged>().Subscribe(OnFiltersPanelVisibilityChanged, ThreadOption.UIThread);
			_eventAggregator.GetEvent<Luminar.DAM.Core.DAMEvents.SelectedImageModelChanged>().Subscribe(OnSelectedImageModelChanged, ThreadOption.UIThread);
			_eventAggregator.GetEvent<EditingEnabledChanged>().Subscribe(OnEditingEnabledChanged, ThreadOption.UIThread);
			_eventAggregator.GetEvent<ImageLoadStateChanged>().Subscribe(OnImageLoadStateChanged, ThreadOption.UIThread);
			_eventAggregator.GetEvent<HistoryLoaded>().Subscribe(OnHistoryLoaded, ThreadOption.UIThread);
			_eventAggregator.GetEvent<Luminar.DAM.Core.DAMEvents.ImageLoadFailed>().Subscribe(OnImageLoadFailed, ThreadOption.UIThread);
			_eventAggregator.GetEvent<Luminar.DAM.Core.DAMEvents.HistoryLoadFailed>().Subscribe(OnHistoryLoadFailed, ThreadOption.UIThread);

			var damPathsProvider = IOContainer.Instance.Resolve<IDAMPathsProvider>();
			var readerWrapper = IOContainer.Instance.Resolve<IImageReaderWrapper>();
			var imageLoader = IOContainer.Instance.Resolve<IImageLoader>();

			var panelsVisibilityManager = IOContainer.Instance.Resolve<IDAMPanelsVisibilityManager>();

			// The command manager is built last, because it takes OpenImagesModel, MenuModel,
			// ExportModel and PrintModel, which must already exist.
			_actionUserModel = new ActionUserModel(imageLoader, damPathsProvider, _container);
			PrintModel = new PrintModel(imageLoader, _container, panelsVisibilityManager);
			Loader = IOContainer.Instance.Resolve<DAMLoader>();
			OpenImagesModel = IOContainer.Instance.Resolve<OpenImagesModel>();
			MenuModel = new MenuModel();
			ExportModel = IOContainer.Instance.Resolve<ExportModel>();
			CommandManager = new DAMMediatorCommandManager(_container, OpenImagesModel, MenuModel, ExportModel, PrintModel, panelsVisibilityManager, cropSelector);
			DialogCommandManager = new DialogMediatorCommandManager(_container.NodeManager, _container.FolderImporter, panelsVisibilityManager);
		}

		/// <summary>
		/// Detaches from whichever document is current at the moment the event is handled.
		/// </summary>
		private void OnDocumentUnloaded()
		{
			IProcessingManager processingManager = _container.CurrentImageDocument?.ProcessingManager;
			if (processingManager != null)
			{
				processingManager.OperationFailed -= RaiseImageProcessingOperationFailed;
			}
		}

		private void OnNewDocumentCreated(IImageDocument document)
		{
			IProcessingManager processingManager = document.ProcessingManager;
			if (processingManager != null)
			{
				processingManager.OperationFailed += RaiseImageProcessingOperationFailed;
			}
		}

		/// <summary>
		/// A failure is logged and forwarded only when its file name resolves to a selected image
		/// model. Failures for other files are dropped silently.
		/// </summary>
		private void OnImageLoadFailed(IPropagateExceptionEventArgs<IDAMImageModel> args)
		{
			if (_container.NodeManager.NodeNavigator.TryGetSelectedImageModel(args.FileName) != null)
			{
				LogPropagatedException(args.Exception, args.FileName);
				ImageLoadFailed?.Invoke(args);
			}
		}

		private void OnHistoryLoadFailed(IPropagateExceptionEventArgs<IDAMImageModel> args)
		{
			if (_container.NodeManager.NodeNavigator.TryGetSelectedImageModel(args.FileName) != null)
			{
				LogPropagatedException(args.Exception, args.FileName);
				HistoryLoadFailed?.Invoke(args);
			}
		}

		/// <summary>
		/// Example: if a failure arrives for "a.jpg" while a.jpg is selected, the handler detaches
		/// from the current processing manager and logs the error. It then disposes the failing
		/// object from args and synchronously raises ImageProcessingOperationFailed on the
		/// application dispatcher, carrying the DAM image model in place of the IDisposable. Later
		/// failures go unreported until a reload or a new document reattaches the handler.
		/// </summary>
		private void RaiseImageProcessingOperationFailed(IPropagateExceptionEventArgs<IDisposable> args)
		{
			IDAMImageModel selectedModel = null;
			lock (_syncRoot)
			{
				selectedModel = _container.NodeManager.NodeNavigator.TryGetSelectedImageModel(args.FileName);
				if (selectedModel != null)
				{
					_container.CurrentImageDocument.ProcessingManager.OperationFailed -= RaiseImageProcessingOperationFailed;
					LogPropagatedException(args.Exception, args.FileName);
					args.Model.Dispose();
					Application.Current.Dispatcher.Invoke(() => 
						ImageProcessingOperationFailed?.Invoke(new PropagateDAMImageExceptionEventArgs
						{
							FileName = args.FileName, 
							Exception = args.Exception, 
							Model = selectedModel
						}));
				}
			}
		}

		/// <summary>
		/// Disabling editing puts the view into preview state, and enabling it clears that state.
		/// </summary>
		private void OnEditingEnabledChanged(bool isEditEnabled)
		{
			IsPreviewLoadState = !isEditEnabled;
			ImageLoadStateChanged?.Invoke();
		}

		/// <summary>
		/// The state argument is not stored; listeners only learn that something changed.
		/// </summary>
		private void OnImageLoadStateChanged(ImageLoadState state)
		{
			ImageLoadStateChanged?.Invoke();
		}

		private void OnHistoryLoaded()
		{
			ImageLoadStateChanged?.Invoke();
		}
		
		/// <summary>
		/// Any selection change resets to preview state until editing is enabled again.
		/// </summary>
		private void OnSelectedImageModelChanged(SelectedImageChangedParameters parameters)
		{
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
		/// Smart-object mode takes precedence. The ordinary arguments are ignored and only the
		/// plugin's document and original image are opened.
		/// </summary>
		private async Task TryAddOpenedImages(string[] args)
		{
			if (PluginManager.Instance.IsSmartObjectMode)
			{
				await OpenImagesModel.OpenSmartObjectDocumentAsync(PluginManager.Instance.SmartObjectDocumentPath, PluginManager.Instance.OriginalImagePath).ConfigureAwait(false);
				return;
			}

			// Image paths and document paths are filtered separately. Opening and navigating to
			// Develop happen only if at least one of the two lists has items.
			List<string> imagePaths = GetImagePathsFromArguments(args);
			List<System.IO.FileInfo> documentPaths = GetDocumentPathsFromArguments(args);
			if (imagePaths.HasItems() || documentPaths.HasItems())
			{
				await OpenImagesModel.OpenImagesAsync(imagePaths, documentPaths).ConfigureAwait(false);

				OpenImagesModel.NavigateToDevelop();
			}
		}

		/// <summary>
		/// Only the first argument is examined, and the comparison is an exact, case-sensitive
		/// string match on the extension. "x.luminar" matches, but "x.LUMINAR" does not. When false
		/// is returned, the out value is not meant to be used.
		/// </summary>
		private bool HasCatalogPathInArgs(string[] args, out string catalogPath)
		{
			string firstPath = args.FirstOrDefault();
			if (System.IO.Path.GetExtension(firstPath) == ".luminar")
			{
				catalogPath = firstPath;
				return true;
			}

			catalogPath = string.Empty;
			return false;
		}

		/// <summary>
		/// In plugin mode a plugin-specific filter is applied; otherwise the general black-list
		/// filter is used.
		/// </summary>
		private List<string> GetImagePathsFromArguments(string[] args)
		{
			return !PluginHelper.Instance.IsPluginMode
				? _container.BlackListManager.GetFilteredImagePaths(args, null)
				: _container.BlackListManager.GetFilteredImagePathsForPlugin(args);
		}

		private List<System.IO.FileInfo> GetDocumentPathsFromArguments(string[] args)
		{
			// The load manager picks out the arguments that are document files. These are wrapped
			// as FileInfo objects before the black-list filter is applied.
			var documentPaths = _container.LoadManager.GetLoadingFilesDocument(args).Select(x => new System.IO.FileInfo(x));
			return _container.BlackListManager.GetFilteredDocumentPaths(documentPaths, null);
		}
		
		private string[] GetArguments()
		{
			// GetCommandLineArgs puts the executable path first, so it is skipped. For example,
			// ["app.exe", "a.jpg"] becomes ["a.jpg"].
			return Environment.GetCommandLineArgs().Skip(1).ToArray();
		}

		private void LogPropagatedException(Exception error, string fileName = null)
		{
			// Writes the exception's full ToString text, including its type, message and stack
			// trace, at error level.
			Log.Error($"{error}");
		}
	}
}
