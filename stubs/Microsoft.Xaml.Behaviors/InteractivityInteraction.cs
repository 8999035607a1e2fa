// Stand-in for System.Windows.Interactivity's Interaction (the older namespace of the XAML
// behaviours library): an element's behaviours are the ones Microsoft.Xaml.Behaviors keeps.
namespace System.Windows.Interactivity
{
    public static class Interaction
    {
        public static Microsoft.Xaml.Behaviors.BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            return Microsoft.Xaml.Behaviors.Interaction.GetBehaviors(obj);
        }
    }
}
