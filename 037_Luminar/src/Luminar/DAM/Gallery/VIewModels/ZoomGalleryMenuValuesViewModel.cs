/*
 * Backs the gallery thumbnail menu: it builds four fixed size items and two view-type items,
 * preselects those matching the injected settings, and raises Zoom or ChangeViewType when a
 * selection is executed, leaving the change itself to subscribers. Zoom in and out step from the
 * height stored in SettingsProvider.DAMSettings rather than from the selection. Zoom commands are
 * disabled outside the gallery module, in account mode, or while the search dialog is shown, which
 * it learns through an event aggregator subscription.
 */
using System.Collections.ObjectModel;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using Common.MVVM;
using Luminar.DAM.Core.DAMEvents;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Settings;
using Luminar.UI.Interfaces;
using Prism.Events;

namespace Luminar.DAM.Gallery.ViewModels;

/// <summary>
/// Display name paired with the view type it selects.
/// </summary>
public class ViewTypeGalleryMenuItem
{
    public string Name { get; set; }
    public PreferredItemViewTypeEnum PreferredItemViewType { get; set; }
}

/// <summary>
/// Display name paired with the item height it selects.
/// </summary>
public class ZoomGalleryMenuItem
{
    public string Name { get; set; }
    public PreferredItemHeightEnum PreferredItemHeight { get; set; }
}

public class ZoomGalleryMenuValuesViewModel : ObservableItem, IZoomMenuViewModel
{
    /// <summary>
    /// Raised with the chosen height; this view model never writes the height setting itself.
    /// </summary>
    public event Action<PreferredItemHeightEnum> Zoom;
    public event Action<PreferredItemViewTypeEnum> ChangeViewType;

    /// <summary>
    /// Translated on every read, unlike the menu names, which are translated once when the lists
    /// are built.
    /// </summary>
    public string ToolTipText => "Thumbnail size".Translate();

    private ObservableCollection<ZoomGalleryMenuItem> _zoomMenuItemsList;
    private ObservableCollection<ViewTypeGalleryMenuItem> _viewTypeItemsList;
    private ZoomGalleryMenuItem _zoomMenuItemSelected;
    private ViewTypeGalleryMenuItem _viewTypeItemSelected;
    /// <summary>
    /// Text shown for the current size; it follows the last executed zoom, not every change of
    /// ZoomMenuItemSelected.
    /// </summary>
    private string _zoomValueStr;
    private bool _isSearchVisible = false;

    public ObservableCollection<ZoomGalleryMenuItem> ZoomMenuItemsList
    {
        get { return _zoomMenuItemsList; }
        set
        {
            SetProperty(ref _zoomMenuItemsList, value);
        }
    }
    public ObservableCollection<ViewTypeGalleryMenuItem> ViewTypeItemsList
    {
        get { return _viewTypeItemsList; }
        set
        {
            SetProperty(ref _viewTypeItemsList, value);
        }
    }
    public ZoomGalleryMenuItem ZoomMenuItemSelected
    {
        get { return _zoomMenuItemSelected; }
        set
        {
            SetProperty(ref _zoomMenuItemSelected, value);
        }
    }
    public ViewTypeGalleryMenuItem ViewTypeItemSelected
    {
        get { return _viewTypeItemSelected; }
        set
        {
            SetProperty(ref _viewTypeItemSelected, value);
        }
    }
    public string ZoomValueStr
    {
        get { return _zoomValueStr; }
        set
        {
            SetProperty(ref _zoomValueStr, value);
        }
    }

    public ZoomGalleryMenuValuesViewModel(IDAMStateSettings settings, IEventAggregator eventAggregator)
    {
        Init(settings, eventAggregator);
    }

    private void Init(IDAMStateSettings settings, IEventAggregator eventAggregator)
    {
        InitZoomMenuItemsList();
        InitViewTypeItemsList();

        // If the stored height or view type matches no item, that selection stays null, and
        // ZoomValueStr is then null too.
        var zoomMenuItem = ZoomMenuItemsList.FirstOrDefault(x => x.PreferredItemHeight == settings.SelectedGalleryItemHeight);
        ZoomMenuItemSelected = zoomMenuItem;

        var viewTypeItem = ViewTypeItemsList.FirstOrDefault(x => x.PreferredItemViewType == settings.SelectedGalleryItemViewType);
        ViewTypeItemSelected = viewTypeItem;

        ZoomValueStr = ZoomMenuItemSelected?.Name;

        // Delivered on the UI thread; passing false makes Prism hold only a weak reference, so the
        // subscription does not keep this view model alive.
        eventAggregator.GetEvent<SearchDialogVisibilityChanged>().Subscribe(OnSearchDialogVisibilityChanged, ThreadOption.UIThread, false);
    }

