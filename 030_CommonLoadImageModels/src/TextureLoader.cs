/*
 * Loads a texture or an extra image layer from a file into Image, publishing a blocking progress
 * message while the core loader decodes it and a hide event afterwards, and reporting any failure
 * in a message box instead of rethrowing.
 */
using System;
using System.Windows;
using Common.Core.Models.Image;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Logics;
using Common.Localizer.Helpers;
using MiplWrapper;
using Prism.Events;

namespace Common.LoadImage.Models
{
    public class TextureLoader : ITextureLoader
    {
        public IMiplImage Image { get; set; }
        protected readonly IEventAggregator _eventAggregator;
        private Common.Core.Models.Image.ImageLoader _imageLoader;

        public TextureLoader()
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
        }

        public void LoadImage(string pathToFile, System.Threading.CancellationToken cancellationToken, bool isRawDevelopApply, bool isAddImageLayer=false)
        {
            // A new core loader is created on every call and replaces the previous one.
            _imageLoader = new Common.Core.Models.Image.ImageLoader(-1L);
            try
            {
                string message = isAddImageLayer ? "Adding New Image Layer...".Translate() : "Adding Texture...".Translate();
                RaiseShowProgress(message);

                // Image is assigned only if the load returns, so on failure it keeps its earlier
                // value.
                Image = _imageLoader.LoadImage(pathToFile, System.Drawing.Size.Empty, cancellationToken, isRawDevelopApply, false, false, -1L);
            }
            catch (Exception e)
            {
                // This also catches cancellation exceptions from the token, so callers are not
                // told that a load failed or was cancelled.
                MessageBox.Show(e.Message);
            }
            finally
            {
                // Runs after the message box closes, so the progress indicator is cleared on every
                // path.
                RaiseHideProgress();
            }
        }

        private void RaiseShowProgress(string message)
        {
            _eventAggregator.GetEvent<ShowProgress>().Publish(new BlockingProgressInfo(message));
        }

        private void RaiseHideProgress()
        {
            _eventAggregator.GetEvent<HideProgress>().Publish();
        }
    }
}
