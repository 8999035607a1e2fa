using System.Collections.Generic;
using System.Threading;
using Luminar.DAM.Core.Interfaces.Managers;

namespace Luminar5.Core.ImageProcessing
{
    /// <summary>
    /// Counts the state dumps an image composer asked the engine for, in order, with whether each
    /// is to be saved, until the engine's state for each has been received.
    /// </summary>
    internal class DumpCounter : IStateSaver
    {
        private readonly Queue<bool> _pendingDumps = new();
        private readonly ManualResetEventSlim _allReceived = new(true);
        private int _lastId;

        public int AddDumpState(bool isNeedSave)
        {
            lock (_pendingDumps)
            {
                _pendingDumps.Enqueue(isNeedSave);
                _allReceived.Reset();
                return ++_lastId;
            }
        }

        public bool IsNeedSaveReceivedState()
        {
            lock (_pendingDumps)
            {
                return _pendingDumps.Count > 0 && _pendingDumps.Peek();
            }
        }

        public void CheckWaitDump()
        {
            lock (_pendingDumps)
            {
                _pendingDumps.TryDequeue(out _);
                if (_pendingDumps.Count == 0)
                {
                    _allReceived.Set();
                }
            }
        }

        /// <summary>
        /// Blocks until the state of every dump asked for has been received.
        /// </summary>
        public void WaitLastDumpState() => _allReceived.Wait();
    }
}
