/*
 * Base for image texture panels: subclasses assign the item collection and the filtering view
 * model, and this class forwards selection, reset, preload and model updates to them, with null
 * checks so calls are no-ops until they are set. It shows the selected texture's rectangular
 * preview, or a default image packaged in the assembly, and rebuilds the texture list and
 * categories each time the drop-down opens.
 */
using Luminar.Filters.Interfaces;
using Luminar4.Filters.Models.Textures;
using Prism.Commands;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using System;
using Luminar4.Filters.Interfaces;
using Common.Infrastructure.MenuItems;

namespace Luminar4.Filters.ViewModels.Textures
{
    public abstract class BaseImageTexturesViewModel : TexturesViewModel
    {
        /// <summary>
        /// Pack URI base for resources compiled into this assembly; DefaultTextureBitmapName is
        /// appended to it.
        /// </summary>
        private static string _pathToResources = "pack://application:,,,/Luminar4.Filters;component/Resources/";
        private BitmapSource _selectedTextureBitmap;
        private DelegateCommand _dropDownOpenCommand;

        protected abstract string DefaultTextureBitmapName { get; }
        
        private string DefaultTextureBitmapPath => _pathToResources + DefaultTextureBitmapName;

        protected BitmapImage DefaultTextureBitmap { get; }

        public BaseTextureItemsCollectionViewModel TextureItemsCollection { get; protected set; }

        protected BaseTextureFilteringViewModel TextureFilteringViewModel { get; set; }

        public ObservableCollection<Luminar4.Filters.Interfaces.IPopupItem> PopupItems { get; protected set; }

        public override DelegateCommand DropDownOpenCommand =>
            _dropDownOpenCommand ?? (_dropDownOpenCommand = new DelegateCommand(OnDropDownOpen));

        /// <summary>
        /// Reference comparison: true whenever the shown bitmap is any instance other than the
        /// default one.
        /// </summary>
        public override bool IsTextureObjectSelected => SelectedTextureBitmap != DefaultTextureBitmap;

        public BitmapSource SelectedTextureBitmap
        {
            get => _selectedTextureBitmap;
            set
            {
                SetProperty(ref _selectedTextureBitmap, value);
                // Extra notification because IsTextureObjectSelected is derived from this
                // property.
                RaisePropertyChanged(nameof(IsTextureObjectSelected));
            }
        }

        protected BaseImageTexturesViewModel(ITexturesModel model) : base(model)
        {
            // Reads an abstract property from the base constructor, so the override runs before
            // the subclass constructor body and must not rely on subclass fields; an empty name
            // leaves DefaultTextureBitmap null.
            if (!string.IsNullOrEmpty(DefaultTextureBitmapName))
            {
                DefaultTextureBitmap = new BitmapImage(new Uri(DefaultTextureBitmapPath, UriKind.Absolute));
            }
        }

        protected override ObservableCollection<Common.Infrastructure.MenuItems.ICommonMenuItem> GetMenuItems()
        {
            return new ObservableCollection<Common.Infrastructure.MenuItems.ICommonMenuItem>();
        }

        protected override void UpdateSelection(string textureName)
        {
            TextureItemsCollection?.UpdateSelection(textureName);
        }

        protected override void ResetSelections()
        {
            TextureItemsCollection?.Reset();
            TextureFilteringViewModel?.ResetSelectedCategory();
        }

        /// <summary>
        /// Falls back to the default image when nothing is selected or the selected item has no
        /// preview.
        /// </summary>
        protected virtual void OnSelectedTextureChanged()
        {
            var selectedTexturePreview = TextureItemsCollection.SelectedImageTexture?.TextureSelectedPreview;
            SelectedTextureBitmap = selectedTexturePreview ?? DefaultTextureBitmap;
        }

        public override void PreloadThumbnails()
        {
            TextureItemsCollection?.PreloadThumbnails();
        }

        public override void UpdateModel()
        {
            TextureItemsCollection?.UpdateModel();
        }

        private void OnDropDownOpen()
        {
            InitializeItems();
        }

        /// <summary>
        /// Default textures are loaded first; when TryUpdateCustomTextures returns true the filter
        /// menu is rebuilt from scratch, otherwise it is rebuilt only if the set of categories
        /// differs.
        /// </summary>
        private void InitializeItems()
        {
            TextureItemsCollection.InitializeDefaultTextures();

            if (TextureItemsCollection.TryUpdateCustomTextures())
            {
                TextureFilteringViewModel.ResetFilteringItems();
            }
            else
            {
                TextureFilteringViewModel.UpdateTextureCategories();
            }
        }
    }
}
