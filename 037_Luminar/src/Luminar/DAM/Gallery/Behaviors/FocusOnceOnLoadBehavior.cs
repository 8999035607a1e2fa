/*
 * Focuses the attached element once, on the first Loaded event where Condition is true. The Focus
 * call is queued on the dispatcher at Input priority rather than made inside the handler. After
 * that, _hasFocused stops later Loaded events from focusing again. If Condition is false at a
 * load, nothing is recorded, so a later load can still focus.
 */
using Microsoft.Xaml.Behaviors;
using System.Windows;
using System.Windows.Threading;

namespace Luminar.DAM.Gallery.Behaviors
{
    public class FocusOnceOnLoadBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Read only when Loaded fires; changing it afterwards does not focus the element by
        /// itself.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty = DependencyProperty.Register(nameof(Condition),
            typeof(bool), typeof(FocusOnceOnLoadBehavior), new PropertyMetadata(false));

        private bool _hasFocused;
        public bool Condition
        {
            get => (bool)GetValue(ConditionProperty);
            set => SetValue(ConditionProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += OnLoaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_hasFocused)
            {
                return;
            }

            if (Condition && AssociatedObject is { } element)
            {
                element.Dispatcher.BeginInvoke(DispatcherPriority.Input, () =>
                {
                    element.Focus();
                });

                // The flag is set when the focus call is queued, not after Focus has run.
                _hasFocused = true;
            }
        }
    }
}
