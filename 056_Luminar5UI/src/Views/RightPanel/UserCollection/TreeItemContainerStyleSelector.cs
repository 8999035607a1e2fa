/*
 * Picks the container style for a tree item. Purchased template collection view models get
 * PurchasedCollectionStyle, and every other item, including null, gets DefaultStyle.
 */
using System.Windows;
using System.Windows.Controls;
using Luminar5.UI.ViewModels.RightPanel.Templates.UserCollections;

namespace Luminar5.UI.Views.RightPanel.UserCollection
{
    public class TreeItemContainerStyleSelector:StyleSelector
    {
        public Style PurchasedCollectionStyle { get; set; }

        public Style DefaultStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {

            Style style;
            // Either property is returned as set, so an unset style yields null.
            if (item is PurchasedTemplateCollectionViewModel)
            {
                style = PurchasedCollectionStyle;
            }
            else
            {
                style = DefaultStyle;
            }
            return style;
        }
    }
}
