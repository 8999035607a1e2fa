/*
 * WPF user control implementing IFilterView with a fixed Unknown filter type; SetDataContext
 * points the XAML bindings at the supplied object and keeps a typed reference to it as Data, while
 * RaiseFilterSelected does nothing.
 */
using Luminar.DAM.Infrastructure.ViewModels;
using Luminar.Filters.Interfaces;
using System.Windows;
using System.Windows.Controls;
using Luminar.Filters.ViewModels;
using Luminar.Filters.ViewModels.Media;
using Common.Infrastructure.Enums;

namespace Luminar.Filters.Views
{
    /// <summary>
    /// Interaction logic for LayerPropertiesView.xaml
    /// </summary>
    public partial class LayerPropertiesView : UserControl, IFilterView
    {
        #region ---- Constructor ----
        public LayerPropertiesView()
        {
            InitializeComponent();
        }
        #endregion

        #region ---- Public properties ----
        /// <summary>
        /// Fixed value, so this view never reports a specific filter type.
        /// </summary>
        public FilterType FilterType => FilterType.Unknown;

        /// <summary>
        /// Only SetDataContext assigns this, so it stays null until that call.
        /// </summary>
        public IHighlightable Data { get; private set; }
        #endregion

        #region ---- Public methods ----
        public void SetDataContext(IHighlightable datatContext)
        {
            // Setting DataContext makes the XAML bindings resolve against this object; Data then
            // holds the same instance, so bindings and code see one object.
            DataContext = datatContext;
            Data = datatContext;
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
