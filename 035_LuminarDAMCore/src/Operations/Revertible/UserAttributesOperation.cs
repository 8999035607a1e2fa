using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Operations;
using Luminar.DAM.Core.DataModels;
using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.Core.Operations.Revertible
{
    /// <summary>
    /// Gives images their user attributes (rating, flag, label, trash) as one step: the images'
    /// former attributes undo it.
    /// </summary>
    public class UserAttributesOperation : RevertibleOperation<DBImagesAttributesDTO, IDBManager>
    {
        protected override async Task<IMemento> ExecuteOperationAsync(IStatefullObject<DBImagesAttributesDTO> target, IMemento<DBImagesAttributesDTO> memento, IDBManager manager)
        {
            return await target.SetStateAsync(memento).ConfigureAwait(false);
        }
    }
}
