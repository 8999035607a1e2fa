/*
 * Adds a checkable "Show Histogram" item to the gallery's image menus for collections, folders,
 * smart filters, calendar and recent items. One menu item instance is created lazily and reused.
 * Its check state follows the visibility flag, which HistogramVisibilityChangedEvent keeps up to
 * date on the UI thread. Running the item passes the call on to CommandsProvider's histogram
 * command and then sends an analytics event.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.UI.DataModels;
using Common.UI.DataModels.Abstract;
using Common.Infrastructure.MenuItems;
using Common.Web.Helpers;
using Common.Web.Interfaces;
using Common.Web.Licensing;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Managers;
using Prism.Commands;
using Prism.Events;
using Unity;

namespace Luminar5.UI.MenuItems.Image;

public class L5AccessibleImageMenuItems : Luminar.DAM.Gallery.MenuItems.Image.AccessibleImageMenuItems
{
    private bool _isHistogramVisible;
    private ICommonMenuItem _histogramMenuItem;
    private DelegateCommand _histogramCommand;
    /// <summary>
    /// Its can-execute rule is the same as that of CommandsProvider's histogram command.
    /// </summary>
    public DelegateCommand HistogramCommand => _histogramCommand ??= new DelegateCommand(HistogramCommandExecute, HistogramCommandCanExecute);
        
    public L5AccessibleImageMenuItems(IEventMediatorContainer events, IEventAggregator eventAggregator, IDispatcher dispatcher, 
        IApplicationInfo applicationInfo, MainContainer container, IWebPagesManager webPagesManager, GalleryManager galleryManager, ILicenseChecker licenseChecker, IExtensionsManager extensionsManager) 
        : base(events, dispatcher, applicationInfo, container, webPagesManager, galleryManager, licenseChecker, extensionsManager)
    {
        // Subscribed once when the object is created, so the flag holds the latest visibility even
        // before any menu is built.
        eventAggregator.GetEvent<HistogramVisibilityChangedEvent>().Subscribe(OnHistogramVisibilityChangedEvent, ThreadOption.UIThread);
    }

    /// <summary>
    /// Translated once, when the instance is created.
    /// </summary>
    readonly string _showHistogram = "Show Histogram".Translate();

    public override List<ICommonMenuItem> InitCollectionItems()
    {
        var baseMenuItems = base.InitCollectionItems();
        return AddGistogramMenuItem(baseMenuItems);
    }

    public override List<ICommonMenuItem> InitFolderItems()
    {
        var baseMenuItems = base.InitFolderItems();
        return AddGistogramMenuItem(baseMenuItems);
    }

    public override List<ICommonMenuItem> InitSmartFilterItems()
    {
        var baseMenuItems = base.InitSmartFilterItems();
        return AddGistogramMenuItem(baseMenuItems);
    }

    public override List<ICommonMenuItem> InitCalendarItems()
    {
        var baseMenuItems = base.InitCalendarItems();
        return AddGistogramMenuItem(baseMenuItems);
    }

    public override List<ICommonMenuItem> InitRecentItems()
    {
        var baseMenuItems = base.InitRecentItems();
        return AddGistogramMenuItem(baseMenuItems);
    }

    /// <summary>
    /// Adds the separator and the item only when the histogram command can run now; otherwise the
    /// list from the base class comes back unchanged.
    /// </summary>
    private List<ICommonMenuItem> AddGistogramMenuItem(List<ICommonMenuItem> baseMenuItems)
    {
        if (CommandsProvider.HistogramCommand.CanExecute())
        {
            baseMenuItems.Add(Luminar.DAM.Gallery.MenuItems.MenuItemsCollection.MenuItemsSeparator);
            baseMenuItems.Add(GetGistogramMenuItem());
        }

        return baseMenuItems;
    }

    /// <summary>
    /// Each menu shares the same item, and its check mark is refreshed from the flag every time a
    /// list is built.
    /// </summary>
    private ICommonMenuItem GetGistogramMenuItem()
    {
        if (_histogramMenuItem == null)
        {
            _histogramMenuItem = new SelectableMenuItem(_showHistogram, HistogramCommand);
        }
        
        _histogramMenuItem.IsChecked = _isHistogramVisible;
        return _histogramMenuItem;
    }
    
    /// <summary>
    /// Updates the item that already exists, so an open menu shows the new state.
    /// </summary>
    private void OnHistogramVisibilityChangedEvent(bool isVisible)
    {
        _isHistogramVisible = isVisible;
        if (_histogramMenuItem != null)
        {
            _histogramMenuItem.IsChecked = _isHistogramVisible;
        }
    }
    
    private void HistogramCommandExecute()
    {
        CommandsProvider.HistogramCommand.Execute();
        SendHistogramVisibilityAnalytics();
    }
    
    private bool HistogramCommandCanExecute()
    {
        return CommandsProvider.HistogramCommand.CanExecute();
    }
    
    private void SendHistogramVisibilityAnalytics()
    {
        // The flag is only changed by the visibility event, so the value sent here is whatever
        // that event last set.
        var eventsEnum = _isHistogramVisible
            ? AnalyticsEventsEnum.HISTOGRAM_CHANGED_TO_VISIBLE
            : AnalyticsEventsEnum.HISTOGRAM_CHANGED_TO_UNVISIBLE;
        Analytics.Send(eventsEnum);
    }
}