    public void ZoomCommandExecute()
    {
        if (ZoomMenuItemSelected != null)
        {
            Zoom?.Invoke(ZoomMenuItemSelected.PreferredItemHeight);
            ZoomValueStr = ZoomMenuItemSelected.Name;
        }
    }

    public void ViewTypeChangedCommandExecute()
    {
        if (ViewTypeItemSelected != null)
        {
            ChangeViewType?.Invoke(ViewTypeItemSelected.PreferredItemViewType);
        }
    }

    public void ZoomInCommandExecute()
    {
        // Example: with Medium stored and GetNext giving Large, the Large item becomes selected
        // and Zoom is raised with Large; if the stepped value matches no item the selection
        // becomes null and nothing is raised.
        ZoomMenuItemSelected = GetNext();
        ZoomCommandExecute();
    }

    public void ZoomOutCommandExecute()
    {
        ZoomMenuItemSelected = GetPrevious();
        ZoomCommandExecute();
    }

    public bool ZoomCommandCanExecute()
    {
        // Both navigation managers are singletons read at call time, so this result changes with
        // navigation although nothing here announces it.
        return IsInGalleryMode() && !_isSearchVisible && !AccountNavigationManager.Instance.IsAccountMode();
    }

    public bool ZoomOutCommandCanExecute()
    {
        var prev = GetPrevious();
        // Disabled when the neighbour found is the item already selected, as when GetPrevious
        // returns the stored value itself; a neighbour missing from the list gives null, which
        // matches only a null selection.
        return ReferenceEquals(ZoomMenuItemSelected, prev) is false && ZoomCommandCanExecute();
    }

    public bool ZoomInCommandCanExecute()
    {
        var next = GetNext();
        return ReferenceEquals(ZoomMenuItemSelected, next) is false && ZoomCommandCanExecute();
    }

    private void OnSearchDialogVisibilityChanged(bool isVisible)
    {
        _isSearchVisible = isVisible;
    }

    private ZoomGalleryMenuItem GetNext()
    {
        // Reads the stored setting, so repeated zoom-ins advance only if a Zoom handler updates
        // SettingsProvider.DAMSettings.SelectedGalleryItemHeight.
        var nextValue = SettingsProvider.DAMSettings.SelectedGalleryItemHeight.GetNext();
        var item = ZoomMenuItemsList.FirstOrDefault(x => x.PreferredItemHeight == nextValue);
        
        return item;
    }

    private ZoomGalleryMenuItem GetPrevious()
    {
        var previousValue = SettingsProvider.DAMSettings.SelectedGalleryItemHeight.GetPrevious();
        var item = ZoomMenuItemsList.FirstOrDefault(x => x.PreferredItemHeight == previousValue);
        return item;
    }

    private void InitZoomMenuItemsList()
    {
        var menuItems = new List<ZoomGalleryMenuItem>()
        {
            new ZoomGalleryMenuItem()
            {
                // List order affects only display; selection and stepping look items up by
                // PreferredItemHeight.
                Name = "Small".Translate(),
                PreferredItemHeight = PreferredItemHeightEnum.Small,
            },
            new ZoomGalleryMenuItem()
            {
                Name = "Medium".Translate(),
                PreferredItemHeight = PreferredItemHeightEnum.Medium,
            },
            new ZoomGalleryMenuItem()
            {
                Name = "Large".Translate(),
                PreferredItemHeight = PreferredItemHeightEnum.Large,
            },
            new ZoomGalleryMenuItem()
            {
                Name = "Largest".Translate(),
                PreferredItemHeight = PreferredItemHeightEnum.Largest,
            },
        };

        ZoomMenuItemsList = new ObservableCollection<ZoomGalleryMenuItem>(menuItems);
    }

    private void InitViewTypeItemsList()
    {
        var typeItems = new List<ViewTypeGalleryMenuItem>()
        {
            new ViewTypeGalleryMenuItem()
            {
                Name = "Detailed".Translate(),
                PreferredItemViewType = PreferredItemViewTypeEnum.Detailed,
            },
            new ViewTypeGalleryMenuItem()
            {
                Name = "Minimal".Translate(),
                PreferredItemViewType = PreferredItemViewTypeEnum.Minimal,
            }
        };

        ViewTypeItemsList = new ObservableCollection<ViewTypeGalleryMenuItem>(typeItems);
    }

    private static bool IsInGalleryMode()
    {
        var navManager = NavigationManager.Instance;
        return navManager.IsCurrentModule(Common.Infrastructure.Enums.NavigationToViewEnum.Gallery);
    }
}
