using Common.Infrastructure.Mediators.Base;

namespace Common.Infrastructure.Mediators.Abstract
{
    /// <summary>
    /// The file command hooks; implementations assign them through the protected setters.
    /// </summary>
    public abstract class FilesCommandManager
    {
        public abstract CommandMediator Export { get; protected set; }
        public abstract CommandMediator ExportToPlugin { get; protected set; }
        public abstract CommandMediator Open { get; protected set; }
        public abstract CommandMediator Print { get; protected set; }
        public abstract CommandMediator Save { get; protected set; }
        public abstract CommandMediator SaveAsync { get; protected set; }
        public abstract CommandMediator Close { get; protected set; }

        /// <summary>
        /// Signs the user out; the account manager handles it.
        /// </summary>
        public CommandMediator AccountSignOut { get; } = new CommandMediator();

        /// <summary>
        /// Share the image by e-mail and to SmugMug; the share models handle these.
        /// </summary>
        public CommandMediator Email { get; } = new CommandMediator();
        public CommandMediator SmugMug { get; } = new CommandMediator();

        /// <summary>
        /// Export again with the previous export's settings, and the quick exports of a fixed
        /// format and quality; whoever runs the export handles these.
        /// </summary>
        public CommandMediator ExportWithPreviousParameters { get; } = new CommandMediator();
        public CommandMediator ExportJPEG100 { get; } = new CommandMediator();
        public CommandMediator ExportJPEG80 { get; } = new CommandMediator();
        public CommandMediator ExportTIFF16 { get; } = new CommandMediator();
        public CommandMediator ExportTIFF8 { get; } = new CommandMediator();

        /// <summary>
        /// Show the workspaces' and the presets' folders; whoever keeps them handles these.
        /// </summary>
        public CommandMediator OpenWorkspacesFolder { get; } = new CommandMediator();
        public CommandMediator OpenPresetsFolder { get; } = new CommandMediator();
    }
}
