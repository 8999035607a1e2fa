using Common.Infrastructure.Mediators.Base;

namespace Common.Infrastructure.Mediators.Abstract
{
    /// <summary>
    /// One selection hook per tool; implementations assign them through the protected setters.
    /// </summary>
    public abstract class ToolsCommandManager
    {
        public abstract CommandMediator Brush { get; protected set; }
        public abstract CommandMediator Crop { get; protected set; }

        public abstract CommandMediator Move { get; protected set; }
        public abstract CommandMediator Gradient { get; protected set; }

        public abstract CommandMediator Radial { get; protected set; }

        public abstract CommandMediator CloneNStamp { get; protected set; }
        public abstract CommandMediator Erase { get; protected set; }

        public abstract CommandMediator Transform { get; protected set; }

        public abstract CommandMediator ColorPicker { get; protected set; }

        /// <summary>
        /// Toggles the clipping display rather than selecting a tool.
        /// </summary>
        public abstract CommandMediator ShowHideClipping { get; protected set; }

        /// <summary>
        /// The generative erase, swap and expand tools' actions, which the top toolbar sets.
        /// </summary>
        public CommandMediator GenErase { get; } = new CommandMediator();
        public CommandMediator GenSwap { get; } = new CommandMediator();
        public CommandMediator GenExpand { get; } = new CommandMediator();

        /// <summary>
        /// Ending the crop and choosing the AI mask, which 035's tools command manager sets.
        /// </summary>
        public CommandMediator FinishCrop { get; } = new CommandMediator();
        public CommandMediator AiMasking { get; } = new CommandMediator();

    }
}
