/*
 * Base for tab content view models, holding the back-navigation title and the type name that tab
 * buttons match on. Navigation and layer hooks are empty virtuals that subclasses override as
 * needed. The async hook returns an already completed task. Each instance creates its own
 * performance logger.
 */
using System;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces.Loggers;
using Common.Infrastructure.Logics.Loggers;
using Common.MVVM;
using Luminar.Filters.Tabs.Content.Interfaces;

namespace Luminar.Filters.Tabs.Base;

public abstract class BaseTabContent : ObservableItem, ITabContent
{
    private readonly IPerformanceLogger _logger;

    public string TypeName { get; }

    /// <summary>
    /// Событие об изменении видимости при селекте эффекта при коллапсе разделов. Например при применении репорта, свап аиа
    /// </summary>
    public event Action<bool>? VisibilityChanged;
    /// <summary>
    /// Plain auto-property: changing it raises no property-changed notification.
    /// </summary>
    public bool IsSelected { get; set; }

    public string BackTitle { get; }

    protected BaseTabContent(string backTitle, string typeName)
    {
        BackTitle = backTitle;
        TypeName  = typeName;
        _logger   = LoggersFactory.CreatePerformanceLogger();
    }

    public virtual void SetCurrentLayer(LayerInfo layerInfo)
    {
    }

    public virtual Task OnNavigateToModuleAsync(NavigationToViewEnum currentMode)
    {
        return Task.CompletedTask;
    }

    public virtual void OnNavigateTo()
    {
    }

    public virtual void OnNavigateFrom()
    {
    }

    /// <summary>
    /// Forwards the text as the end mark of the instance's performance logger.
    /// </summary>
    public void WriteLog(string text)
    {
        _logger.WriteLogEnd(text);
    }
}
