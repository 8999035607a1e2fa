using Common.Core.Interfaces;
using Common.Core.Models.State;
using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.Core.Models
{
    /// <summary>
    /// A generative expand step: setting a state gives the processor that entry's state back and
    /// makes it current; the entry it replaces is returned, to be set again.
    /// </summary>
    public class GenExpandStatefullModel : IStatefullObject<GenExpandHistoryInfo>
    {
        private readonly IGenExpandHistoryManager _historyManager;
        private GenExpandHistoryInfo _historyInfo;

        public GenExpandStatefullModel(GenExpandHistoryInfo historyInfo, IGenExpandHistoryManager historyManager)
        {
            _historyInfo = historyInfo;
            _historyManager = historyManager;
        }

        public IMemento<GenExpandHistoryInfo> SetState(IMemento<GenExpandHistoryInfo> state)
        {
            var replaced = new Memento<GenExpandHistoryInfo>(_historyInfo);
            _historyInfo = state.GetData();

            if (!string.IsNullOrEmpty(_historyInfo.StateId))
                _historyManager.GenExpandProcessor?.RestoreState(_historyInfo.StateId);

            _historyManager.StateChanged(_historyInfo);
            return replaced;
        }
    }
}
