// Stand-in for Microsoft.Xaml.Behaviors (not served by any registry here): the behaviours of one element;
// a behaviour added is attached to that element, one removed is detached.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly List<Behavior> _attached = new List<Behavior>();

        internal BehaviorCollection()
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (_, _) => Sync();
        }

        public DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// Attaching to a second element without Detach only replaces AssociatedObject here, so
        /// behaviours already attached stay on the first element. The library's collection throws
        /// in that case.
        /// </summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            Sync();
        }

        public void Detach()
        {
            foreach (var behavior in _attached)
            {
                behavior.Detach();
            }

            _attached.Clear();
            AssociatedObject = null;
        }

        protected override Freezable CreateInstanceCore() => new BehaviorCollection();

        private void Sync()
        {
            if (AssociatedObject == null)
            {
                return;
            }

            foreach (var removed in _attached.Except(this).ToList())
            {
                removed.Detach();
                _attached.Remove(removed);
            }

            foreach (var added in this.Except(_attached).ToList())
            {
                added.Attach(AssociatedObject);
                _attached.Add(added);
            }
        }
    }
}
