/*
 * Implements IBindManager with a DocumentUpdated that does nothing for any guid, null included.
 */
using Common.Core.Interfaces;

namespace Luminar.Core.Managers
{
    public class BindManager: IBindManager
    {
        public void DocumentUpdated(string guid = null)
        { }
    }
}
