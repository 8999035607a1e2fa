/*
 * Animates a Grid's height from zero up to the height it had when loaded, each time its visibility
 * changes. Loaded records the measured height, and IsVisibleChanged calls StartAnimation, which
 * does nothing until a nonzero height has been recorded.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace Common.Filters.Behaviors
{
    public class ExtraFilterBehavior : Behavior<Grid>
    {
        /// <summary>
        /// Captured on Loaded. It stays zero if the grid was never loaded with a height; a later
        /// load with no height keeps the earlier value.
        /// </summary>
        private double _gridActualHeight;


        /// <summary>
        /// Hooks both events on attach; OnDetaching removes the same two handlers so the grid stops
        /// driving this behavior once it is detached.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += AssociatedObject_Loaded;
            AssociatedObject.IsVisibleChanged += OnIsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.IsVisibleChanged -= OnIsVisibleChanged;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            if (AssociatedObject.ActualHeight > 0)
            {
                _gridActualHeight = AssociatedObject.ActualHeight;
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            StartAnimation();
        }

        /// <summary>
        /// The case is chosen from Visibility, not from the IsVisible value in the event args, and
        /// Collapsed matches no case, so it starts no animation. Example: a grid loaded at 120
        /// pixels grows from 0 to 120 over 0.2 seconds when it becomes Visible.
        /// </summary>
        private void StartAnimation()
        {
            // With no recorded height the animation would run from 0 to 0 and hold the grid at
            // zero height, so it is skipped.
            if (_gridActualHeight == 0)
            {
                return;
            }

            switch (AssociatedObject.Visibility)
            {
                case Visibility.Visible:
                {
                    var variableItemAnimation = new DoubleAnimation
                    {
                        From = 0,
                        To = _gridActualHeight,
                        Duration = TimeSpan.FromSeconds(0.2)
                    };

                    // BeginAnimation replaces any height animation already running on the grid,
                    // and with the default hold-end fill its final value overrides the local
                    // Height.
                    AssociatedObject.BeginAnimation(FrameworkElement.HeightProperty, variableItemAnimation);
                    break;
                }

                case Visibility.Hidden:
                {
                    var variableItemAnimation = new DoubleAnimation
                    {
                        From = 0,
                        To = _gridActualHeight,
                        Duration = TimeSpan.FromSeconds(0.2)
                    };

                    AssociatedObject.BeginAnimation(FrameworkElement.HeightProperty, variableItemAnimation);
                    break;
                }
            }
        }
    }
}
