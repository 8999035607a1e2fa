using System;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Prism.Events;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;


namespace Luminar.DAM.Core.Navigation;

/// <summary>
/// A base navigation model for the layers panel.
/// </summary>
public abstract class LayersPanelNavigationModel : ILayersPanelNavigationModel
{
    private readonly IEventAggregator _eventAggregator;

    private IView _currentView;

    /// <summary>
    /// Occurs when current view is changed.
    /// </summary>
    public event Action<IView> CurrentViewChanged;

    /// <summary>
    /// Occurs when current view should display Add layer panel
    /// </summary>
    public event Action ShowAddLayerView;

    public LayersPanelNavigationModel(IEventAggregator eventAggregator)
    {
        _eventAggregator = eventAggregator;
        Init();
    }

    /// <summary>
    /// Try to show add layer panel
    /// </summary>
    public virtual void ShowAddLayer()
    {
        ShowAddLayerView?.Invoke();
    }

    /// <summary>
    /// This subscribes with a weak reference (keepSubscriberReferenceAlive is false), so
    /// the subscriber must stay referenced elsewhere for events to arrive.
    /// </summary>
    private void Init()
    {
        _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Subscribe(OnNavigationToModuleChanged, ThreadOption.UIThread, false);
    }

    private void OnNavigationToModuleChanged(NavigationToViewRightPanelEnum view) =>
        SetCurrentView(view);

    /// <summary>
    /// The view is replaced and the event raised on every publish, even when the view is the same
    /// one.
    /// </summary>
    private void SetCurrentView(NavigationToViewRightPanelEnum mode)
    {
        IView view = GetView(mode);
        _currentView = view;

        CurrentViewChanged?.Invoke(_currentView);
    }

    /// <summary>
    /// Returns appropriate instance of IView for the specified right panel mode.
    /// </summary>
    /// <param name="rightPanelMode">The mode that determines which view to return.</param>
    /// <returns>The appropriate view for the specified right panel mode.</returns>
    protected abstract IView GetView(NavigationToViewRightPanelEnum rightPanelMode);
}
