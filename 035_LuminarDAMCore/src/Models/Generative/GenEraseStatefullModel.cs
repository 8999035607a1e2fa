using Common.Core.Interfaces;
using Common.Core.Models.State;
using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.Core.Models
{
    /// <summary>
    /// A generative erase step: setting a state gives the processor that entry's mask and state back
    /// and makes it current; the entry it replaces is returned, to be set again.
    /// </summary>
    public class GenEraseStatefullModel : IStatefullObject<GenEraseHistoryInfo>
    {
        private readonly IGenEraseHistoryManager _historyManager;
        private GenEraseHistoryInfo _historyInfo;

        public GenEraseStatefullModel(GenEraseHistoryInfo historyInfo, IGenEraseHistoryManager historyManager)
        {
            _historyInfo = historyInfo;
            _historyManager = historyManager;
        }

        public IMemento<GenEraseHistoryInfo> SetState(IMemento<GenEraseHistoryInfo> state)
        {
            var replaced = new Memento<GenEraseHistoryInfo>(_historyInfo);
            _historyInfo = state.GetData();

            var processor = _historyManager.GenEraseProcessor;
            if (!string.IsNullOrEmpty(_historyInfo.MaskId))
                processor?.RestoreMask(_historyInfo.MaskId);
            if (!string.IsNullOrEmpty(_historyInfo.StateId))
                processor?.RestoreState(_historyInfo.StateId);

            _historyManager.StateChanged(_historyInfo);
            return replaced;
        }
    }
}
