// Stand-in for Microsoft.Xaml.Behaviors (not served by any registry here): a trigger action that
// acts on its target, the object TargetObject names, else the element it is attached to.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public abstract class TargetedTriggerAction<T> : System.Windows.Interactivity.TriggerAction<DependencyObject> where T : class
    {
        public static readonly DependencyProperty TargetObjectProperty = DependencyProperty.Register(
            nameof(TargetObject), typeof(object), typeof(TargetedTriggerAction<T>));

        public object TargetObject
        {
            get => GetValue(TargetObjectProperty);
            set => SetValue(TargetObjectProperty, value);
        }

        protected T Target => (TargetObject ?? AssociatedObject) as T;
    }
}
