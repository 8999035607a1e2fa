/*
 * Base for the main window view model. It takes its shortcuts view model from a factory in the
 * global container, lazily builds and initializes the shared MainContainer, and puts the main
 * window into a maximized, resizable state. Concrete subclasses supply InitializeAsync.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.DataModels.Migration;
using Common.Infrastructure.Interfaces.ViewModels;
using Common.MVVM;
using Luminar.DAM.AppBase.Factories;
using Luminar.DAM.AppBase.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Documents;
using Luminar.DAM.Core.Interfaces;
using System.Threading.Tasks;
using System.Windows;
using Unity;
using Unity.Resolution;

namespace Luminar.DAM.AppBase.ViewModels;

public abstract class MainWindowViewModelBase : ObservableItem, IMainWindowViewModelBase
{
    #region Fields

    private FrameworkElement _mainWindowContent;

    #endregion

    #region  Properties

    public MainContainer Container { get; protected set; }

    public IShortcutsViewModel ShortcutsViewModel { get; }

    public FrameworkElement MainWindowContent
    {
        get => _mainWindowContent;
        set => SetProperty(ref _mainWindowContent, value);
    }

    #endregion

    #region Constructors

    protected MainWindowViewModelBase()
    {
        // The concrete shortcuts view model comes from the factory and stays fixed for the
        // lifetime of this object.
        var shortcutsFactory = IOContainer.Instance.Resolve<ShortcutsViewModelFactory>();
        ShortcutsViewModel = shortcutsFactory.GetShortcutsViewModel();
    }

    #endregion

    #region Methods

    protected async Task<MainContainer> GetContainerAsync(ICatalogPathCreator pathCreator)
    {
        // Container is assigned before the await, so a call made while managers are still
        // initializing gets the same instance back without waiting for them.
        if (Container == null)
        {
            Container = IOContainer.Instance.Resolve<MainContainer>();

            await Container.InitManagersAsync(pathCreator).FreeContext();

            // DAMLoader is resolved only after the managers are initialized, and the returned
            // instance is not kept.
            IOContainer.Instance.Resolve<DAMLoader>();
        }

        return Container;
    }

    protected void SetMainWindowSetting()
    {
        var mainWindow = Application.Current?.MainWindow;
        // Without a running Application or main window this does nothing.
        if (mainWindow == null)
        {
            return;
        }

        mainWindow.WindowStartupLocation = WindowStartupLocation.Manual;
        mainWindow.ResizeMode = ResizeMode.CanResize;
        mainWindow.SizeToContent = SizeToContent.Manual;
        mainWindow.WindowState = WindowState.Maximized;
    }

    public abstract Task InitializeAsync(MigrationResult migrationResult, IUnityContainer unityContainer);

    #endregion
}
