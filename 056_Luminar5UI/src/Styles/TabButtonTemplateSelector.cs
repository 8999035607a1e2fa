/*
 * Picks the data template for a tab button. EditsTabButtonViewModel items get
 * EditsTabButtonTemplate. Every other item, null included, gets TabButtonTemplate. Both templates
 * are settable properties, filled in by whoever declares the selector.
 */
using System.Windows;
using System.Windows.Controls;
using Luminar.RightPanel.ViewModels;
using Luminar.RightPanel.ViewModels.TabButtons;

namespace Luminar5.UI.Styles
{
    public class TabButtonTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TabButtonTemplate { get; set; }
        public DataTemplate EditsTabButtonTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is EditsTabButtonViewModel)
            {
                return EditsTabButtonTemplate;
            }
            return TabButtonTemplate;
        }
    }
}
