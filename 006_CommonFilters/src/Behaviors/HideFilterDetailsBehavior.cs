/*
 * Collapses and expands a Grid by animating its height whenever the IsShowFilterDetails dependency
 * property changes. Loaded records the grid's measured height, and if details are hidden at that
 * moment it sets the grid's local Height to zero. Each later change starts a 0.2-second animation
 * toward the recorded height or toward zero, chosen by whether Height is currently zero, and
 * disables CheckToggleButton until the animation completes. Nothing animates until a nonzero
 * height has been recorded and a button has been set.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Common.Filters.Behaviors
{
    public class HideFilterDetailsBehavior : Behavior<Grid>
    {
        #region Static Dependency Properties

        public static readonly DependencyProperty CheckToggleButtonProperty =
            DependencyProperty.Register("CheckToggleButton", typeof(ButtonBase), typeof(HideFilterDetailsBehavior));

        /// <summary>
        /// Defaults to false, so a grid loaded without this property set is flattened to zero
        /// height by the Loaded handler.
        /// </summary>
        public static readonly DependencyProperty IsShowFilterDetailsProperty =
            DependencyProperty.Register("IsShowFilterDetails", typeof(bool), typeof(HideFilterDetailsBehavior),
            new PropertyMetadata(false, OnIsShowFilterDetailsChanged));


        #endregion
        #region Fields

        private const double _animationTime = 0.2;

        /// <summary>
        /// Measured height from Loaded; while it is zero every change of IsShowFilterDetails is
        /// ignored.
        /// </summary>
        private double _gridActualHeight;

        #endregion
        #region Public properties


        public bool IsShowFilterDetails
        {
            get => (bool)GetValue(IsShowFilterDetailsProperty);
            set => SetValue(IsShowFilterDetailsProperty, value);
        }

        public ButtonBase CheckToggleButton
        {
            get => (ButtonBase)GetValue(CheckToggleButtonProperty);
            set => SetValue(CheckToggleButtonProperty, value);
        }


        #endregion
        #region Methods


        /// <summary>
        /// Static callback required by PropertyMetadata; it forwards the change to the instance
        /// whose property changed.
        /// </summary>
        private static void OnIsShowFilterDetailsChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is HideFilterDetailsBehavior behavior)
            {
                behavior.OnIsShowFilterDetailsChanged();
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }


        #endregion
        #region Private methods

        /// <summary>
        /// Records the measured height first and then collapses the grid if details are hidden, so
        /// the first show animates up from 0 to that height.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            if (AssociatedObject.ActualHeight > 0)
            {
                _gridActualHeight = AssociatedObject.ActualHeight;
            }

            if (!IsShowFilterDetails)
            {
                AssociatedObject.Height = 0;
            }
        }

        private void OnIsShowFilterDetailsChanged()
        {
            if (_gridActualHeight == 0 || CheckToggleButton == null)
            {
                return;
            }

            // The button stays disabled until the animation's Completed handler enables it again,
            // so no further toggle can start while the height is moving.
            CheckToggleButton.IsEnabled = false;

            // The direction comes from the current Height, not from the new property value:
            // exactly 0 expands, while anything else, including an unset NaN Height, collapses
            // from ActualHeight. Example: loaded at 150 and hidden, Height is 0, so setting true
            // animates 0 to 150, and the next change animates 150 to 0.
            var animation = AssociatedObject.Height == 0
                ? GetAnimation(0, _gridActualHeight, true)
                : GetAnimation(AssociatedObject.ActualHeight, 0);


            AssociatedObject.BeginAnimation(FrameworkElement.HeightProperty, animation);
        }

        private DoubleAnimation GetAnimation(
            double from, double to, bool canShowChildren = false)
        {
            var animation = new DoubleAnimation
            {
                From = from,
                To = to,
                Duration = TimeSpan.FromSeconds(_animationTime)
            };
            // When an expanding animation completes, each child is brought into view; every
            // animation, in either direction, enables CheckToggleButton again.
            animation.Completed += (s, e) =>
            {
                if (canShowChildren)
                {
                    foreach (var child in AssociatedObject.Children)
                    {
                        ((FrameworkElement)child).BringIntoView();
                    }
                }

                CheckToggleButton.IsEnabled = true;
            };

            return animation;
        }

        #endregion
    }
}
