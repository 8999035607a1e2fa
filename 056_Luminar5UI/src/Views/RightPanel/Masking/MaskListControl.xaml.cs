using System.Windows;
using Luminar.Styles.UserControls;
using Luminar5.Core.Masking.Models;
using Luminar5.Core.Masking.Tools;
using System.Windows.Controls;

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

        public MaskListControl()
        {
            InitializeComponent();
        }

    }
}
