/*
 * Partial view class that only loads its XAML markup when constructed; it adds no fields, handlers
 * or properties to that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Common.Core.Analytics;
using Common.Core.Contracts;
using Common.Filters.UserControls;
using Common.Filters.ViewModels;
using Common.MVVM.ViewModel.Customer;
using Luminar.Filters.ViewModels;
using Common.UI;
using Luminar.Core.Filters;
using Prism.Regions;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Логика взаимодействия для ExposureView.xaml
    /// </summary>
    public partial class ExposureView
    {
        public ExposureView()
        {
            InitializeComponent();
        }
    }
}
