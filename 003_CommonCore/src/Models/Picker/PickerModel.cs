using System;
using Common.Core.Interfaces;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Enums;
using Common.Infrastructure.ImageProcessing;
using Common.Infrastructure.Logics;

namespace Common.Core.Models.Picker
{
    /// <summary>
    /// Reads the colour under the colour picker from the current layer of the image composer.
    /// </summary>
    public class PickerModel
    {
        private readonly IRenderManager _renderManager;
        private readonly IImageComposerStorage _composerStorage;

        /// <summary>
        /// Raised with the point of the image picked with the eyedropper.
        /// </summary>
        public event Action<IntPoint> ColorPickerValueChanged;

        /// <summary>
        /// Raised when the eyedropper is asked for (its shortcut).
        /// </summary>
        public event Action ShowPickerExecuted;

        public PickerModel(IRenderManager renderManager, IImageComposerStorage composerStorage)
        {
            _renderManager = renderManager;
            _composerStorage = composerStorage;
        }

        /// <summary>
        /// The colour at a point of the image control, taken back through flip and rotation to the
        /// stored image; not valid with no image or layer, or off the layer.
        /// </summary>
        public SelectedPixel GetColor(System.Windows.Point position)
        {
            var composer = _composerStorage.CurrentImageComposer;
            var imageState = _renderManager.ImageState;
            if (composer?.CurrentLayer is null || imageState is null)
                return new SelectedPixel();

            var pixel = imageState.GetFlipRotatePixel(imageState.GetImagePointInPixel(position));
            return composer.GetColorForPickedPoint(composer.CurrentLayer.Id, pixel);
        }

        /// <summary>
        /// Opens the eyedropper, or closes it back to the module shown before.
        /// </summary>
        public void ToggleShowPicker()
        {
            var navigationManager = NavigationManager.Instance;
            if (navigationManager.IsCurrentModule(NavigationToViewEnum.EyedropperToolButton))
            {
                navigationManager.NavigateToModule(navigationManager.GetPreviousModule());
            }
            else
            {
                navigationManager.NavigateToModule(NavigationToViewEnum.EyedropperToolButton);
            }
        }
    }
}
