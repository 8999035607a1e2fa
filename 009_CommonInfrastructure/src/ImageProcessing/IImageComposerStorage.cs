using System;
using Common.ImageProcessing.Base.Edits;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.ImageProcessing.Composer;

namespace Common.Infrastructure.ImageProcessing
{
    /// <summary>
    /// Holds the image composer of the image being edited; null while no image is open.
    /// </summary>
    public interface IImageComposerStorage
    {
        IImageComposer CurrentImageComposer { get; }

        /// <summary>
        /// Raised with the composer that is now current (null when none is).
        /// </summary>
        event Action<IImageComposer> ComposerChanged;

        /// <summary>
        /// Raised with each render of the current image's visible part.
        /// </summary>
        event Action<RenderImageArgs> ImageZoomDataChanged;

        /// <summary>
        /// Raised with a layer's id when it is shown again or hidden.
        /// </summary>
        event Action<string> LayerEnabled;

        event Action<string> LayerDisabled;

        /// <summary>
        /// Raised with the composer that is being let go.
        /// </summary>
        event Action<IImageComposer> ComposerCleaning;

        /// <summary>
        /// Raised with the histogram of the current image's render.
        /// </summary>
        event Action<IImageHistogram> HistogramChanged;

        /// <summary>
        /// Raised with the current image's new depth mask.
        /// </summary>
        event Action<ICommonImageInfo> DepthMaskChanged;

        /// <summary>
        /// Raised when a composer has loaded its image, with whether the image is raw.
        /// </summary>
        event Action<bool> ComposerInit;

        /// <summary>
        /// Raised when a composer starts to be made for another image.
        /// </summary>
        event Action ComposerLoading;

        event Action ComposerReinit;

        /// <summary>
        /// The current composer saved its edits as a preset.
        /// </summary>
        event Action<PresetInfo> PresetCreated;

        /// <summary>
        /// Raised when a preset starts and finishes being applied, with the guid of the image it is applied to.
        /// </summary>
        event Action<ProcessingStatusEnum, string> PresetApplyingStatusChanged;

        event Action LayerReseted;

        event Action CurrentEditChanged;

        event Action<CurrentLayerChangedEventArgs> CurrentLayerChanged;

        event Action PresetApplied;

        /// <summary>
        /// Raised with the id of an edit the current composer removed or brought back.
        /// </summary>
        event Action<string> EditRemoved;

        event Action<string> EditResurrect;
    }
}
