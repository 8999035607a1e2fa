using System.Threading.Tasks;
using System.Windows;
using Common.Infrastructure.DataModels.Migration;
using Unity;

namespace Luminar.DAM.AppBase.Interfaces;

/// <summary>
/// The main window's view model as the start drives it.
/// </summary>
public interface IMainWindowViewModelBase
{
    /// <summary>
    /// What the main window shows.
    /// </summary>
    FrameworkElement MainWindowContent { get; }

    /// <summary>
    /// Opens the catalog (the migrated one when the migration made one) and loads the content.
    /// </summary>
    Task InitializeAsync(MigrationResult migrationResult, IUnityContainer unityContainer);
}
