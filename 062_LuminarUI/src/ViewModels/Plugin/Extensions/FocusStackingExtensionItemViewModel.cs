/*
 * Item view model for one focus-stacking image that adds a numeric `Index`, set 1-based by its
 * owner, and shows that number as its `Description`.
 */
using Luminar.DAM.Core.Extensions.Interfaces;
using Luminar.DAM.Core.Extensions.Modules;

namespace Luminar.UI.ViewModels.Plugin.Extensions
{
    public class FocusStackingExtensionItemViewModel : ExtensionItemViewModelBase, IFocusStackingExtensionItem
    {
        private int _index;
        public int Index
        {
            get => _index;
            set => SetProperty(ref _index, value);
        }
        public override string Description => Index.ToString();
        public FocusStackingExtensionItemViewModel() : base()
        {
        }
    }
}
