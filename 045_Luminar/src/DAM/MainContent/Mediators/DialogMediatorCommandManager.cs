/*
 * Connects the shared ImportImages node command to a modal import dialog and keeps the command's
 * enabled state current. The constructor attaches the execute and can-execute handlers on the
 * mediator container. It then waits for the node manager to report that its root nodes exist, and
 * only at that point hooks the root folder's add and remove events. Each of those events asks the
 * command to query again whether it can run. Running the command opens the dialog for either the
 * one folder passed in or the folders returned for the root.
 */
using System;
using System.Windows;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.MVVM.Extensions;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.Core.Models.Import;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.ImportImagesDialog.ViewModels;
using Luminar.DAM.ImportImagesDialog.Views;

namespace Luminar.DAM.MainContent.Mediators
{
	public class DialogMediatorCommandManager
	{
		#region Fields
		private readonly NodeManager _nodeManager;
		private readonly IFolderImporter _folderImporter;
		private readonly IDAMCommandMediatorContainer _damMediatorContainer;
		#endregion

		#region Constructors
		internal DialogMediatorCommandManager(NodeManager nodeManager, IFolderImporter folderImporter)
		{
			_nodeManager = nodeManager ?? throw new ArgumentNullException(nameof(nodeManager));
			_folderImporter = folderImporter ?? throw new ArgumentNullException(nameof(folderImporter));
			// The container is taken from the global CommandMediatorContainer rather than
			// injected, so it has to be registered before this manager is built.
			_damMediatorContainer = CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
			_damMediatorContainer.NodeCommands.ImportImages.ActionExecute += ImportImagesExecute;
			_damMediatorContainer.NodeCommands.ImportImages.FunctionCanExecute += ImportImagesCanExecute;
			// Root folder events are hooked in NodeManagerOnRootNodesInitialized, after this event
			// fires, instead of here.
			_nodeManager.RootNodesInitialized += NodeManagerOnRootNodesInitialized;
		}
		#endregion

		#region Methods
		private void ImportImagesExecute(FolderNodeModel folderModel)
		{
			ImportImagesViewModel viewModel;

			// With a null folder, the dialog is built from the folders collected under the root
			// instead of from a single folder.
			if (folderModel != null)
			{
				viewModel = CreateImportImagesViewModelForSingleFolder(folderModel);
			}
			else
			{
				viewModel = CreateImportImagesViewModel();
			}

			// ShowDialog blocks until the dialog closes, and Owner keeps the dialog on top of the
			// main window.
			var dialog = new ImportImagesView
			{
				DataContext = viewModel,
				Owner = Application.Current.MainWindow
			};
			dialog.ShowDialog();
		}

		private ImportImagesViewModel CreateImportImagesViewModelForSingleFolder(FolderNodeModel folderModel)
		{
			// The second argument is fixed at 1 here, whereas the multi-folder path passes each
			// node's Item2 through unchanged.
			var folderViewModel = new NodeItemViewModel(folderModel, 1);
			return new ImportImagesViewModel(folderViewModel, _folderImporter, _nodeManager);
		}

		private ImportImagesViewModel CreateImportImagesViewModel()
		{
			var folderViewModels = new System.Collections.Generic.List<NodeItemViewModel>();

			// Each entry pairs a node with a number that is handed to NodeItemViewModel; the
			// method passes 2 as its argument.
			var nodes = _nodeManager.GetNodeWithChildrenForRoot(2);

			foreach (var tuple in nodes) 
			{
				// Only FolderNodeModel entries become view models, and any other node type in the
				// list is skipped.
				if (tuple.Item1 is FolderNodeModel folder)
				{
					var viewModel = new NodeItemViewModel(folder, tuple.Item2);
					folderViewModels.Add(viewModel);
				}
			}
			return new ImportImagesViewModel(folderViewModels, _folderImporter, _nodeManager);
		}

		private bool ImportImagesCanExecute()
		{
			var currentMode = NavigationManager.Instance.GetCurrentModule();
			bool res = false;
			// The command is disabled while the single image, Picker or Crop module is current.
			if (currentMode == NavigationToViewEnum.SingleImageView ||currentMode == NavigationToViewEnum.Picker || currentMode == NavigationToViewEnum.Crop)
			{
				res = false;
			}
			else
			{
				res = true;
			}

			// In every other module, the command is enabled only if the root folder has children.
			// A null root folder or a null children collection counts as empty.
			return res && (_nodeManager.RootFolder?.Children?.HasItems() ?? false);
		}

		private void NodeManagerOnRootNodesInitialized()
		{
			// Adding or removing a root child can change the HasItems check above, so both
			// handlers raise CanExecuteChanged again.
			_nodeManager.RootFolder.FolderAdded += OnRootFolderFolderAdded;
			_nodeManager.RootFolder.ChildRemoved += OnRootFolderChildRemoved;
		}

		private void OnRootFolderChildRemoved(Luminar.DAM.Core.Models.Nodes.CatalogNodeModel e)
		{
			_damMediatorContainer.NodeCommands.ImportImages.RaiseCanExecuteChanged();
		}

		private void OnRootFolderFolderAdded(FolderNodeModel e)
		{
			_damMediatorContainer.NodeCommands.ImportImages.RaiseCanExecuteChanged();
		}
		#endregion
	}
}
