/*
 * WPF user control implementing IFilterView with a fixed Unknown filter type and an empty
 * selection hook; Data is not stored but read from whatever DataContext currently holds.
 */
using Luminar.DAM.Infrastructure.ViewModels;
using Luminar.Filters.Interfaces;
using Luminar.Filters.ViewModels.Workspaces;
using System.Windows;
using System.Windows.Controls;
using Common.Infrastructure.Enums;

namespace Luminar.Filters.Views
{
    /// <summary>
    /// Interaction logic for WorkspacesView.xaml
    /// </summary>
    public partial class WorkspacesView : UserControl, IFilterView
    {
        #region ---- Constructor ----
        public WorkspacesView()
        {
            InitializeComponent();
        }
        #endregion

        #region ---- Public properties ----
        public FilterType FilterType => FilterType.Unknown;

        /// <summary>
        /// Cast on every read: a null DataContext yields null, and one not implementing
        /// IHighlightable throws InvalidCastException.
        /// </summary>
        public IHighlightable Data => (IHighlightable)DataContext;
        #endregion

        #region ---- Public methods ----
        /// <summary>
        /// For views that require this method to do something
        /// </summary>
        public void RaiseFilterSelected()
        {
        }
        #endregion
    }
}
