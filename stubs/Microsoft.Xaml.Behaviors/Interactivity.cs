// Stand-in for System.Windows.Interactivity, the older namespace of the XAML behaviours library
// (not served by any registry here): its behaviours are the same behaviours, and a trigger action
// runs Invoke when its trigger fires.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : Microsoft.Xaml.Behaviors.Behavior<T> where T : DependencyObject
    {
    }

    public abstract class TriggerAction<T> : Animatable where T : DependencyObject
    {
        protected T AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            WritePreamble();
            AssociatedObject = (T)dependencyObject;
            WritePostscript();
        }

        public void Detach()
        {
            WritePreamble();
            AssociatedObject = null;
            WritePostscript();
        }

        protected abstract void Invoke(object parameter);

        protected override Freezable CreateInstanceCore() => (Freezable)Activator.CreateInstance(GetType());
    }
}
