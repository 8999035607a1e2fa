namespace Luminar.DAM.Core.Interfaces.Managers
{
    /// <summary>
    /// Saver image states for not raw files 
    /// </summary>
    public interface IStateSaver
    {
        /// <summary>
        /// Gets a value indicating whether [service to is need save received state].
        /// </summary>
        /// <value>
        /// <c>true</c> if [service to is need save received state]; otherwise, <c>false</c>.
        /// </value>
        bool IsNeedSaveReceivedState();

        /// <summary>
        /// Checks for finished saving process and initiate new saving process if needed.
        /// </summary>
        void CheckWaitDump();
    }
}
