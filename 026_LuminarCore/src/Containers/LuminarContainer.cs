/*
 * Wires up the editor's shared managers and builds fully equipped image documents. InitManagers
 * loads filters and workspaces, resolves the load, document, deserialize and render managers from
 * IOContainer, and registers a command mediator. CreateBlankDocument reads RenderManager, so
 * InitManagers must run first. Each blank document gets a new processing manager and image
 * storage, and InitBlankDocument attaches its per-document managers and services, most of them
 * sharing the document's HistoryService. SetCurrentDocument swaps the current document in
 * LuminarStorage, and the DocumentCleaned handler hooked on each document disposes and drops its
 * managers on a pool task.
 */
using System.Runtime.ExceptionServices;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Containers;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Core.Models.Image;
using Common.Core.Processing;
using Common.Core.Resources;
using Common.Core.Services;
using Common.Files.Helpers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Mediators;
using Luminar.Core.Documents;
using Luminar.Core.Logics;
using Luminar.Core.Managers;
using Luminar.Core.Resources;
using Luminar.Core.Storages;
using Unity;

namespace Luminar.Core.Containers
{
	public class LuminarContainer
	{
		/// <summary>
		/// Handed to the HistoryManager of every document built by InitBlankDocument.
		/// </summary>
		private IHistoryStateLoader _historyStateLoader;
		private readonly IFiltersInfo _filtersInfo;
		private readonly IWorkspacesList _workspacesList;

		protected IHistoryStepNamesProvider HistoryStepNamesProvider { get; }

		[InjectionConstructor]
		public LuminarContainer(
			IUIController uiController,
			IDispatcher dispatcher,
			ITaskManager taskManager,
			IFiltersInfo filtersInfo,
			IWorkspacesList workspacesList,
			IHistoryStepNamesProvider stepNamesProvider,
			IHistoryStateLoader historyStateLoader)
		{
			HistoryStepNamesProvider = stepNamesProvider;
			UIDispatcher = dispatcher;
			TaskManager = taskManager;
			UIController = uiController;
			_filtersInfo = filtersInfo;
			_workspacesList = workspacesList;
			_historyStateLoader = historyStateLoader;
		}

		public static string DocumentExtension => ".lmnr";

		public static string PresetPackExtension => ".mplumpack";

		public ILuminarImageDocument CurrentImageDocument => LuminarStorage.CurrentImageDocument;

		public IRenderManager RenderManager { get; protected set; }

		public IOperationManager OperationManager { get; protected set; }

		public IUIController UIController { get; }

		public IDispatcher UIDispatcher { get; }

		public ILoadManager<ILuminarImageDocument> LoadManager { get; protected set; }

		public ITaskManager TaskManager { get; protected set; }

		public IDocumentManager DocumentManager { get; protected set; }

		public IDeserializeSpecific<ILuminarImageDocument> DeserializeSpecific { get; set; }

		[Dependency]
		public LuminarStorage LuminarStorage { get; set; }

		public string GetExtensionFilterForOpenFileDialog()
		{
			return ImageFileTypes.GetExtensionFilterForOpenFileDialog(false, ApplicationHelper.Instance.IsEnabled(PermissionEnum.ShowImport), DocumentExtension);
		}

		public string GetExtensionFilterForSaveFileDialog()
		{
			return ImageFileTypes.GetExtensionFilterForSaveDocumentDialog(DocumentExtension);
		}

		public void InitManagers()
		{
			// A missing filters or workspaces source is skipped rather than failing
			// initialisation.
			_filtersInfo?.Load();
			InitWorkspaces();

			// These are resolved here, not injected, so RenderManager stays null until
			// InitManagers has run.
			LoadManager = IOContainer.Instance.Resolve<LuminarLoadManager>();
			DocumentManager = IOContainer.Instance.Resolve<IDocumentManager>();
			DeserializeSpecific = IOContainer.Instance.Resolve<LuminarDeserializeSpecific>();
			RenderManager = IOContainer.Instance.Resolve<IRenderManager>();

			// The editor's menus, shortcuts and tool bars reach this container's command managers
			// through the program's container.
			IOContainer.Instance.RegisterInstance<ICommonCommandMediatorContainer>(new LuminarCommandMediatorContainer(this));
		}

