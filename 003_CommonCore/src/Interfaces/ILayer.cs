/*
 * One layer, which is also a layout, can be cloned and must be disposed. Besides its image source,
 * mask and filter group, it carries flags for a changed preset, a changed workspace and a modified
 * texture. It also has history hooks: methods that take a Guid to tag the current state and to
 * restore the layer or its mask from a tagged state. Thumbnails and previews take a
 * FlipRotateInfo, so callers pass the orientation with each request.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Media.Imaging;
using Common.Core.DataModels;
using Common.Core.DTO;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Models.FlipRotate;
using MiplWrapper;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// A layer of a document: its image or adjustments, filters, mask and blending.
    /// </summary>
    public interface ILayer : ILayout, ICloneable, IDisposable
    {
        Dictionary<string, double> LayerPresetAmounts { get; set; }

        Boolean IsRaw { get; }

        Double FiltersAmount { get; set; }

        LayerTypeEnum LayerType { get; }

        int DisplayNumber { get; }

        BitmapSource ImageMask { get; set; }

        FiltersGroupDTO FiltersGroup { get; set; }

        Boolean IsPresetChanged { get; set; }

        String WorkspaceIdentifier { get; }

        Boolean IsWorkspaceChanged { get; set; }

        MiplWrapper.IMiplImage ImageSource { get; }

        Boolean IsBaseLayer { get; }

        string CacheNameImageFile { get; set; }

        ImageMappingModes ImageMappingMode { get; set; }

        /// <summary>
        /// Read-only; the contract offers SetLayerOriginalTextureModyfied to set it, but no method
        /// to clear it.
        /// </summary>
        Boolean IsOriginalTextureModyfied { get; }

        DevelopParameters DevelopParameters { get; set; }

        System.Windows.Media.Matrix TransformMatrix { get; set; }

        void SetLayerOriginalTextureModyfied();

        bool GetIsSyntheticTexture();

        void ChangeState();

        void ChangeMaskState();

        void SetHistoryId(Guid guid);

        /// <summary>
        /// Takes the same kind of Guid that SetHistoryId records; the mask has its own restore
        /// method below.
        /// </summary>
        void SetStateFromHistory(Guid guid);

        void SetMaskStateFromHistory(Guid guid);

        void SetWorkspaceId(String workspaceId);

        /// <summary>
        /// Copy takes a uint id, while ICloneable.Clone takes none; implementers provide both.
        /// </summary>
        ILayer Copy(uint copyId);

        void SetImageSourceForInitialLayer(IMiplImage image, string layerName);

        BitmapSource GetThumbnail(Size size, FlipRotateInfo flipRotateInfo);

        void FlipRotateImagePreview(FlipRotateInfo info);

        Size GetImageSize();

        void PresetCreated(IFiltersGroupDTO preset);

        void ClearPreset();

        void SetMaskCachedFlag();
    }
}
