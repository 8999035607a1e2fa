using System;
using System.Threading.Tasks;

namespace Common.Infrastructure.Images
{
    /// <summary>
    /// An image control that is loaded on first request; later requests get the same load.
    /// </summary>
    public class LazyImageControl
    {
        private readonly Lazy<Task<IImageControl>> _image;

        public LazyImageControl(Func<Task<IImageControl>> load)
        {
            _image = new Lazy<Task<IImageControl>>(load);
        }

        public Task<IImageControl> GetAsync() => _image.Value;
    }
}