		private void InitWorkspaces()
		{
			// With the WorkspacesCustom permission the saved workspace list is loaded; otherwise
			// the built-in Clear_Workspace resource is read from an in-memory stream.
			if(ApplicationHelper.Instance.IsEnabled(PermissionEnum.WorkspacesCustom))
			{
				_workspacesList?.LoadWorkspaces();
			}
			else
			{
				_workspacesList?.Load(new System.IO.MemoryStream(Resource.Clear_Workspace), false);
			}
		}

		public void SetCurrentDocument(ILuminarImageDocument document)
		{
			// A null document changes nothing and raises no change event.
			if(document == null)
			{
				return;
			}

			ILuminarImageDocument prevImageDocument = LuminarStorage.SetCurrentImageDocument(document);

			// The replaced document is asked to prepare cleaning when its Guid differs from the
			// new one or when it is already marked cleaned. Switching A to B prepares A; setting A
			// again while A is live does nothing. With no previous document the call is skipped by
			// the null check.
			if((prevImageDocument?.Guid != document?.Guid) || (prevImageDocument != null && prevImageDocument.IsDocumentCleaned))
			{
				prevImageDocument?.PrepareDocumentClean();
			}
			
			// Raised on every non-null call, even when the same document is set again.
			UIController.RaiseCurrentDocumentChanged(LuminarStorage?.CurrentImageDocument);
		}
		
		/// <summary>
		/// Unlike the overload without a token, this one leaves the current render untouched.
		/// </summary>
		public virtual ILuminarImageDocument CreateBlankDocument(string guid, CancellationToken cancellationToken)
		{
			ProcessingManager processingManager = new ProcessingManager(AppStorages.AppSettings.ProcessingSettings);

			LuminarImageDocument luminarImageDocument = new LuminarImageDocument(
				guid,
				processingManager,
				new ImageStorage {ImageState = RenderManager.ImageState.Reset()},
				cancellationToken);

			return InitBlankDocument(luminarImageDocument);
		}

		public virtual ILuminarImageDocument CreateBlankDocument(string guid)
		{
			// The render is cleared before its image state is reset for the new storage.
			RenderManager.ClearRender();

			ProcessingManager processingManager = new ProcessingManager(AppStorages.AppSettings.ProcessingSettings);

			LuminarImageDocument luminarImageDocument = new LuminarImageDocument(
				guid,
				processingManager,
				new ImageStorage {ImageState = RenderManager.ImageState.Reset()});

			return InitBlankDocument(luminarImageDocument);
		}

		public void PrepareCleanDocument(ILuminarImageDocument document)
		{
			// Compared by reference, and the current slot is emptied first so CurrentImageDocument
			// never points at a document being cleaned. No change event is raised here.
			if(ReferenceEquals(CurrentImageDocument, document))
			{
				LuminarStorage.SetCurrentImageDocument(null);
			}
 
			document?.PrepareDocumentClean();
		}

