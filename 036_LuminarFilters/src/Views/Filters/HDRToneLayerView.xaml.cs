/*
 * Code-behind with no logic of its own; building the view runs InitializeComponent, which creates
 * the content declared in its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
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
    /// Логика взаимодействия для HDRToneLayerView.xaml
    /// </summary>
    public partial class HDRToneLayerView
    {
        public HDRToneLayerView()
        {
            InitializeComponent();
        }
    }
}
