using Luminar4.Filters.Interfaces;
using Prism.Commands;

namespace Luminar4.Filters.ViewModels.Textures
{
    /// <summary>
    /// The button under a texture list that offers more textures than the installed ones.
    /// </summary>
    public abstract class BaseDownloadMoreTexturesButtonViewModel : IPopupItem
    {
        private DelegateCommand _downloadMoreTexturesCommand;

        public abstract string Header { get; }

        public DelegateCommand DownloadMoreTexturesCommand => _downloadMoreTexturesCommand ??= new DelegateCommand(DownloadMoreTextures);

        protected abstract void DownloadMoreTextures();
    }
}
