/*
 * Shows preview images in a shared image view while the look view is the active navigation target.
 * On navigating in, it subscribes to the single-preview notifier and loads look-view control
 * settings, so each later preview change is pushed into the image view. On navigating out, it
 * resets those settings, unsubscribes, and starts a new preview request on the view.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Images;
using Common.MVVM;
using Common.PresetsList.Models.Interfaces;

namespace Luminar.UI.ViewModels.Preview
{
    public class PreviewLookImageViewModel : ObservableItem, INavigateAware
    {
        private readonly IDispatcher _dispatcher;
        private readonly ISinglePreviewNotifier _previewNotifier;
        private readonly IControlSettings _controlSettings;
        /// <summary>
        /// Width and Height are read live from the zoom control's size on each access and are not
        /// cached.
        /// </summary>
        public double Width => ImageView.ViewModel.ZoomImageViewModel.ControlSize.Width;
        public double Height => ImageView.ViewModel.ZoomImageViewModel.ControlSize.Height;
        public IImageView ImageView { get; }
        public PreviewLookImageViewModel(IImageView imageView, ISinglePreviewNotifier previewNotifier, IDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            // Built once per instance and reused on every navigation to this view.
            _controlSettings = new ControlSettings { ControlType = NavigationToViewEnum.LookView };
            _previewNotifier = previewNotifier.OrThrowIfNull(nameof(previewNotifier));
            ImageView = imageView;
        }
        public void OnNavigateTo()
        {
            _previewNotifier.PreviewChangedAsync += OnPreviewChangedAsync;
            ImageView.ViewModel.LoadControlSettings(_controlSettings);
        }
        public void OnNavigateFrom()
        {
            ImageView.ViewModel.ResetControlSettings();
            _previewNotifier.PreviewChangedAsync -= OnPreviewChangedAsync;
            // The returned task is not awaited, so navigating away does not wait for it to finish.
            ImageView.ViewModel.SetPreviewAsync().DontAwaitLogError();
        }
        /// <summary>
        /// Runs for each notification while subscribed, and passes the notifier's token straight to
        /// SetPreviewAsync.
        /// </summary>
        private async Task OnPreviewChangedAsync(IImage image, CancellationToken token) =>
            await ImageView.ViewModel.SetPreviewAsync(image, token).FreeContext();
    }
}
