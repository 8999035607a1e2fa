/*
 * Groups overlay tiles under a pack title and turns a tile click into one of two actions through
 * the category model: adding that overlay to the image, or opening the shop, depending on whether
 * the tile is enabled.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Common.Infrastructure.Extensions;
using Common.MVVM;
using Luminar5.Core.Overlays.Models;
using Luminar5.UI.ViewModels.RightPanel.Overlays.Base;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays
{
    /// <summary>
    /// View model for overlay pack.
    /// </summary>
    public class OverlayPackViewModel : ObservableItem
    {
        private readonly IOverlayCategoryModel _categoryModel;
        /// <summary>
        /// Built on first read of OverlaySelectedCommand and then reused, so every binding shares
        /// one command instance.
        /// </summary>
        private ICommand? _overlaySelectedCommand;
        
        /// <summary>
        /// Overlay pack title.
        /// </summary>
        public string Title { get; set; }
        
        /// <summary>
        /// Overlays in pack.
        /// </summary>
        public ObservableCollection<BaseOverlayViewModel> Children { get; set; }
        
        /// <summary>
        /// Overlay click command.
        /// </summary>
        public ICommand OverlaySelectedCommand => _overlaySelectedCommand 
            ??= new DelegateCommand<BaseOverlayViewModel>(AddToImage);
        
        /// <inheritdoc />
        public OverlayPackViewModel(string title, IEnumerable<BaseOverlayViewModel> children, IOverlayCategoryModel categoryModel)
        {
            _categoryModel = categoryModel;
            Title = title;
            Children = children.ToObservableCollection();
        }

        private void AddToImage(BaseOverlayViewModel? overlayModel)
        {
            // A null parameter and a disabled tile both fall to the shop branch; only an enabled
            // tile adds its overlay model to the image.
            if (overlayModel != null && overlayModel.IsEnable)
            {
                _categoryModel.AddOverlayToImage(overlayModel?.OverlayModel);
            }
            else
            {
                _categoryModel.GoToShop();
            }
        }
    }
}
