/*
 * Builds the list of tab buttons for the templates panel, each tied to a templates tab view model.
 */
using System.Collections.Generic;
using Luminar.Filters.Tabs.Buttons;
using Luminar5.UI.ViewModels.RightPanel.Templates.Interfaces;

namespace Luminar5.UI.RightPanel.Templates
{
    public interface ITemplatesButtonsFactory
    {
        List<ITabButton<ITemplatesTabViewModel>> CrateTabButtons();
    }
}
