/*
 * Checks the initial state set by ImportImagesViewModel's two constructors. One takes a list of
 * folder items for a tree dialog, and the other takes a single folder item for a dialog locked to
 * that folder. Folder items wrap FolderNodeModel objects built over temp paths. The shared
 * NodeManager's NodeNavigator supplies the current node that the tree dialog preselects. Every
 * collaborator the tests do not touch is passed as null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Infrastructure.Interfaces.Plugin;
using DBCoreWinWrapper;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Storages;
using Luminar.DAM.ImportImagesDialog.ViewModels;
using Luminar.DAM.Infrastructure.Enums.Import;
using Moq;
using Xunit;

namespace Tests.LuminarDAMImportImagesDialog
{
    public class ImportImagesViewModelTests
    {
        /// <summary>
        /// Only the storages and the NodeNavigator are real, and the navigator's plugin helper
        /// reports plugin mode. The tests use only the navigator's current node.
        /// </summary>
        private readonly NodeManager _nodeManager = new NodeManager(null, false, null, null, new DAMStorage(), null, null, null, null, null, null, null, null, null, null, null,
            null, new NodeNavigator(new DAMStorage(), null, null, Mock.Of<IPluginHelper>(x => x.IsPluginMode), null), null, null, null, null, null, null, null, null, null, null, null);
        private readonly IFolderImporter _importer = new Mock<IFolderImporter>().Object;

        private FolderNodeModel Folder(string name)
        {
            // Finds the volume of the temp path and stores the path relative to that volume's
            // root, together with the root's name.
            var pathManager = new PathManager(null, null, null);
            var path = Path.Combine(Path.GetTempPath(), name);
            var volume = pathManager.GetVolumeModelForPath(path);
            var folderPath = new FolderPathModel(Mock.Of<IDBManager>(), pathManager, new DBPathWrapper { Path = volume.GetPathWithoutVolume(path), VolumeRoot = volume.RootName }, volume);
            return new FolderNodeModel(folderPath, null, null, _nodeManager, null);
        }

        /// <summary>
        /// The depth given here sets the item's Margin, which the last test checks.
        /// </summary>
        private NodeItemViewModel Item(string name, int depth) =>
            new NodeItemViewModel(Folder(name), depth);

        [Fact]
        public void TreeDialog_PreselectsTheCurrentNode_AndTheDefaults()
        {
            var items = new List<NodeItemViewModel> { Item("2024", 1), Item("Trips", 2) };
            // The current node is the second item's folder, so the view model must pick that item
            // rather than the first.
            _nodeManager.NodeNavigator.SetCurrentNode(items[1].Folder);

            var viewModel = new ImportImagesViewModel(items, _importer, _nodeManager);

            Assert.Same(items[1], viewModel.SelectedFolder);
            Assert.Equal(items, viewModel.ReferenceFolders);
            Assert.False(viewModel.IsImportToSpecificNode);
            Assert.True(viewModel.IsIncludeSubfolders);
            Assert.Equal(OrganizeFoldersType.KeepExistingFileStructure, viewModel.SelectedOrganizeFoldersType);
            // The default import action is the key of the first entry in ImportImageActions.
            Assert.Equal(viewModel.ImportImageActions[0].Key, viewModel.SelectedImportImageActionType);
        }

        [Fact]
        public void Selection_FallsBackToTheFirstFolder_OrNoneForAnEmptyList()
        {
            var items = new List<NodeItemViewModel> { Item("2024", 1), Item("Trips", 2) };
            _nodeManager.NodeNavigator.SetCurrentNode(Folder("Elsewhere"));

            // When the current node matches no item, the first item is picked.
            Assert.Same(items[0], new ImportImagesViewModel(items, _importer, _nodeManager).SelectedFolder);
            // An empty list leaves nothing to pick, so SelectedFolder is null rather than an
            // exception being thrown.
            Assert.Null(new ImportImagesViewModel(new List<NodeItemViewModel>(), _importer, _nodeManager).SelectedFolder);
        }

        [Fact]
        public void SingleFolderDialog_OffersOnlyThatFolder_AndLocksIt()
        {
            var item = Item("Trips", 1);

            var viewModel = new ImportImagesViewModel(item, _importer, _nodeManager);

            Assert.Equal(new[] { item }, viewModel.ReferenceFolders);
            Assert.Same(item, viewModel.SelectedFolder);
            // The single-folder dialog sets IsImportToSpecificNode, which the tree dialog leaves
            // false.
            Assert.True(viewModel.IsImportToSpecificNode);
        }

        [Fact]
        public void MissingImporterOrManager_Throws()
        {
            var items = new List<NodeItemViewModel>();

            Assert.Throws<ArgumentNullException>(() => new ImportImagesViewModel(items, null, _nodeManager));
            // The constructor checks both the importer and the node manager for null, while an
            // empty folder list is accepted.
            Assert.Throws<ArgumentNullException>(() => new ImportImagesViewModel(items, _importer, null));
        }

        [Fact]
        public void NodeItem_IndentsTenPerLevelBelowTheFirst()
        {
            Assert.Equal(0, Item("2024", 1).Margin);
            // Margin is 10 × (depth − 1): depth 1 gives 0 and depth 3 gives 20.
            Assert.Equal(20, Item("Trips", 3).Margin);
        }
    }
}
