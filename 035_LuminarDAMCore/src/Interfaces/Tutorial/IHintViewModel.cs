namespace Luminar.DAM.Core.Interfaces.Tutorial
{
    /// <summary>
    /// Represents a tutorial hint
    /// </summary>
    public interface IHintViewModel
    {
        /// <summary>
        /// Hint name
        /// </summary>
        string Name
        {
            // Identifies the hint. Keep it stable, because the scenario's Hints collection holds
            // hints by this name.
            get;
        }

        /// <summary>
        /// Gets the help information.
        /// </summary>
        /// <value>
        /// The help information.
        /// </value>
        string HelpInfo
        {
            get;
        }

        /// <summary>
        /// Determines whether this instance is executed.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is executed; otherwise, <c>false</c>.
        /// </returns>
        bool IsExecuted
        {
            // Settable from outside so that a step can mark the hint done. It is the only writable
            // member of the hint.
            get; set;
        }

        /// <summary>
        /// Determines whether this instance is visible.
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </returns>
        bool IsVisible
        {
            // Read-only here. Visibility is worked out by the implementation, not set by callers.
            get;
        }

        /// <summary>
        /// Gets the position left.
        /// </summary>
        /// <value>
        /// The position left.
        /// </value>
        double PositionLeft
        {
            // Screen placement values. They are only meaningful after CalculatePosition has run
            // for the current layout.
            get;
        }

        /// <summary>
        /// Gets the position top.
        /// </summary>
        /// <value>
        /// The position top.
        /// </value>
        double PositionTop
        {
            // Reads together with PositionLeft. Both come from the same CalculatePosition call, so
            // read them as a pair.
            get;
        }

        /// <summary>
        /// step to executed
        /// </summary>
        IElementStep ElementStep
        {
            // The step whose StepExecuted event reports that the user has done what this hint
            // asks.
            get;
        }

        /// <summary>
        /// Calculates the position.
        /// </summary>
        void CalculatePosition();

        /// <summary>
        /// Sets the use compact size.
        /// </summary>
        /// <param name="isOverlapping">if set to <c>true</c> [is overlapping].</param>
        void SetUseCompactSize(bool isOverlapping);
    }
}
