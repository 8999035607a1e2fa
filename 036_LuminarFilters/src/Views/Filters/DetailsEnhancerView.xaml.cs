/*
 * Filter panel code-behind limited to construction, where InitializeComponent builds the content
 * declared in the matching XAML file and assigns its named elements.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Common.Core;
using Common.Core.Analytics;
using Common.Core.Contracts;
using Common.Filters.UserControls;
using Common.Filters.ViewModels;
using Common.Infrastructure.EditedImage;
using Common.UI;
using Luminar.Core.Filters;
using Prism.Regions;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Логика взаимодействия для DetailsEnhancerView.xaml
    /// </summary>
    public partial class DetailsEnhancerView
    {
        public DetailsEnhancerView()
        {
            InitializeComponent();
        }
    }
}
