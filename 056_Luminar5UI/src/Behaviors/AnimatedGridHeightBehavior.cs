/*
 * Animates the attached Grid's height to follow a child text block named "ErrorTextBlock". Once
 * the Grid has loaded, each size change of that block eases the Grid's Height to the text's
 * measured height, or to zero when the text is blank.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Common.MVVM.Helper;
using Microsoft.Xaml.Behaviors;

namespace Luminar5.UI.Behaviors;

public class AnimatedGridHeightBehavior : Behavior<Grid>
{
    private TextBlock? _textBlock;
    private DoubleAnimation? _heightAnimation;

    protected override void OnAttached()
    {
        base.OnAttached();

        AssociatedObject.Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        _textBlock = UIHelper.FindChild(AssociatedObject, "ErrorTextBlock") as TextBlock;

        if (_textBlock is not null)
        {
            _textBlock.SizeChanged += OnSizeChanged;
        }

        // The animation is built once and reused. Each size change only updates To, and because
        // From is unset, every run starts from the Grid's current animated height.
        _heightAnimation = new DoubleAnimation
        {
            Duration = TimeSpan.FromSeconds(0.25),
            EasingFunction = new CubicEase { EasingMode = EasingMode.EaseInOut },
        };
    }

    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (_textBlock is not null)
        {
            double height = 0;

            // Empty or whitespace-only text leaves height at 0, so the Grid animates closed.
            if (!string.IsNullOrEmpty(_textBlock.Text) &&
                !string.IsNullOrWhiteSpace(_textBlock.Text))
            {
                // Measuring at the block's current width with unbounded height gives the height
                // the wrapped text needs, whatever height the Grid currently has.
                _textBlock.Measure(new Size(_textBlock.ActualWidth, double.PositiveInfinity));

                height = _textBlock.DesiredSize.Height;
            }

            _heightAnimation!.To = height;
            AssociatedObject.BeginAnimation(FrameworkElement.HeightProperty, _heightAnimation);
        }
    }

    protected override void OnDetaching()
    {
        base.OnDetaching();

        if (_textBlock is not null)
        {
            _textBlock.SizeChanged -= OnSizeChanged;
        }

        AssociatedObject.Loaded -= OnLoaded;
    }
}
