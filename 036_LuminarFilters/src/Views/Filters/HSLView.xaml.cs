/*
 * View class whose constructor only loads the panel's XAML markup, so no behavior lives in this
 * file.
 */
using Common.Filters.ViewModels;
using Common.Infrastructure;
using Luminar.Core.Models.ColorCorrection;
using Luminar.Filters.ViewModels.HSL;
using Prism.Commands;
using Prism.Events;
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;

namespace Luminar.Filters.Views.Filters
{
    /// <summary>
    /// Логика взаимодействия для HSLView.xaml
    /// </summary>
    public partial class HSLView
    {
        public HSLView()
        {
            InitializeComponent();
        }
    }
}
