/*
 * Builds the top menu view model from the shared IOContainer, over an editor test document with a
 * mocked flip/rotate service and a real catalogue command container. Some menu items call the
 * document's services directly. Others forward Execute and CanExecute to delegates that are set
 * after the menu exists, on the shared and catalogue command managers. A move to the Gallery
 * module raises the export command's CanExecuteChanged.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Web.Licensing;
using Luminar.DAM.Core.Mediators;
using Luminar.DAM.TopMenu.ViewModels;
using Moq;
using Tests.LuminarTopMenuModels;
using Unity;
using Xunit;

namespace Tests.LuminarDAMTopMenu
{
    [Collection("IOContainer")]
    public class TopMenuViewModelTests
    {
        /// <summary>
        /// The top menu as the container makes it, over the editor's command container; the shared
        /// commands' handlers are bound after it, as the program's are. (The export itself opens a
        /// WPF dialog, so only whether it is offered is followed here.)
        /// </summary>
        [Fact]
        public void Items_RunTheirModelsAndTheSharedCommands_EnabledAsTheirHandlersSay()
        {
            var editor = new EditorTestDocument();
            var flipRotate = new Mock<IFlipRotateImageService>();
            editor.Document.FlipRotateImageService = flipRotate.Object;
            // A real container, so the test can set its undo delegates and the menu reaches them.
            var catalogueCommands = new DAMCommandMediatorContainer();
            IOContainer.Instance.RegisterInstance<IDAMCommandMediatorContainer>(catalogueCommands)
                .RegisterInstance(Mock.Of<ILicenseChecker>())
                .RegisterInstance(Mock.Of<IOnlineUrls>())
                .RegisterInstance(editor.Container);
            var menu = IOContainer.Instance.Resolve<TopMenuViewModel>();
            // The shared mediator the menu forwards to. Its delegates are assigned after the menu
            // is resolved and are still honoured.
            var commands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();
            var hasSelection = false;
            commands.FilesCommands.Export.FunctionCanExecute = () => hasSelection;
            var undone = 0;
            catalogueCommands.DamHistoryCommands.Undo.ActionExecute = () => undone++;
            // Undo is enabled only until it has run once. The check after Execute therefore shows
            // that the menu reads the delegate on each call.
            catalogueCommands.DamHistoryCommands.Undo.FunctionCanExecute = () => undone == 0;
            commands.BatchCommands.ShowBatch.FunctionCanExecute = () => false;
            var refreshed = 0;
            // Counts refreshes caused by the navigation below.
            menu.ExportCommand.CanExecuteChanged += (_, _) => refreshed++;

            menu.RotateLeftCommand.Execute();
            // The rotation goes to the current editor document, exactly once.
            flipRotate.Verify(service => service.RotateLeft(editor.Document), Times.Once);

            // Once the current document is cleared and the Gallery module is shown, Export's
            // enabled state follows hasSelection through the shared delegate.
            editor.Container.LuminarStorage.SetCurrentImageDocument(null);
            NavigationManager.Instance.NavigateToModule(NavigationToViewEnum.Gallery);
            Assert.True(refreshed > 0);
            Assert.False(menu.ExportCommand.CanExecute());
            hasSelection = true;
            Assert.True(menu.ExportCommand.CanExecute());

            Assert.True(menu.UndoCommand.CanExecute());
            menu.UndoCommand.Execute();
            Assert.Equal(1, undone);
            Assert.False(menu.UndoCommand.CanExecute());
            // The batch delegate returns false, and the menu reports the same.
            Assert.False(menu.BatchProcessingCommand.CanExecute());
        }
    }
}
