/*
 * Holds the current panorama composer and builds it from one of three sources: catalog images with
 * panorama settings, a video range, or brackets of paths with HDR settings. Every build takes a
 * render size and a warp type, and ChangeProjectionType changes the warp type afterwards. Events
 * report render data, underlay data with its rect, zoom data, render failure status, loading and
 * load phase.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Events.EventArgs;
using Common.Infrastructure.ImageProcessing.Composer;
using Luminar.DAM.Core.Models;

namespace Luminar.DAM.Core.Interfaces
{
    public interface IPanoramaComposerStorage
    {
        event Action<RenderImageArgs> ImageDataChanged;
        event Action<RenderImageArgs> PreviewExportChanged;
        event Action<RenderImageArgs, IntRect> UnderlayDataChanged;
        event Action<RenderImageArgs> ImageZoomDataChanged;
        event Action<WrapRenderResultStatusEnum> RenderFailed;
        event Action ComposerLoading;
        event Action<bool> ComposerLoaded;
        event Action<float> PanoramaLoadPhaseChanged;

        IPanoramaComposer CurrentImageComposer { get; }

        void CreateImageComposer(IEnumerable<IDAMImageModel> imageModels, PanoramaSettings panoramaSettings, Size renderSize, WarpTypeEnum warpTypeEnum);

        /// <summary>
        /// Takes start and stop frames, a set of integer indices and a set of IntRect values.
        /// </summary>
        void CreateImageComposer(string videoPath, Size renderSize, WarpTypeEnum warpTypeEnum, int startFrame, int stopFrame, IEnumerable<int> indices, IEnumerable<IntRect> rois);

        void CreateImageComposer(IEnumerable<IEnumerable<string>> brackets,
            PanoramaSettings panoramaSettings, ExtensionHDRSettings hdrSettings, Size renderSize, WarpTypeEnum warpTypeEnum);

		void ChangeProjectionType(WarpTypeEnum warpTypeEnum);

        /// <summary>
        /// CleanCurrentComposer acts on the current composer, while CancelAll takes no target.
        /// </summary>
        void CleanCurrentComposer();

        void CancelAll();
    }
}
