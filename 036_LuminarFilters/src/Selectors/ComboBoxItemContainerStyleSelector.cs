/*
 * Chooses the item container style for combo box entries: DeletableMenuItem entries get
 * DeletableStyle and everything else, including null items, gets NonDeletableStyle.
 */
using System.Windows;
using System.Windows.Controls;
using Common.UI.DataModels;

namespace Luminar.Filters.Selectors;

public class ComboBoxItemContainerStyleSelector : StyleSelector
{
    public Style? DeletableStyle { get; set; }
    public Style? NonDeletableStyle { get; set; }

    public override Style SelectStyle(object item, DependencyObject container)
    {
        // Both styles are settable properties that may be left unset, in which case null is
        // returned and the container keeps its default style.
        return item is not DeletableMenuItem
            ? NonDeletableStyle 
            : DeletableStyle;
    }
}
