using System;
using Common.MVVM;

namespace Common.UI.ViewModels.BrushSettings
{
    /// <summary>
    /// Base of the mask tools' settings panels: whether the mask is shown over the image, from the
    /// tool's opening until it is left.
    /// </summary>
    public abstract class BaseBrushSettingsViewModel : ObservableItem
    {
        private bool _isMaskVisible;

        /// <summary>
        /// The model is the tool's brush model (Common.Core's IBrushModel, which this assembly
        /// can't name: Common.Core references it).
        /// </summary>
        protected BaseBrushSettingsViewModel(object model)
        {
            Model = model;
        }

        public event Action<bool> MaskVisibilityChanged;

        protected object Model { get; }

        /// <summary>
        /// The owner hears of a change first, then the mask is drawn again.
        /// </summary>
        public bool IsMaskVisible
        {
            get => _isMaskVisible;
            set
            {
                if (_isMaskVisible == value)
                    return;

                _isMaskVisible = value;
                MaskVisibilityChanged?.Invoke(value);
                RedrawMask();
                RaisePropertyChanged(nameof(IsMaskVisible));
            }
        }

        /// <summary>
        /// Brings the panel in line with the tool it now serves: its mask shown or not.
        /// </summary>
        public void SetSettings(bool isMaskVisible)
        {
            IsMaskVisible = isMaskVisible;
        }

        public virtual void OnNavigateTo()
        {
        }

        /// <summary>
        /// The mask is hidden on leaving, so the next tool starts without it.
        /// </summary>
        public virtual void OnNavigateFrom()
        {
            IsMaskVisible = false;
        }

        public virtual void RedrawMask()
        {
        }
    }
}
