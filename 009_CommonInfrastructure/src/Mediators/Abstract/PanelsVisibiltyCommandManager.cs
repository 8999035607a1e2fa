/*
 * Declares the mediators that toggle the application's panels, dialogs and film strip, show each
 * HSL channel and switch the background. Most are abstract properties with a protected setter that
 * a subclass assigns. The four toolbar switches at the end are concrete. The System.Windows.Media
 * import exists for the SolidColorBrush that ChangeBackground carries.
 */
using System.Windows.Media;
using Common.Infrastructure.Mediators.Base;

namespace Common.Infrastructure.Mediators.Abstract
{
    /// <summary>
    /// Mixes abstract and concrete members: a subclass must override every abstract property but
    /// inherits the four Show mediators unchanged.
    /// </summary>
    public abstract class PanelsVisibiltyCommandManager
    {
        /// <summary>
        /// A single mediator for all panels, separate from the per-panel toggles that follow.
        /// </summary>
        public abstract CommandMediator PanelsVisibilityChange { get; protected set; }
        public abstract CommandMediator PresetsPanelVisibilityChange { get; protected set; }
        public abstract CommandMediator RightPanelVisibilityChange { get; protected set; }
        public abstract CommandMediator LeftPanelVisibilityChange { get; protected set; }
        public abstract CommandMediator ImageAttributesPanelVisibilityChange { get; protected set; }
        public abstract CommandMediator InfoPanelVisibilityChange { get; protected set; }
        public abstract CommandMediator EditPanelVisibilityChange { get; protected set; }
        public abstract CommandMediator LibraryPanelVisibilityChange { get; protected set; }
        public abstract CommandMediator FiltersPanelVisibilityChange { get; protected set; }
        public abstract CommandMediator LayersPanelVisibilityChange { get; protected set; }
        public abstract CommandMediator HistogramPanelVisibilityChange { get; protected set; }
        public abstract CommandMediator ImageInfoVisibilityChange { get; protected set; }
        /// <summary>
        /// One mediator per HSL channel.
        /// </summary>
        public abstract CommandMediator HSLSetHueVisible { get; protected set; }
        public abstract CommandMediator HSLSetSaturationVisible { get; protected set; }
        public abstract CommandMediator HSLSetLuminanceVisible { get; protected set; }

        /// <summary>
        /// The only parametric mediator here; it carries a SolidColorBrush.
        /// </summary>
        public abstract ParametricCommandMediator<SolidColorBrush> ChangeBackground { get; protected set; }

        public abstract CommandMediator SearchDialogVisibilityChange { get; protected set; }

        public abstract CommandMediator FilmStripVisibilityChange { get; protected set; }

        public abstract CommandMediator ShowUserPresets { get; protected set; }

        /// <summary>
        /// The top toolbar's switches to the library, edit and presets panels.
        /// </summary>
        public CommandMediator ShowLibrary { get; } = new CommandMediator();
        public CommandMediator ShowEdit { get; } = new CommandMediator();
        public CommandMediator ShowPresets { get; } = new CommandMediator();
        /// <summary>
        /// Like the three above it, this is get-only and initialised per instance, so a subclass
        /// can neither override nor replace it.
        /// </summary>
        public CommandMediator ShowExport { get; } = new CommandMediator();
    }
}
