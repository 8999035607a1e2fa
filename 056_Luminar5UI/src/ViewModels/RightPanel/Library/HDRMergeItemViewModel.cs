/*
 * Represents one image inside an HDR bracket. It carries an exposure value, the image size and
 * file name read from its ImageModel, drag and selection flags, and EXIF data that can be computed
 * only when first read. OnItemMoved raises Moved; the brackets view model queues that call on the
 * dispatcher after a drag regroups the item.
 */
using System;
using MiplWrapper;
using System.Windows;
using Luminar.DAM.Core.Extensions.Interfaces;
using Common.Web.ImageProviders;
using Luminar.DAM.Core.Models;
using Luminar5.UI.Models.Panorama.HDRPanorama;
using Luminar5.UI.ViewModels.RightPanel.Library.HDRMerge;
using Luminar5.UI.ViewModels.RightPanel.Library.HDRMerge.TonemapViewModels;
using Luminar.UI.PanoramaServices.Interfaces;
using Luminar.UI.ViewModels.Previews;

namespace Luminar5.UI.ViewModels.RightPanel.Library
{
    public class HdrMergeItemViewModel : ExtensionItemViewModel, IBracketExtensionItem
    {
        public event EventHandler Moved;

        private Lazy<BatchExifData> _lazyExifData;
        private double _ev;
        private bool _isDragging;

        public double EV
        {
            get => _ev;
            set => SetProperty(ref _ev, value);
        }

        /// <summary>
        /// The setter and SetDeferredExifData each replace the Lazy wrapper, so the last call wins.
        /// The getter returns null until either has run.
        /// </summary>
        public BatchExifData ExifData
        {
            get => _lazyExifData?.Value;
            set => _lazyExifData = new Lazy<BatchExifData>(value);
        }

        public Size ImageSize => new Size(ImageModel.Width, ImageModel.Height);

        public string Name => ImageModel.GetFileName();

        public bool IsDragging
        {
            get => _isDragging;
            set => SetProperty(ref _isDragging, value);
        }

        public bool IsSelected { get; set; }

        public void SetDeferredExifData(Func<BatchExifData> exifDataFunction)
        {
            _lazyExifData = new Lazy<BatchExifData>(exifDataFunction);
        }

        public void OnItemMoved()
        {
            Moved?.Invoke(this, EventArgs.Empty);
        }
    }
}
