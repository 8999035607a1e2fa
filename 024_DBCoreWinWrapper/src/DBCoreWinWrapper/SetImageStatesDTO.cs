using System.Collections.Generic;

namespace DBCoreWinWrapper
{
    /// <summary>
    /// The history states to keep for one image, with the index among them of its current state.
    /// </summary>
    public class SetImageStatesDTO
    {
        public SetImageStatesDTO(IDBImageWrapper image, List<IDBImageStateWrapper> states, int currentStateIndex)
        {
            Image = image;
            States = states;
            CurrentStateIndex = currentStateIndex;
        }

        public IDBImageWrapper Image { get; }

        public List<IDBImageStateWrapper> States { get; }

        public int CurrentStateIndex { get; }
    }
}
