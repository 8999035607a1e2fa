/*
 * Declares each view command as an abstract property with a public getter and a protected setter,
 * so any code can read a mediator but only a subclass chooses or replaces it. The Generative
 * properties are separate from their main counterparts, so fit, 100 percent, zoom and quick
 * compare can each hold a different mediator for the generative view.
 */
using Common.Infrastructure.Mediators.Base;

namespace Common.Infrastructure.Mediators.Abstract
{
    /// <summary>
    /// The image view (compare, zoom, full screen) command hooks; implementations assign them through the protected setters.
    /// </summary>
    public abstract class ContentCommandManager
    {
        public abstract CommandMediator Compare { get; protected set; }
        public abstract CommandMediator QuickCompare { get; protected set; }
        public abstract CommandMediator SplitCompare { get; protected set; }
        public abstract CommandMediator ZoomIn { get; protected set; }
        public abstract CommandMediator ZoomOut { get; protected set; }
        public abstract CommandMediator FullScreen { get; protected set; }
        public abstract CommandMediator FitToScreen { get; protected set; }
        public abstract CommandMediator Zoom100 { get; protected set; }
        public abstract CommandMediator ChangeZoomMode { get; protected set; }
        public abstract CommandMediator GenerativeFitToScreen { get; protected set; }
        public abstract CommandMediator GenerativeZoom100 { get; protected set; }
        public abstract CommandMediator GenerativeZoomIn { get; protected set; }
        public abstract CommandMediator GenerativeZoomOut { get; protected set; }
        public abstract CommandMediator GenerativeQuickCompare { get; protected set; }
    }
}
