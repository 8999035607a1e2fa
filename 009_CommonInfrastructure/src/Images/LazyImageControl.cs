using System;
using System.Threading;
using System.Threading.Tasks;

namespace Common.Infrastructure.Images
{
    /// <summary>
    /// An image that is made only when it is first asked for (a template's or a collection's
    /// picture); every later call gets the same image.
    /// </summary>
    public class LazyImageControl
    {
        private readonly Lazy<Task<IImageControl>> _image;

        public LazyImageControl(Func<Task<IImageControl>> createImage)
        {
            _image = new Lazy<Task<IImageControl>>(createImage, LazyThreadSafetyMode.ExecutionAndPublication);
        }

        public Task<IImageControl> GetAsync() => _image.Value;
    }
}
