/*
 * Delays a window's close so it can fade out. The first Closing is cancelled and opacity animates
 * to zero over 450 ms. When the fade ends, the window is closed again, and that second close goes
 * through. If starting the animation throws, the close proceeds at once and the error is logged.
 */
using Common.Infrastructure.Logics.Loggers;
using Microsoft.Xaml.Behaviors;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace LuminarNeo.Behaviors
{
    public class SplashClosingBehavior : Behavior<Window>
    {
        private const int AnimationDurationMsc = 450;

        protected override void OnAttached()
        {

            base.OnAttached();
            AssociatedObject.Closing += OnClosing;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Unsubscribing first lets the later Close from OnCloseAnimationCompleted run
            // uncancelled instead of starting another fade.
            AssociatedObject.Closing -= OnClosing;
            e.Cancel = true;

            try
            {
                AssociatedObject.Topmost = true;

                var closeAnimation = new DoubleAnimation(0, TimeSpan.FromMilliseconds(AnimationDurationMsc));
                closeAnimation.Completed += OnCloseAnimationCompleted;
                AssociatedObject.BeginAnimation(UIElement.OpacityProperty, closeAnimation);
            }
            catch (Exception ex)
            {
                e.Cancel = false;
                Log.Error(ex);
            }
        }

        private void OnCloseAnimationCompleted(object sender, EventArgs e)
        {

            // Skips Close once the dispatcher has begun shutting down.
            if (AssociatedObject?.Dispatcher?.HasShutdownStarted != true)
            {
                AssociatedObject.Close();
            }
        }
    }
}
