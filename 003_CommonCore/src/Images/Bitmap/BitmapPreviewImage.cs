/*
 * Wraps a BitmapFrame for preview use. GetBytes encodes it as JPEG, and UniformImage wraps it in a
 * control. UpdateColorContextAsync converts the frame on the task manager to the monitor's colour
 * context, then swaps Source on the dispatcher. Dispose only drops the frame and sets IsDisposed,
 * after which the members return null or false.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Common.Core.Interfaces;
using Common.Core.Models.Image;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Images;
using Common.Native.Models;

namespace Common.Core.Images.Bitmap
{
    /// <summary>
    /// A preview held as a decoded frame; its colour conversion runs on the task manager.
    /// </summary>
    public class BitmapPreviewImage : IPreviewImage
    {
        private readonly ITaskManager _taskManager;
        private readonly IDispatcher _dispatcher;

        public BitmapFrame Source { get; private set; }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// A new BitmapImageControl is made on every read.
        /// </summary>
        public IImageControl UniformImage => Source == null || IsDisposed ? null : new BitmapImageControl(Source);

        /// <summary>
        /// The same picture: the view that shows it fills its cell.
        /// </summary>
        public IImageControl UniformToFillImage => UniformImage;

        public BitmapPreviewImage(BitmapFrame source, ITaskManager taskManager, IDispatcher dispatcher)
        {
            Source = source;
            _taskManager = taskManager;
            _dispatcher = dispatcher;
        }

        public byte[] GetBytes()
        {
            if (Source == null || IsDisposed)
            {
                return null;
            }

            var encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(Source);
            using var stream = new MemoryStream();
            encoder.Save(stream);
            return stream.ToArray();
        }

        public async Task<bool> UpdateColorContextAsync()
        {
            // Source is read once into a local, so a swap during the awaits does not change which
            // frame is converted.
            var source = Source;
            var context = source?.ColorContexts?.FirstOrDefault();
            // Nothing is done when either side has no colour context or the two compare equal.
            if (source == null || IsDisposed || context == null || MonitorInfo.ColorContext == null || context == MonitorInfo.ColorContext)
            {
                return false;
            }

            var converted = await _taskManager.ScheduleAsync(() =>
            {
                var frame = new ColorContextConverter().Convert(source);
                // Freezing lets the frame made on the worker thread be used from the UI thread.
                frame?.Freeze();
                return frame;
            });
            // A preview disposed during the conversion discards the result.
            if (converted == null || IsDisposed)
            {
                return false;
            }

            await _dispatcher.InvokeAsync(() => Source = converted);
            return true;
        }

        public void Dispose()
        {
            IsDisposed = true;
            Source = null;
        }
    }
}
