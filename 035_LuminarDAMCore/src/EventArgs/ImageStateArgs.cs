using DBCoreWinWrapper;

namespace Luminar.DAM.Core.EventArgs
{
    /// <summary>
    /// A history state to make an image's current one, and how to apply it.
    /// </summary>
    public class ImageStateArgs
    {
        public ImageStateArgs(IDBImageStateWrapper state, bool firstOnSetup, bool forceApply, bool callProcess = true, long oldState = 0)
        {
            State = state;
            FirstOnSetup = firstOnSetup;
            ForceApply = forceApply;
            CallProcess = callProcess;
            OldState = oldState;
        }

        public IDBImageStateWrapper State { get; }

        /// <summary>
        /// Whether the state is the first one set when the image is set up.
        /// </summary>
        public bool FirstOnSetup { get; }

        public bool ForceApply { get; }

        /// <summary>
        /// Whether the image is processed with the state.
        /// </summary>
        public bool CallProcess { get; }

        /// <summary>
        /// The id of the state that was current before.
        /// </summary>
        public long OldState { get; }
    }
}
