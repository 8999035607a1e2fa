/*
 * Holds a settable flag recording whether the database was updated this session.
 */
using Common.Infrastructure.Interfaces;

namespace Luminar.DAM.Core.Managers
{
    public class DBUpdateTracker : IDBUpdateTracker
    {
        public bool DBUpdatedInCurrentSession { get; set; }
    }
}
