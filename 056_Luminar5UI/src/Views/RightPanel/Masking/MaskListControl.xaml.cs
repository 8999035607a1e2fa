using System.Windows;
using Luminar.Styles.UserControls;
using Luminar5.Core.Masking.Models;
using Luminar5.Core.Masking.Tools;
using System.Windows.Controls;
using System.Windows.Data;
using Luminar.Filters.Views.Filters;
using Luminar5.Core.Templates.Navigation;
using Luminar5.UI.ViewModels.RightPanel.Masking;

namespace Luminar5.UI.Views.RightPanel.Masking
{
    public partial class MaskListControl : EditMaskPopupMenuBase
    {
        /// <summary>
        /// Registered without metadata, so it defaults to null until an outer context is bound to
        /// it.
        /// </summary>
        public static readonly DependencyProperty AncestorDataContextProperty = DependencyProperty.Register(
            "AncestorDataContext", typeof (object), typeof(MaskListControl));

        /// <summary>
        /// Lets item templates reach an outer data context that their own item context hides.
        /// </summary>
        public object AncestorDataContext
        {
            get => GetValue(AncestorDataContextProperty);
            set => SetValue(AncestorDataContextProperty, value);
        }

        /// <summary>
        /// The outer context is the tool whose panel the control is in: its mask actions are shown.
        /// </summary>
        public MaskListControl()
        {
            InitializeComponent();
            SetBinding(AncestorDataContextProperty, new Binding(nameof(DataContext))
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(BaseFilterView), 1)
            });
            IsVisibleChanged += OnIsVisibleChanged;
        }

        /// <summary>
        /// Shown, the panel opens on the list of mask tools unless a tool's tab was asked for
        /// (the layer panel's mask mode); hidden, the panel is left.
        /// </summary>
        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible && DataContext is MaskingViewModel { CurrentTab: null } viewModel)
            {
                viewModel.OnNavigateTo();
            }
            else if (!IsVisible)
            {
                (DataContext as INavigationItem)?.OnNavigateFrom();
            }
        }

    }
}
