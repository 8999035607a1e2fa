/*
 * Base class for template tabs that records the button type and a title and passes them to
 * BaseTabContent; GetSelectedTemplate returns null unless a subclass overrides it.
 */
using Common.Infrastructure.Common.Extensions;
using Common.Web.Licensing;
using Luminar.Filters.Tabs.Base;
using Luminar.Filters.Tabs.Content.Interfaces;
using Luminar5.Core.Templates.Base;
using Luminar5.Core.Templates.Factories;
using Luminar5.Core.Templates.UserTemplates;
using Luminar5.UI.ViewModels.RightPanel.Templates.Buttons;
using Luminar5.UI.ViewModels.RightPanel.Templates.Categories;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections.TemplateCollectionItems;
using System;

namespace Luminar5.UI.ViewModels.RightPanel.Templates.Base;

public abstract class BaseTemplatesTab : BaseTabContent, ITemplatesTabViewModel
{
    public TemplatesButtonType Type { get; }
    
    public string Title { get; }
    
    public virtual BaseTemplateViewModel GetSelectedTemplate() => null;

    /// <summary>
    /// Chains to the two-argument constructor with the button description as backTitle, so Title
    /// and both base arguments are that same description.
    /// </summary>
    protected BaseTemplatesTab(TemplatesButtonType buttonType) : this(buttonType, buttonType.GetDescription())
    {
        Type = buttonType;
    }

    /// <summary>
    /// BaseTabContent receives backTitle first and the description second, while Title keeps
    /// backTitle.
    /// </summary>
    protected BaseTemplatesTab(TemplatesButtonType buttonType, string backTitle) : base(backTitle, buttonType.GetDescription())
    {
        Type = buttonType;
        Title = backTitle;
    }
}
