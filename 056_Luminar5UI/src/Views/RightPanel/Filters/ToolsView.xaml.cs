/*
 * Code-behind for a page that only loads its XAML markup and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;
using Luminar.RightPanel.ViewModels;

namespace Luminar5.UI.Views.RightPanel.Filters
{
    /// <summary>
    /// Логика взаимодействия для ToolsView.xaml
    /// </summary>
    public partial class ToolsView : Page
    {
        public ToolsView()
        {
            InitializeComponent();
        }
    }
}
