/*
 * Hands out increasing 64-bit ids across threads; after an id of long.MaxValue, the next call
 * returns long.MaxValue again and resets the counter to long.MinValue.
 */
using Common.Core.Interfaces;
using System.Threading;

namespace Common.Core.Processing
{
    public class OpreationIdGenerator : IOpreationIdGenerator
    {
        private long _lastID = long.MinValue;

        public long GetId()
        {
            if (Interlocked.CompareExchange(ref _lastID, long.MinValue, long.MaxValue) == long.MaxValue)
            {
                return long.MaxValue;
            }

            return Interlocked.Increment(ref _lastID);
        }
    }
}
