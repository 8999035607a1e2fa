/*
 * Popup menu for picking a filter's mask type: gradient, radial or paint. InitPopupMenuList builds
 * the three items, each bound to the base class's Gradient, Radial or Brush handler. The overrides
 * here wrap those handlers so that ChangeSelectCommandPostAction runs after each switch.
 * SelectedMaskMode decides which item becomes SelectedMask, and any mode other than Gradient or
 * Radial maps to the paint item. When a FilterRemoved event names this control's IdLayout, the
 * mode goes back to BrushMask and the selection is recomputed.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Imaging;
using Common.Core.DataModels.Filters;
using Common.Core.Events.DocumentEvents;
using Common.Infrastructure.Enums;
using Common.Localizer.Helpers;
using Common.UI.DataModels;
using Common.Infrastructure.MenuItems;
using Luminar.Styles.UserControls;
using Prism.Commands;
using Prism.Events;

namespace Luminar5.UI.Views.RightPanel.Filters
{
    public partial class L5EditMaskControl : EditMaskPopupMenuBase
    {
        /// <summary>
        /// The default is a single SelectableMenuItem held in the metadata and shared by every
        /// instance, used until SetSelectedMode assigns one of the real items.
        /// </summary>
        public static readonly DependencyProperty SelectedMaskProperty = DependencyProperty.Register("SelectedMask",
            typeof(ICommonMenuItem), typeof(EditMaskPopupMenuBase),
            new PropertyMetadata(new SelectableMenuItem()));

        /// <summary>
        /// GetCurrentOrDefaultMaskMode maps this mode to one of the three menu items.
        /// </summary>
        public static readonly DependencyProperty SelectedMaskModeProperty = DependencyProperty.Register(
            "SelectedMaskMode", typeof(NavigationToViewEnum), typeof(EditMaskPopupMenuBase), new PropertyMetadata(default(NavigationToViewEnum)));

        /// <summary>
        /// Optional command run after any mask item is chosen; it has no default, so while unset it
        /// is skipped.
        /// </summary>
        public static readonly DependencyProperty ChangeSelectCommandPostActionProperty =
            DependencyProperty.Register("ChangeSelectCommandPostAction", typeof(DelegateCommand),
                typeof(EditMaskPopupMenuBase));

        /// <summary>
        /// Created in InitPopupMenuList and returned by GetCurrentOrDefaultMaskMode; null before
        /// that call.
        /// </summary>
        private ICommonMenuItem _brush;
        private ICommonMenuItem _gradient;

        private ICommonMenuItem _radial;

        public ICommonMenuItem SelectedMask
        {
            get => (ICommonMenuItem)GetValue(SelectedMaskProperty);
            set => SetValue(SelectedMaskProperty, value);
        }

        public NavigationToViewEnum SelectedMaskMode
        {
            get => (NavigationToViewEnum)GetValue(SelectedMaskModeProperty);
            set => SetValue(SelectedMaskModeProperty, value);
        }

        public DelegateCommand ChangeSelectCommandPostAction
        {
            get => (DelegateCommand)GetValue(ChangeSelectCommandPostActionProperty);
            set => SetValue(ChangeSelectCommandPostActionProperty, value);
        }

        public L5EditMaskControl()
        {
            InitializeComponent();
            // Delivered on the UI thread; the false argument keeps only a weak reference, so the
            // subscription alone does not keep the control alive.
            EventAggregator.GetEvent<FilterRemoved>().Subscribe(OnFilterRemoved, ThreadOption.UIThread, false);
        }

        #region Methods

        protected override void InitPopupMenuList()
        {
            // Only the paint item starts with IsChecked set.
            _brush = new SelectableMenuItem { Name = TranslatorExtension.Translate("Paint Mask"), Command = new DelegateCommand<object>(Brush), ImageWidth = 20, ImageHeight = 18, IsChecked = true, Image = new BitmapImage(new Uri("pack://application:,,,/LuminarAI.UI;component/Resources/brushmask_icn@2x.png", UriKind.Absolute)) };
            _gradient = new SelectableMenuItem { Name = TranslatorExtension.Translate("Gradient Mask"), Command = new DelegateCommand<object>(Gradient), ImageWidth = 20, ImageHeight = 19, Image = new BitmapImage(new Uri("pack://application:,,,/LuminarAI.UI;component/Resources/gradientmask_icn@2x.png", UriKind.Absolute)) };
            _radial = new SelectableMenuItem { Name = TranslatorExtension.Translate("Radial Mask"), Command = new DelegateCommand<object>(Radial), ImageWidth = 20, ImageHeight = 20, Image = new BitmapImage(new Uri("pack://application:,,,/LuminarAI.UI;component/Resources/radialmask_icn@2x.png", UriKind.Absolute)) };

            // The menu order is gradient, radial, paint, whatever order the fields are declared
            // in.
            PopupMenuList = new ObservableCollection<ICommonMenuItem> { _gradient, _radial, _brush };

            // Runs after the items exist, so SelectedMask receives one of them rather than null.
            SetSelectedMode();
        }

        protected override void Brush(object a)
        {
            base.Brush(a);
            // The base switch completes first, then the post action runs; the null-conditional
            // skips it when nothing is bound.
            ChangeSelectCommandPostAction?.Execute();
        }

        protected override void Gradient(object a)
        {
            base.Gradient(a);
            ChangeSelectCommandPostAction?.Execute();
        }

        protected override void Radial(object a)
        {
            base.Radial(a);
            ChangeSelectCommandPostAction?.Execute();
        }

        private void OnFilterRemoved(FilterRemovedParameters parameters)
        {
            // Reacts only when the removed filter is the one this control edits.
            if (parameters.FilterID == IdLayout)
            {
                SelectedMaskMode = NavigationToViewEnum.BrushMask;
                SetSelectedMode();
            }
        }

        private void SetSelectedMode()
        {
            SelectedMask = GetCurrentOrDefaultMaskMode();
        }

        private ICommonMenuItem GetCurrentOrDefaultMaskMode()
        {
            // Example: Gradient returns _gradient and Radial returns _radial; BrushMask or any
            // other value falls through to _brush.
            switch (SelectedMaskMode)
            {
                case NavigationToViewEnum.Gradient:
                    return _gradient;

                case NavigationToViewEnum.Radial:
                    return _radial;

                default:
                    return _brush;
            }
        }
        #endregion
    }
}
