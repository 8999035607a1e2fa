/*
 * Keeps the current tab of a panel and the checked state of its tab buttons in step. Every change
 * to CurrentTab, whether from the change-tab command, CheckButton or a subclass, goes through
 * ChangeTab. ChangeTab checks exactly the buttons whose tab TypeName equals the new tab's and
 * calls the navigate-from and navigate-to hooks of the old and new tabs. Composer changes reach
 * OnDocumentChanged only after SubscribeEvents. UpdateTabs passes a new layer to checked buttons
 * immediately and defers the unchecked ones through the UI dispatcher.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Input;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.ImageProcessing.Composer;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.MVVM;
using Luminar.Filters.Tabs.Buttons;
using Luminar.Filters.Tabs.Content.Interfaces;
using Prism.Commands;

namespace Luminar.Filters.Tabs;

public abstract class TabbedViewModel<TContent> : ObservableItem
    where TContent : class, ITabContent
{
    private readonly IDispatcher? _uiDispatcher;
    private TContent? _currentTab;
    private ICommand? _changeTabCommand;
    protected readonly IImageComposerStorage _composerStorage;

    /// <summary>
    /// Кнопки, отображающие доступные вкладки
    /// </summary>
    public List<ITabButton<TContent>> TabButtons => GetTabButtons();

    /// <summary>
    /// Комманда переключения текущей вкладки
    /// </summary>
    public ICommand ChangeTabCommand
        => _changeTabCommand
        ??= new DelegateCommand<ITabButton<TContent>>(ChangeTabCommandExecute);
    protected abstract List<ITabButton<TContent>> GetTabButtons();

    /// <summary>
    /// Стек вкладок, из которых можно вернуться в эту панель. Для каждой панели этот стек общий.
    /// </summary>
    public Stack<TContent> BackStack { get; private set; }

    /// <summary>
    /// Текущая вкладка
    /// </summary>
    public TContent? CurrentTab
    {
        get => _currentTab;
        protected set
        {
            if (_currentTab != value)
            {
                var oldTab = _currentTab;
                var newTab = value;
                // ChangeTab runs before _currentTab is assigned, so code reached from it still
                // sees the old tab through CurrentTab.
                ChangeTab(oldTab, newTab);
                _currentTab = value;
                RaisePropertyChanged(nameof(CurrentTab));
            }
        }
    }

    protected virtual void ChangeTab(TContent? oldTab, TContent? newTab)
    {
        foreach (var tb in TabButtons)
        {
            // Buttons are matched by type name, not by reference. When newTab is null,
            // Equals(null) is false and every button ends up unchecked.
            var isChecked = tb.GetTab().TypeName.Equals(newTab?.TypeName);
            tb.IsChecked = isChecked;
        }
        // The old tab is left before the new one is entered, so navigate-from cleanup finishes
        // before the new tab's setup starts.
        oldTab?.OnNavigateFrom();
        newTab?.OnNavigateTo();
    }

    protected TabbedViewModel(IDispatcher uiDispatcher, IImageComposerStorage composerStorage)
    {
        _uiDispatcher = uiDispatcher;
        _composerStorage = composerStorage;
        BackStack = new Stack<TContent>();
    }

    protected void SubscribeEvents()
    {
        _composerStorage.ComposerChanged += OnDocumentChanged;
    }

    protected void UnSubscribeEvents()
    {
        _composerStorage.ComposerChanged -= OnDocumentChanged;
    }
    /// <summary>
    /// Пометка кнопки как выбранной и установка связанной с ней вкладки
    /// </summary>
    protected void CheckButton(ITabButton<TContent> button)
    {
        // The button is checked first, and ChangeTab then sets the checked state of all buttons
        // again by type name.
        button.IsChecked = true;
        CurrentTab = button.GetTab();
    }

    protected virtual void OnDocumentChanged(IImageComposer composer)
    {
    }

    /// <summary>
    /// Обработка перехода на выбранную из кнопки вкладку
    /// </summary>
    /// <param name="button">Кнопка вкладки</param>
    protected virtual void ChangeTabCommandExecute(ITabButton<TContent> button)
    {
        // Click runs before the tab switch, so button-specific work happens while the old tab is
        // still current.
        button.Click();
        CurrentTab = button.GetTab();
    }

    protected virtual void SetFirstTab()
    {
        CheckButton(TabButtons.First());
    }

    /// <summary>
    /// Обновление включённости и видимости кнопок при смене фото
    /// </summary>
    /// <param name="layerInfo">Информация о слое, выбранном для редактирования</param>
    protected void UpdateTabs(LayerInfo layerInfo)
    {
        // The split is taken once up front, so buttons whose checked state changes during the
        // loops are still handled in their original group.
        var checkedButtons = TabButtons.Where(tab => tab.IsChecked).ToList();
        var uncheckedButtons = TabButtons.Except(checkedButtons).ToList();

        foreach (var button in checkedButtons)
        {
            button.SetCurrentLayer(layerInfo);
            button.SetHighlight();
        }
        foreach (var button in uncheckedButtons)
        {
            var token = CancellationToken.None;
            // Unchecked buttons are updated later on the UI thread at Normal priority, keeping the
            // visible tab's update first. They set their highlight before the layer, the reverse
            // of the checked buttons. If no dispatcher was supplied they are not updated at all.
            _uiDispatcher?.InvokeAsync(() =>
            {
                button.SetHighlight();
                button.SetCurrentLayer(layerInfo);
            }, DispatcherPriority.Normal, token);
        }
    }
}
