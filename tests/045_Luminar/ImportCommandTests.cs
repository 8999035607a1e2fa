using System;
using System.IO;
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.MainContent.Mediators;
using Tests.LuminarDAMCore;
using Unity;
using Xunit;

namespace Tests.LuminarMainContent
{
    /// <summary>
    /// The import command of the catalogue's folders, as the dialog mediator wires it: off while the
    /// catalogue has no folder or a single image, the picker or the crop is shown, and told again
    /// whenever a folder is added to the catalogue or taken out of it.
    /// </summary>
    public class ImportCommandTests : IDisposable
    {
        private readonly string _root = Directory.CreateTempSubdirectory("import-command-").FullName;

        public void Dispose()
        {
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.None);
            Directory.Delete(_root, true);
        }

        [Fact]
        public async Task Import_IsOnOnlyWithAFolder_OutsideTheCrop_AndIsToldOfFoldersAddedAndRemoved()
        {
            var commands = new DAMCommandMediatorContainer();
            var catalogue = await CatalogueFixture.OpenAsync(_root, fixture =>
            {
                IOContainer.Instance.RegisterInstance<IDAMCommandMediatorContainer>(commands);
                _ = new DialogMediatorCommandManager(fixture.Nodes, fixture.Importer);
            });
            var import = commands.NodeCommands.ImportImages;
            var changes = 0;
            import.CanExecuteChanged += (_, _) => changes++;
            Assert.False(import.CanExecute());

            var folder = catalogue.MakeFolder("Trip", "a.png");
            await catalogue.Importer.AddSilentNewFolderAsync(folder, catalogue.Nodes.RootFolder);
            Assert.Equal(1, changes);
            Assert.True(import.CanExecute());
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Crop);
            Assert.False(import.CanExecute());
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Develop);
            Assert.True(import.CanExecute());

            await catalogue.Nodes.RemoveRefFolderAsync(catalogue.Folder(folder));
            Assert.Equal(2, changes);
            Assert.False(import.CanExecute());
            await catalogue.CloseAsync();
        }
    }
}
