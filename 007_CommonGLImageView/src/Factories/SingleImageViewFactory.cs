using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.GLImageView.ViewModels;
using Common.Infrastructure.ApplicationEnvironment;

namespace Common.GLImageView.Factories
{
    /// <summary>
    /// Makes the editor's image view once, with its view model, and gives the same view after.
    /// </summary>
    public class SingleImageViewFactory : ISingleImageViewFactory
    {
        private readonly IRenderManager _renderManager;
        private readonly IDispatcher _dispatcher;
        private Views.GLImageView _imageView;

        public SingleImageViewFactory(IRenderManager renderManager, IDispatcher dispatcher)
        {
            _renderManager = renderManager;
            _dispatcher = dispatcher;
        }

        public IImageView GetSingleImageView()
        {
            return _imageView ??= new Views.GLImageView(_renderManager, new GLImageViewModel(_renderManager, _dispatcher));
        }
    }
}
