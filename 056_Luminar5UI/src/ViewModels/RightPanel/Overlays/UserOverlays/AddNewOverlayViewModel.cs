/*
 * Tile whose command asks the overlays loader to try loading a custom overlay. Dispose is empty;
 * implementing IDisposable lets the tile join a category's IDisposable children.
 */
using System;
using System.Windows.Input;
using Common.MVVM;
using Luminar5.Core.Overlays.Loaders;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.RightPanel.Overlays.UserOverlays
{
    /// <summary>
    /// Button that adds image to the overlays section.
    /// </summary>
    internal class AddNewOverlayViewModel : ObservableItem, IDisposable
    {
        /// <summary>
        /// The only dependency; every command execution goes through it.
        /// </summary>
        private readonly IOverlaysLoader _overlaysLoader;
        
        /// <summary>
        /// Created on first access to AddCommand and reused afterwards.
        /// </summary>
        private DelegateCommand? _addCommand;
        
        /// <inheritdoc />
        public string Name => null;

        /// <summary>
        /// Constructor.
        /// </summary>
        public AddNewOverlayViewModel(IOverlaysLoader overlaysLoader)
        {
            _overlaysLoader = overlaysLoader;
        }

        /// <inheritdoc />
        public ICommand AddCommand => _addCommand ??= new DelegateCommand(OnAddNew);
        
        /// <inheritdoc />
        public void Dispose()
        {
        }

        private void OnAddNew()
        {
            _overlaysLoader.TryLoadCustomOverlay();
        }
    }
}
