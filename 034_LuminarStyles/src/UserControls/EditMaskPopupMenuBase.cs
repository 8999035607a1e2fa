using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Logics;
using Common.Infrastructure.MenuItems;
using Prism.Events;

namespace Luminar.Styles.UserControls
{
    /// <summary>
    /// Base of the mask popup menus: the menu's items, built when the control is loaded, and the
    /// switch between the three mask modes (paint, gradient, radial) of the filter it belongs to.
    /// </summary>
    public class EditMaskPopupMenuBase : UserControl
    {
        public static readonly DependencyProperty PopupMenuListProperty = DependencyProperty.Register(
            "PopupMenuList", typeof(ObservableCollection<ICommonMenuItem>), typeof(EditMaskPopupMenuBase));

        /// <summary>
        /// The id of the filter whose mask the menu edits.
        /// </summary>
        public static readonly DependencyProperty IdLayoutProperty = DependencyProperty.Register(
            "IdLayout", typeof(uint), typeof(EditMaskPopupMenuBase), new PropertyMetadata(0u));

        public ObservableCollection<ICommonMenuItem> PopupMenuList
        {
            get => (ObservableCollection<ICommonMenuItem>)GetValue(PopupMenuListProperty);
            set => SetValue(PopupMenuListProperty, value);
        }

        public uint IdLayout
        {
            get => (uint)GetValue(IdLayoutProperty);
            set => SetValue(IdLayoutProperty, value);
        }

        /// <summary>
        /// The program's one aggregator: the control is made by XAML, not by the container.
        /// </summary>
        protected IEventAggregator EventAggregator { get; } = EventContainer.EventInstance.EventAggregator;

        /// <summary>
        /// Builds the menu's items; a menu without items keeps none.
        /// </summary>
        protected virtual void InitPopupMenuList()
        {
        }

        protected void OnLoaded(object sender, RoutedEventArgs e)
        {
            InitPopupMenuList();
        }

        protected virtual void Brush(object a)
        {
            MaskModesManager.Instance.NavigateToMode(NavigationToViewEnum.Brush);
        }

        protected virtual void Gradient(object a)
        {
            MaskModesManager.Instance.NavigateToMode(NavigationToViewEnum.GradientMask);
        }

        protected virtual void Radial(object a)
        {
            MaskModesManager.Instance.NavigateToMode(NavigationToViewEnum.RadialMask);
        }
    }
}
