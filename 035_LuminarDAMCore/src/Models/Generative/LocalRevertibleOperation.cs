using Common.Core.Interfaces;
using Common.Core.Operations;
using Common.Infrastructure.ImageProcessing.Composer;

namespace Luminar.DAM.Core.Models
{
    /// <summary>
    /// A step of a tool's own history: it sets its target's state and gives the state it replaced.
    /// </summary>
    public class LocalRevertibleOperation<T> : RevertibleOperation<T, IImageComposer>
    {
        public LocalRevertibleOperation(IStatefullObject<T> target, IMemento<T> state)
        {
            SetTarget(target);
            SetState(state);
        }

        protected override IMemento ExecuteOperation(IStatefullObject<T> target, IMemento<T> memento, IImageComposer manager)
        {
            return target.SetState(memento);
        }
    }
}
