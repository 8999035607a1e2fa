using System;
using System.Collections.Generic;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.ImportImagesDialog.ViewModels;
using Luminar.DAM.Infrastructure.Enums.Import;
using Moq;
using Xunit;

namespace Tests.LuminarDAMImportImagesDialog
{
    public class ImportImagesViewModelTests
    {
        private readonly NodeManager _nodeManager = new NodeManager();
        private readonly IFolderImporter _importer = new Mock<IFolderImporter>().Object;

        private NodeItemViewModel Item(string name, int depth) =>
            new NodeItemViewModel(new FolderNodeModel(name, null, _nodeManager), depth);

        [Fact]
        public void TreeDialog_PreselectsTheCurrentNode_AndTheDefaults()
        {
            var items = new List<NodeItemViewModel> { Item("2024", 1), Item("Trips", 2) };
            _nodeManager.NodeNavigator.SetCurrentNode(items[1].Folder);

            var viewModel = new ImportImagesViewModel(items, _importer, _nodeManager);

            Assert.Same(items[1], viewModel.SelectedFolder);
            Assert.Equal(items, viewModel.ReferenceFolders);
            Assert.False(viewModel.IsImportToSpecificNode);
            Assert.True(viewModel.IsIncludeSubfolders);
            Assert.Equal(OrganizeFoldersType.KeepExistingFileStructure, viewModel.SelectedOrganizeFoldersType);
            Assert.Equal(viewModel.ImportImageActions[0].Key, viewModel.SelectedImportImageActionType);
        }

        [Fact]
        public void Selection_FallsBackToTheFirstFolder_OrNoneForAnEmptyList()
        {
            var items = new List<NodeItemViewModel> { Item("2024", 1), Item("Trips", 2) };
            _nodeManager.NodeNavigator.SetCurrentNode(new FolderNodeModel("Elsewhere", null, _nodeManager));

            Assert.Same(items[0], new ImportImagesViewModel(items, _importer, _nodeManager).SelectedFolder);
            Assert.Null(new ImportImagesViewModel(new List<NodeItemViewModel>(), _importer, _nodeManager).SelectedFolder);
        }

        [Fact]
        public void SingleFolderDialog_OffersOnlyThatFolder_AndLocksIt()
        {
            var item = Item("Trips", 1);

            var viewModel = new ImportImagesViewModel(item, _importer, _nodeManager);

            Assert.Equal(new[] { item }, viewModel.ReferenceFolders);
            Assert.Same(item, viewModel.SelectedFolder);
            Assert.True(viewModel.IsImportToSpecificNode);
        }

        [Fact]
        public void MissingImporterOrManager_Throws()
        {
            var items = new List<NodeItemViewModel>();

            Assert.Throws<ArgumentNullException>(() => new ImportImagesViewModel(items, null, _nodeManager));
            Assert.Throws<ArgumentNullException>(() => new ImportImagesViewModel(items, _importer, null));
        }

        [Fact]
        public void NodeItem_IndentsTenPerLevelBelowTheFirst()
        {
            Assert.Equal(0, Item("2024", 1).Margin);
            Assert.Equal(20, Item("Trips", 3).Margin);
        }
    }
}
