/*
 * Library item that holds an image model, a path and a preview, which can be supplied either as a
 * finished image or as a factory that runs on first read.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Extensions;
using Common.MVVM;
using Common.Web.Extensions;
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Models;
using System;
using System.Windows.Media;

namespace Luminar5.UI.ViewModels.RightPanel.Library
{
    public class ExtensionItemViewModel : ObservableItem, IExtensionItem
    {
        private Lazy<ImageSource> _lazyPreview;

        public string ImagePath { get; set; }

        public ImageSource Preview
        {
            get => _lazyPreview.Value;
            // Each set wraps the given image in a new Lazy, so every set raises a change
            // notification, even for the same image.
            set => SetProperty(ref _lazyPreview, new Lazy<ImageSource>(value));
        }

        public IDAMImageModel ImageModel { get; set; }

        public void SetDeferredPreview(Func<ImageSource> previewPathFunction)
        {
            // Thread-safe Lazy: the factory runs only once, on the first Preview read, and no
            // change notification is raised here.
            _lazyPreview = new Lazy<ImageSource>(previewPathFunction, true);
        }
    }
}
