/*
 * Code-behind for a filter panel that adds no logic of its own: the constructor only calls
 * InitializeComponent, which loads the panel's XAML markup and its named elements.
 */
using System.Windows.Controls;
using System.Windows;
using Prism.Regions;
using Common.Filters.UserControls;
using Luminar.Filters.ViewModels;
using Common.Core;
using Common.Core.Analytics;
using Common.Filters;
using Common.Filters.ViewModels;
using Common.UI;
using Luminar.Core;
using Luminar.Core.Filters;
using Luminar.Core.Models.ColorCorrection;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Interaction logic for CurvesView.xaml
    /// </summary>
    public partial class CurvesView
    {
        public CurvesView()
        {
            InitializeComponent();
        }
    }
}
