/*
 * Revertible operation for virtual copies. It does no database work itself; each run only flips
 * the memento between its Source and Created states. Each flip builds a new VirtualCopyMemento
 * that shares the same source and created-copy lists.
 */
using Common.Core.Enums;
using Common.Core.Interfaces;
using Common.Core.Operations;
using Luminar.DAM.Core.Interfaces;
using Luminar.DAM.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Luminar.DAM.Core.Operations.Revertible
{
    public class VirtualCopyOperation : RevertibleOperation<List<IDAMImageModel>, IDBManager>
    {
        public override OperationType OperationType => OperationType.Create;
        protected override Task<IMemento> ExecuteOperationAsync(IStatefullObject<List<IDAMImageModel>> target, IMemento<List<IDAMImageModel>> memento, IDBManager manager)
        {
            // Any other memento type is passed through unchanged.
            if (memento is VirtualCopyMemento virtualCopyMemento)
            {
                switch (virtualCopyMemento.State)
                {
                    // Source becomes Created. If CreatedCopies is still null, GetData on the new
                    // memento falls back to the source images.
                    case VirtualCopyState.Source:
                        return Task.FromResult((IMemento) new VirtualCopyMemento(virtualCopyMemento.SourceImages)
                        {
                            CreatedCopies = virtualCopyMemento.CreatedCopies,
                            State = VirtualCopyState.Created
                        });

                    case VirtualCopyState.Created:
                        // The returned memento keeps the sources and carries the created copies
                        // forward so a later redo shows the same copies.
                        return Task.FromResult((IMemento) new VirtualCopyMemento(virtualCopyMemento.SourceImages)
                        {
                            CreatedCopies = virtualCopyMemento.CreatedCopies,
                            State = VirtualCopyState.Source
                        });
                }
            }

            // Reached for non-VirtualCopyMemento inputs and for any State outside the two cases;
            // the task is always already completed.
            return Task.FromResult((IMemento) memento);
        }
    }
}
