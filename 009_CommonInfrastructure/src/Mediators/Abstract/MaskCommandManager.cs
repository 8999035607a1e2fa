/*
 * Eight parameterless mediators, each readable by anyone and assignable only by a subclass.
 * ShowMask, HideMask and SwitchMaskVisibility are distinct, so setting visibility and toggling it
 * can hold different mediators.
 */
using Common.Infrastructure.Mediators.Base;

namespace Common.Infrastructure.Mediators.Abstract
{
    /// <summary>
    /// The mask command hooks; implementations assign them through the protected setters.
    /// </summary>
    public abstract class MaskCommandManager
    {
        public abstract CommandMediator ClearMask { get; protected set; }
        public abstract CommandMediator InvertMask { get; protected set; }
        public abstract CommandMediator FillMask { get; protected set; }
        public abstract CommandMediator CopyMask { get; protected set; }
        public abstract CommandMediator PasteMask { get; protected set; }
        public abstract CommandMediator ShowMask { get; protected set; }
        public abstract CommandMediator HideMask { get; protected set; }
        public abstract CommandMediator SwitchMaskVisibility { get; protected set; }
    }
}
