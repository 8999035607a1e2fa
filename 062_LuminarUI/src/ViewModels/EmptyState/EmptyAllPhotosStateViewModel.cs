/*
 * Drives the empty state of the all-photos node by offering a two-entry add-photos menu: one entry
 * adds a reference folder, the other opens images through the DAM file commands. The menu, its
 * commands and the mediator are all created lazily on first access, so building the menu is what
 * first resolves the mediator from the shared CommandMediatorContainer. Executing AddPhotosCommand
 * refreshes each entry's can-execute state and logs a contextual-menu analytics event.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Gallery;
using Luminar.DAM.Core.Models.Nodes;
using Luminar.DAM.Core.Mediators;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Logics.Special;
using Common.Infrastructure.Mediators;
using Common.Localizer.Helpers;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Common.Web.Helpers;
using Prism.Commands;
using Prism.Events;

namespace Luminar.UI.ViewModels.EmptyState;

public class EmptyAllPhotosStateViewModel : BaseEmptyStateViewModel
{
    /// <summary>
    /// Automation IDs let UI automation locate each menu entry.
    /// </summary>
    private const string AddFolderAutomationID = "empty_all_photos_add_folder";
    private const string AddImageAutomationID = "empty_all_photos_add_image";

    /// <summary>
    /// WPF pack URIs for the menu icons; CreateMenuItem parses them as absolute URIs.
    /// </summary>
    private const string AddFolderImagePath = "pack://application:,,,/LuminarAI.UI;component/Resources/add_folder_img@2x.png";
    private const string AddImageImagePath = "pack://application:,,,/LuminarAI.UI;component/Resources/add_image_img@2x.png";

    private IDAMCommandMediatorContainer _damCommandMediator;

    public EmptyAllPhotosStateViewModel(
        MainContainer mainContainer,
        IEventAggregator eventAggregator,
        IDispatcher dispatcher) : base(mainContainer, eventAggregator, dispatcher)
    {
    }

    private DelegateCommand _addPhotosCommand;
    public DelegateCommand AddPhotosCommand => _addPhotosCommand ??= new(AddPhotosCommandExecute);

    private ObservableCollection<ICommonMenuItem> _addPhotosMenuItems;
    public ObservableCollection<ICommonMenuItem> AddPhotosMenuItems => _addPhotosMenuItems ??= CreateAddPhotosMenuItems();

    /// <summary>
    /// Resolved once from the process-wide mediator container and then cached; both menu entries
    /// and the folder command go through it.
    /// </summary>
    private IDAMCommandMediatorContainer DamCommandMediator => _damCommandMediator ??= CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();

    /// <summary>
    /// True only when the current node is the all-photos node and it reports no images.
    /// </summary>
    protected override bool IsEmptyState(CatalogNodeModel currentNode) => currentNode is AllPhotosNodeModel && !currentNode.HasImages();

    private ObservableCollection<ICommonMenuItem> CreateAddPhotosMenuItems()
    {
        // The order here is the menu order, with Add Folder first and Add Image second. The image
        // command is wrapped with ToDelegateCommand so it fits the SelectableMenuItem constructor.
        return
        [
            CreateMenuItem(TranslatorExtension.Translate("Add Folder"), AddFolderCommand, AddFolderImagePath, AddFolderAutomationID),
            CreateMenuItem(TranslatorExtension.Translate("Add Image"), DamCommandMediator.DamFilesCommands.OpenImages.ToDelegateCommand(), AddImageImagePath, AddImageAutomationID)
        ];
    }

    private static SelectableMenuItem CreateMenuItem(string name, DelegateCommandBase command, string imagePath, string automationId)
    {
        // Freezing makes the bitmap read-only, which in WPF lets it be shared across threads
        // without change tracking; the CanFreeze check skips images that cannot be frozen.
        var image = new BitmapImage(new Uri(imagePath, UriKind.Absolute));
        if (image.CanFreeze)
        {
            image.Freeze();
        }

        return new SelectableMenuItem(name, command)
        {
            Image = image,
            AutomationID = automationId
        };
    }

    private void AddPhotosCommandExecute()
    {
        // Re-evaluates each entry's enabled state so the menu reflects current availability, for
        // example whether a reference folder can be added right now.
        foreach (var item in AddPhotosMenuItems)
        {
            item.RaiseCanExecuteChanged();
        }

        Analytics.Send(AnalyticsEventsEnum.Global_ShowContextualMenu, "Empty State");
    }

    private DelegateCommand _addFolderCommand;
    /// <summary>
    /// Its can-execute delegates to the mediator's AddRefFolder command, so the Add Folder entry is
    /// enabled exactly when that command is.
    /// </summary>
    private DelegateCommand AddFolderCommand => _addFolderCommand ??= new(AddFolderCommandExecute, AddFolderCommandCanExecute);

    private void AddFolderCommandExecute()
    {
        // Runs the shared add-reference-folder command with no parameter, then logs the add-folder
        // analytics event.
        DamCommandMediator.NodeCommands.AddRefFolder.Execute(null);
        Analytics.Send(AnalyticsEventsEnum.Menu_AddFolderAsNavigator, null);
    }

    private bool AddFolderCommandCanExecute() => DamCommandMediator.NodeCommands.AddRefFolder.CanExecute();
}
