/*
 * Code-behind for a WPF user control whose layout, bindings and behavior live in its XAML; the
 * class adds no fields, properties or event handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Common.Filters.Interfaces;
using Microsoft.Win32;
using System.Windows.Controls.Primitives;
using Common.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.ViewModels;
using Luminar.Filters.Models;
using Luminar.Filters.Modules;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Filters;
using Luminar.Filters.ViewModels.Interfaces;
using Luminar.Filters.ViewModels.LayerProperties;
using Luminar.Filters.ViewModels.SafeZone;
using Luminar.Filters.ViewModels.SkyControls;
using Luminar.Filters.ViewModels.Workspaces;

using Luminar.Filters.Services;


namespace Luminar.Filters.Views
{
    /// <summary>
    /// Interaction logic for FiltersView.xaml
    /// </summary>
    public partial class FiltersView : UserControl 
    {
        public FiltersView()
        {
            // Must run first so that the XAML-defined elements exist before anything uses them;
            // without it the control renders nothing.
            InitializeComponent();

        }
    }
}
