using System;

namespace Luminar.DAM.Core.Interfaces.Tutorial
{
    /// <summary>
    /// Represents step for run a function
    /// </summary>
    public interface IElementStep
    {
        /// <summary>
        /// Occurs when step was executed
        /// </summary>
        public event Action StepExecuted;

        /// <summary>
        /// Subscribe step to
        /// </summary>
        void HookElement();

        /// <summary>
        /// Unsubscribe step
        /// </summary>
        void UnHookElement();
        
        /// <summary>
        /// Navigate to needed function view
        /// </summary>
        void NavigateTo();
    }
}
