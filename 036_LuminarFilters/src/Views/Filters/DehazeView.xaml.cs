/*
 * Partial view class whose visible code is only a constructor, so the panel's controls and any
 * handlers or bindings come from the compiled XAML half of the same class.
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
using Microsoft.Win32;
using Prism.Regions;

namespace Luminar.Filters.Views.Filters
{
    using Common.Infrastructure.Extensions;

    /// <summary>
    /// Логика взаимодействия для DehazeView.xaml
    /// </summary>
    public partial class DehazeView
    {
        public DehazeView()
        {
            InitializeComponent();
        }
    }
}
