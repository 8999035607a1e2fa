/*
 * View code-behind that holds no state or handlers; constructing it just builds the element tree
 * described by its XAML markup.
 */
using Common.Core.Analytics;
using Common.Filters.UserControls;
using Common.Filters.ViewModels;
using Common.Infrastructure.EditedImage;
using Common.UI;
using Luminar.Core.Filters;
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Логика взаимодействия для DenoiseView.xaml
    /// </summary>
    public partial class DenoiseView
    {
        public DenoiseView()
        {
            InitializeComponent();
        }
    }
}
