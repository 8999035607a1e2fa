using Common.Infrastructure.Mediators.Base;

namespace Common.Infrastructure.Mediators.CommandManagers
{
    /// <summary>
    /// The gallery's command hooks: the edits copied from the selected image, pasted or synced onto
    /// the selected images, and reset.
    /// </summary>
    public class GalleryCommandManager
    {
        public CommandMediator CopyAdjustment { get; } = new CommandMediator();
        public CommandMediator PasteAdjustment { get; } = new CommandMediator();
        public CommandMediator SyncAdjustment { get; } = new CommandMediator();
        public CommandMediator ResetAdjustment { get; } = new CommandMediator();
    }
}
