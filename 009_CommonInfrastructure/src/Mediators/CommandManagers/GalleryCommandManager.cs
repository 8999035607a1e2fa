using Common.Infrastructure.Mediators.Base;

namespace Common.Infrastructure.Mediators.CommandManagers
{
    /// <summary>
    /// The gallery's command hooks: the edits copied from the selected image, pasted or synced onto
    /// the selected images, and reset; switching between the grid and the single image, moving the selection to the
    /// image before, after, above or below, and selecting all or none.
    /// </summary>
    public class GalleryCommandManager
    {
        public CommandMediator CopyAdjustment { get; } = new CommandMediator();
        public CommandMediator PasteAdjustment { get; } = new CommandMediator();
        public CommandMediator SyncAdjustment { get; } = new CommandMediator();
        public CommandMediator ResetAdjustment { get; } = new CommandMediator();
        public CommandMediator ResetEdits => ResetAdjustment;
        public CommandMediator SwitchView { get; } = new CommandMediator();
        public CommandMediator NavigateToGalleryView { get; } = new CommandMediator();
        public CommandMediator NavigateToSingleImageView { get; } = new CommandMediator();
        public CommandMediator NavigateToGenSwapView { get; } = new CommandMediator();
        public CommandMediator NavigateToGenXpandView { get; } = new CommandMediator();
        public CommandMediator NavigateToPreviousImage { get; } = new CommandMediator();
        public CommandMediator NavigateToNextImage { get; } = new CommandMediator();
        public CommandMediator NavigateToUpperImage { get; } = new CommandMediator();
        public CommandMediator NavigateToLowerImage { get; } = new CommandMediator();
        public CommandMediator SelectAll { get; } = new CommandMediator();
        public CommandMediator DeselectAll { get; } = new CommandMediator();
        public CommandMediator NavigateToGenEraseView { get; } = new CommandMediator();
        public CommandMediator ZoomIn { get; } = new CommandMediator();
        public CommandMediator ZoomOut { get; } = new CommandMediator();
    }
}
