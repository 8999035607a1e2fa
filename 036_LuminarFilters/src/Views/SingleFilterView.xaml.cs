/*
 * WPF user control implementing IFilterView whose filter type is assigned by whoever creates it.
 * SetDataContext binds the XAML to the supplied object and stores the same object as Data;
 * RaiseFilterSelected is an empty hook.
 */
using System.Windows;
using System.Windows.Controls;
using Luminar.Filters.Interfaces;
using Microsoft.Win32;
using Luminar.Filters.Models;
using Luminar.Filters.Modules;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.SafeZone;
using Luminar.Filters.ViewModels.SkyControls;
using Luminar.Filters.Services;
using Luminar.Filters.ViewModels.Filters;
using Luminar.Filters.ViewModels.Interfaces;
using Luminar.Filters.ViewModels.Workspaces;
using Common.Infrastructure.Enums;
using Luminar.DAM.Infrastructure.ViewModels;

namespace Luminar.Filters.Views
{
    /// <summary>
    /// Interaction logic for SingleFilterView.xaml
    /// </summary>
    public partial class SingleFilterView : UserControl, IFilterView
    {
        #region ---- Constructor ----
        public SingleFilterView()
        {
            InitializeComponent();
        }
        #endregion

        #region ---- Public properties ----
        /// <summary>
        /// Settable from outside, unlike views that return Unknown; holds default(FilterType) until
        /// a value is assigned.
        /// </summary>
        public FilterType FilterType { get; set; }

        /// <summary>
        /// Null until SetDataContext runs, since only that method assigns it.
        /// </summary>
        public IHighlightable Data { get; private set; }
        #endregion

        #region ---- Public methods ----
        public void SetDataContext(IHighlightable dataContext)
        {
            // DataContext and Data receive the same object, so bindings and code reading Data stay
            // in step; passing null clears both.
            DataContext = dataContext;
            Data = dataContext;
        }

        /// <summary>
        /// For views that require this method to do something
        /// </summary>
        public void RaiseFilterSelected()
        {
        }
        #endregion
    }
}
