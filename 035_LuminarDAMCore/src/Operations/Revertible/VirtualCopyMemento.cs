using Common.Core.Interfaces;
using Luminar.DAM.Core.Models;
using System.Collections.Generic;

namespace Luminar.DAM.Core.Operations.Revertible
{
    /// <summary>
    /// Undo/redo snapshot for virtual copy creation: the source images plus any copies made from
    /// them.
    /// </summary>
    public class VirtualCopyMemento : IMemento<List<IDAMImageModel>>, IMemento
    {
        public List<IDAMImageModel> SourceImages { get; }
        public List<IDAMImageModel> CreatedCopies { get; set; }
        public VirtualCopyState State { get; set; }

        public VirtualCopyMemento(List<IDAMImageModel> source)
        {
            SourceImages = source;
        }

        public List<IDAMImageModel> GetData()
        {
            // A Created memento gives its copies once set, else the sources; a Source memento gives
            // the sources and keeps its copies only for a later redo.
            return State == VirtualCopyState.Source ? SourceImages : CreatedCopies ?? SourceImages;
        }

        public void SetData(List<IDAMImageModel> data)
        {
            CreatedCopies = data;
        }

        /// <summary>
        /// The cast throws InvalidCastException unless T is List&lt;IDAMImageModel&gt;.
        /// </summary>
        T IMemento.GetData<T>()
        {
            return (T)(object)GetData();
        }
    }
}
