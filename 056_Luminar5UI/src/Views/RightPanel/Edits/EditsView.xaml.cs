/*
 * Page code-behind that only loads its XAML markup and adds no behavior.
 */
using System.Windows;
using System.Windows.Controls;
using Luminar.RightPanel.ViewModels;

namespace Luminar5.UI.Views.RightPanel.Edits
{
    public partial class EditsView : Page
    {
        public EditsView()
        {
            InitializeComponent();
        }
    }
}
