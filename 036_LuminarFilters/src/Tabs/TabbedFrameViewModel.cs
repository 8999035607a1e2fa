using System.Windows.Controls;
using System.Windows.Navigation;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics.Loggers;
using Luminar.Filters.Tabs.Content.Interfaces;
using Prism.Commands;

namespace Luminar.Filters.Tabs;

/// <summary>
/// Extends the tabbed view model with a WPF Frame that hosts the tab content and supplies back
/// navigation. The frame arrives through LoadedCommand, which subscribes to its Navigated event.
/// Each frame navigation to a TContent makes that content the current tab. A tab change records
/// whether the back history must be cleared, and the next frame navigation applies it to the frame
/// journal and BackStack. OnNavigateTo and OnNavigateFrom attach and detach the tab navigator's
/// events.
/// </summary>
public abstract class TabbedFrameViewModel<TContent> : TabbedViewModel<TContent>
        where TContent : class, ITabContent
{
    private readonly ITabNavigator<TContent> _tabNavigator;
    private DelegateCommand<Frame>? _loadedCommand;
    private DelegateCommand? _backCommand;
    private bool _clearBackEntriesNeeded;
    private readonly INavigationLogger _navigationLogger;
    protected abstract NavigationToViewRightPanelEnum PanelMode { get; }

    public abstract string BackTitle { get; }

    protected Frame MainFrame { get; private set; }

    protected TabbedFrameViewModel(IDispatcher uiDispatcher, ITabNavigator<TContent> tabNavigator, IImageComposerStorage composerStorage)
        : base(uiDispatcher, composerStorage)
    {
        _tabNavigator = tabNavigator;
        _navigationLogger = LoggersFactory.CreateNavigationLogger();
    }

    public DelegateCommand<Frame> LoadedCommand =>
        _loadedCommand ?? (_loadedCommand = new DelegateCommand<Frame>(OnLoaded));

    public DelegateCommand BackCommand =>
        _backCommand ?? (_backCommand = new DelegateCommand(BackCommandExecute));

    /// <summary>
    /// False until the frame has been loaded, because MainFrame is null before OnLoaded. It is
    /// refreshed explicitly after loading and after each navigation, since the frame itself raises
    /// no change notice for it.
    /// </summary>
    public virtual bool IsBackButtonVisible => MainFrame?.CanGoBack == true;

    public virtual void OnNavigateTo()
    {
        if (_tabNavigator != null)
        {
            _tabNavigator.Navigated += OnNavigated;
            _tabNavigator.BackNavigated += BackCommandExecute;
        }
        CurrentTab?.OnNavigateTo();
        // SetFirstTab takes TabButtons.First(), which throws when the list is empty, so a subclass
        // needs at least one tab button by this point.
        SetFirstTab();
    }

    public virtual void OnNavigateFrom()
    {
        CurrentTab?.OnNavigateFrom();
        if (_tabNavigator != null)
        {
            _tabNavigator.BackNavigated -= BackCommandExecute;
            _tabNavigator.Navigated -= OnNavigated;
        }
        if (MainFrame != null)
        {
            MainFrame.Navigated -= NavigationServiceOnNavigated;
        }
    }

    protected virtual void BackCommandExecute()
    {
        if (MainFrame.CanGoBack)
        {
            MainFrame.GoBack();
        }
    }

    protected override void ChangeTab(TContent oldTab, TContent newTab)
    {
        base.ChangeTab(oldTab, newTab);
        // The flag is only stored here and is consumed on the next frame navigation, which lets
        // the new page land before the history is cleared.
        _clearBackEntriesNeeded = NeedClearBackEntries(oldTab, newTab);
    }

    protected abstract bool NeedClearBackEntries(TContent oldTab, TContent newTab);

    protected virtual void OnLoaded(Frame mainFrame)
    {
        this.MainFrame = mainFrame;
        RaisePropertyChanged(nameof(IsBackButtonVisible));
        this.MainFrame.Navigated += NavigationServiceOnNavigated;
        // Closes the navigation timing for this panel mode once the frame is available.
        _navigationLogger.End(PanelMode);
    }

    protected virtual void OnNavigated(TContent content)
    {
        // Setting CurrentTab runs ChangeTab only when the tab differs, so reassigning the same
        // content is harmless.
        if (this.CurrentTab != content)
        {
            this.CurrentTab = content;
        }
    }

    private void NavigationServiceOnNavigated(object sender, NavigationEventArgs e)
    {
        // CheckBackEntries runs before CurrentTab is set, so it acts on the flag from the previous
        // tab change. If the frame content equals the current tab, the setter makes no further
        // change and the flag stays cleared.
        if (e.Content is TContent content)
        {
            CheckBackEntries();
            CurrentTab = content;
        }
        // Called on every frame navigation, including navigations to content that is not a
        // TContent.
        OnFrameContentChanged();
    }

    private void CheckBackEntries()
    {
        if (_clearBackEntriesNeeded)
        {
            ClearBackEntries();
            _clearBackEntriesNeeded = false;
        }
        RaisePropertyChanged(nameof(IsBackButtonVisible));
    }

    protected virtual void ClearBackEntries()
    {
        EmptyBackEntries();
    }

    protected virtual void OnFrameContentChanged() { }

    private void EmptyBackEntries()
    {
        if (MainFrame.CanGoBack)
        {
            // Frame.RemoveBackEntry returns the removed journal entry, or null once the history is
            // empty, so the empty loop body repeats until every back entry is gone.
            do
            {
            } while (MainFrame.RemoveBackEntry() != null);
        }
        // The panel's own back stack is cleared together with the frame journal so the two
        // histories stay consistent.
        BackStack.Clear();
    }
}
