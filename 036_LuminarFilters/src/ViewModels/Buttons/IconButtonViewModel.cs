/*
 * Toggle button that also exposes icon data and size, read on each access from the
 * IconToggleButtonModel it was built with, which also serves as the effect model passed to the
 * base.
 */
using Luminar.Filters.Consts;
using Luminar.Filters.Models.Effects;

namespace Luminar.Filters.ViewModels.Buttons
{
    /// <exclude />
    public class IconButtonViewModel : ToggleButtonViewModel
    {
        private readonly IconToggleButtonModel _iconToggleButtonModel;
        
        /// <exclude />
        public string IconData => _iconToggleButtonModel.IconData;

        /// <exclude />
        public double IconWidth => _iconToggleButtonModel.IconWidth;

        /// <exclude />
        public double IconHeight => _iconToggleButtonModel.IconHeight;

        /// <exclude />
        public IconButtonViewModel(IconToggleButtonModel effectModel) : base(effectModel)
        {
            _iconToggleButtonModel = effectModel;
        }
    }
}