		private ILuminarImageDocument InitBlankDocument(LuminarImageDocument document)
		{
			// Without this handler a cleaned document would keep its managers and native resources
			// alive.
			document.DocumentCleaned += OnDocumentCleaned;

			document.FlipRotateImageManager = new FlipRotateImageManager(document.ImageStorage, UIController);

			// Each document gets its own history, built before HistoryService, which wraps it.
			document.HistoryManager = new HistoryManager(UIController, _historyStateLoader);

			// These resolved instances are passed to several of the services created below.
			ILayersManager layersManager = IOContainer.Instance.Resolve<ILayersManager>();
			IBrushService brushService = IOContainer.Instance.Resolve<IBrushService>();
			IEraseSettings eraseSettings = IOContainer.Instance.Resolve<IEraseSettings>();
			IEffectParameterFactory effectParameterFactory = IOContainer.Instance.Resolve<IEffectParameterFactory>();

			document.CacheManager = IOContainer.Instance.Resolve<ICacheManager>();
			document.LayersManager = layersManager;
			document.MoveManager = new MoveManager(document.ProcessingManager, RenderManager.ImageState);
			document.ExportManager = new ExportManager(
				document.ProcessingManager,
				document.ImageStorage,
				AppStorages.AppSettings.ProcessingSettings,
				document.NumberGeneratorService,
				_filtersInfo,
				effectParameterFactory);

			document.MaskManager = new MaskManager(document.ProcessingManager, document.ImageStorage);
			document.CropManager = new CropManager(AppStorages.AppSettings.ProcessingSettings);
			document.CloneAndStampManager = new CloneAndStampManager(document.ProcessingManager, document.ImageStorage);

			document.EraseManager = 
				new EraseManager(document.ProcessingManager, document.ImageStorage, document.NumberGeneratorService, eraseSettings);

			document.PickerManager = new PickerManager(AppStorages.AppSettings.ProcessingSettings);

			document.WorkspacesManager = IOContainer.Instance.Resolve<IWorkspacesManager>();

			IApplicationInfo applicationInfo = IOContainer.Instance.Resolve<IApplicationInfo>();
			
			// Must be assigned before the services below, since each reads document.HistoryService
			// when it is constructed.
			document.HistoryService = new HistoryService(
				document.HistoryManager, 
				document, 
				RenderManager, 
				layersManager, 
				brushService, 
				applicationInfo);
			// The document's BrushService wraps its own new BrushManager, while the resolved
			// brushService goes to HistoryService and FlipRotateImageService.
			document.BrushService = new BrushService(document.HistoryService, new BrushManager(document.ProcessingManager, document.ImageStorage));

			document.FlipRotateImageService = new FlipRotateImageService(
				document.HistoryService, 
				layersManager, 
				RenderManager,
				brushService, 
				document.FlipRotateImageManager);

			document.FiltersService = new FiltersService(document.HistoryService, layersManager, HistoryStepNamesProvider);
					
			document.LayersService = new LayersService(document.HistoryService, layersManager);
			document.MasksService = new MasksService(document.HistoryService, document.MaskManager, layersManager);
			document.CloneAndStampService = new CloneAndStampService(document.HistoryService, document.CloneAndStampManager);
			document.EraseService = new EraseService(document.HistoryService, document.EraseManager, layersManager);
			document.PickerService = new PickerService(document.PickerManager, layersManager);

			document.WorkspacesService = new WorkspacesService(
				UIDispatcher, 
				document.HistoryService, 
				layersManager, 
				document.WorkspacesManager, 
				_workspacesList);

			document.CropService = new CropService(document.HistoryService, document.CropManager);
			document.DocumentInfo = new LuminarDocumentInfo();
			// The serializer keeps a reference back to this document.
			document.SerializeSpecific = new LuminarSerializeSpecific(document);

			return document;
		}

		/// <summary>
		/// On .NET Framework these attributes let the catch below receive corrupted-state
		/// exceptions from native processing code.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		[SecurityCritical]
		protected virtual void CleanDocument(ILuminarImageDocument document)
		{
			try
			{
				// Disposal comes before the references are nulled. If any step throws, the
				// remaining assignments are skipped and the exception is only logged as a warning.
				document.CacheManager?.Dispose();
				document.PickerManager?.Dispose();
				document.ProcessingManager?.Dispose();

				document.CloneAndStampManager = null;
				document.HistoryManager = null;
				document.CropService = null;
				document.LayersService = null;
				document.FiltersService = null;
				document.DocumentInfo = null;
				document.SerializeSpecific = null;

				document.FlipRotateImageManager = null;
				document.FlipRotateImageService = null;

				document.CacheManager = null;
				document.PickerManager = null;
				document.LayersManager = null;
			}
			catch(System.Exception exception)
			{
				Log.Warning(exception);
			}

			// The forced collection runs even when cleanup threw, to reclaim the large image
			// buffers just released.
			System.GC.Collect();
		}

		protected void OnDocumentCleaned(ILuminarImageDocument document)
		{
			// Cleanup runs on the thread pool and is not awaited, so the event returns at once and
			// cleanup may overlap later work on the UI thread.
			Task.Run(() => { CleanDocument(document); });
		}
	}
}
