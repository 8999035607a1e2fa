/*
 * Code-behind that only loads this control's XAML; it holds no logic.
 */
using Luminar.DAM.Library.Controls;

namespace Luminar5.UI.Views.RightPanel.Library;

public partial class HierarchicalCategoryControl
{
       public HierarchicalCategoryControl()
    {
        InitializeComponent();
    }
}
