using System;
using System.IO;
using System.Windows.Media.Imaging;
using Common.MVVM;
using Luminar.DAM.Core.Extensions.Interfaces;
using Prism.Commands;

namespace Luminar.UI.ViewModels.Plugin.Extensions
{
    /// <summary>
    /// One image in the list of an extension (HDR merge, panorama, focus stacking, upscale): its file,
    /// preview and whether it takes part; choosing or leaving it out raises SelectionUpdated.
    /// </summary>
    public class ExtensionItemViewModelBase : ObservableItem, IExtensionItemBase
    {
        private string _imagePath;
        private BitmapSource _preview;
        private bool _isSelected;
        private DelegateCommand _updateSelectionCommand;

        public event Action SelectionUpdated;

        public string ImagePath
        {
            get => _imagePath;
            set
            {
                SetProperty(ref _imagePath, value);
                RaisePropertyChanged(nameof(ImageName));
            }
        }

        public BitmapSource Preview
        {
            get => _preview;
            set => SetProperty(ref _preview, value);
        }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// The file name shown under the preview.
        /// </summary>
        public virtual string ImageName => Path.GetFileName(ImagePath);

        public virtual string Header => string.Empty;

        public virtual string Description => string.Empty;

        /// <summary>
        /// Run after the item's check box has changed IsSelected.
        /// </summary>
        public DelegateCommand UpdateSelectionCommand => _updateSelectionCommand ??= new DelegateCommand(() => SelectionUpdated?.Invoke());
    }
}
