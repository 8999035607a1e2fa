/*
 * Turns a Grid whose first child is a StackPanel of five ToggleButtons into a star rating control.
 * On Loaded the buttons are collected and hooked, and a click runs StarClickCommand with that
 * star's number, 1 to 5. Rating checks the first Rating stars, and with IsDisabledItemsVisible
 * false the stars above Rating are hidden. Both property callbacks redraw only once the behavior
 * is attached.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;
using Prism.Commands;

namespace Luminar.DAM.Gallery.Behaviors
{
    public sealed class StarGridBehavior : Behavior<Grid>
    {
        public static DependencyProperty StarClickCommandProperty =
            DependencyProperty.Register("StarClickCommand",
                typeof(DelegateCommand<int?>),
                typeof(StarGridBehavior),
                new PropertyMetadata());

        public static readonly DependencyProperty IsDisabledItemsVisibleProperty =
            DependencyProperty.Register("IsDisabledItemsVisible", typeof(bool), typeof(StarGridBehavior),
                new PropertyMetadata(true, DisabledItemsVisiblePropertyChanged));

        public static readonly DependencyProperty RatingProperty =
            DependencyProperty.Register("Rating", typeof(int), typeof(StarGridBehavior), new UIPropertyMetadata(0, RatingPropertyChanged));

        /// <summary>
        /// InitButtons reads this many ToggleButtons and expects the panel to have at least this
        /// many children.
        /// </summary>
        private const int _countStars = 5;

        private StackPanel _stackPanel;

        /// <summary>
        /// Star buttons in panel order; index + 1 is the star's rating value.
        /// </summary>
        private List<ToggleButton> _stars = new List<ToggleButton>();

        public int Rating
        {
            get => (int)GetValue(RatingProperty);
            set => SetValue(RatingProperty, value);
        }

        public bool IsDisabledItemsVisible
        {
            get => (bool)GetValue(IsDisabledItemsVisibleProperty);
            set => SetValue(IsDisabledItemsVisibleProperty, value);
        }

        public DelegateCommand<int?> StarClickCommand
        {
            get => (DelegateCommand<int?>)GetValue(StarClickCommandProperty);
            set => SetValue(StarClickCommandProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            InitButtons();

            // With Rating 0 the stars keep the checked state and visibility they were created
            // with.
            if (Rating != 0)
            {
                SetRating(Rating);
                SetDisabledItemsVisibility();
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnLoaded;

            _stackPanel.MouseLeftButtonDown -= PanelMouseLeftButtonDown;

            foreach (ToggleButton starButton in _stars)
            {
                starButton.Click -= OnClick;
            }

            base.OnDetaching();
        }

        private void InitButtons()
        {
            // Loaded can fire more than once, so this returns once the panel and stars are
            // collected, keeping click handlers from being added twice.
            if (_stackPanel != null && _stars.Count > 0)
            {
                return;
            }

            // The Grid's first child must be the StackPanel; anything else throws below.
            _stackPanel = AssociatedObject?.Children[0] as StackPanel;

            if (_stackPanel == null)
            {
                throw new System.ArgumentNullException(nameof(_stackPanel));
            }

            // Catch clicking on panel only, not on stars
            _stackPanel.MouseLeftButtonDown += PanelMouseLeftButtonDown;

            for (int i = 0; i < _countStars; i++)
            {
                var star = _stackPanel.Children[i] as ToggleButton;

                _stars.Add(star);

                star.Click += OnClick;
            }
        }

        private void PanelMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the press handled stops it from bubbling past the panel to the Grid and its
            // ancestors.
            e.Handled = true;
        }

        private void OnClick(object sender, RoutedEventArgs e)
        {
            var starButton = sender as ToggleButton;

            if (starButton == null)
            {
                return;
            }

            // The third star has index 2, so the command gets 3.
            int rating = _stars.IndexOf(starButton);

            StarClickCommand?.Execute(rating + 1);
        }

        private static void RatingPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            if (dependencyObject is StarGridBehavior starEditorBehavior)
            {
                if (args.NewValue is int rating)
                {
                    // Before Loaded, _stars is empty and the loops do nothing; OnLoaded applies a
                    // nonzero Rating later.
                    if (starEditorBehavior.AssociatedObject != null)
                    {
                        starEditorBehavior.SetRating(rating);
                        starEditorBehavior.SetDisabledItemsVisibility();
                    }
                }
            }
        }

        private static void DisabledItemsVisiblePropertyChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue is bool)
            {
                if (dependencyObject is StarGridBehavior starEditorBehavior)
                {
                    // Requires all five stars collected, which happens in InitButtons.
                    if (starEditorBehavior.AssociatedObject != null && starEditorBehavior._stars.Count == _countStars)
                    {
                        starEditorBehavior.SetDisabledItemsVisibility();
                    }
                }
            }
        }

        private void SetRating(int rating)
        {
            UpdateStarsState(rating);
        }

        private void SetDisabledItemsVisibility()
        {
            for (int i = 0; i < _stars.Count; i++)
            {
                SetItemVisibility(_stars[i], i + 1);
            }
        }

        private void SetItemVisibility(FrameworkElement star, int starRating)
        {
            // Rating 2 with IsDisabledItemsVisible false shows stars 1 and 2 and hides 3 to 5;
            // Hidden, unlike Collapsed, keeps their space so the row does not shift.
            star.Visibility = this.Rating >= starRating || IsDisabledItemsVisible ?
                Visibility.Visible :
                Visibility.Hidden;
        }

        private void UpdateStarsState(int rating)
        {
            for (int i = 0; i < _stars.Count; i++)
            {
                // Index i is checked when rating > i: Rating 3 checks indices 0 to 2, values above
                // 5 check all, and 0 or below checks none.
                if (rating > i)
                {
                    _stars[i].IsChecked = true;
                }
                else
                {
                    _stars[i].IsChecked = false;
                }
            }
        }
    }
}
