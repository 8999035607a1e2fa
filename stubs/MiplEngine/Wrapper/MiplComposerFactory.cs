// Stand-in for the engine wrapper's composer factory (part of the image engine's wrapper, not
// rebuilt): it makes the stand-in composers over the stand-in engine. Its panoramas of photos set
// the photos side by side (MiplPanorama), those of HDR brackets their middle brackets
// (MiplComposerFactory.Panorama.cs); it builds none of a video, renders no previews and loads no
// ML framework; its generative erase and expand processors (MiplComposerFactory.Generative.cs)
// send the photo with the mask painted or the frame grown, and its restoration processor
// (MiplGenRestoration) sends the photo as it is.
using System;
using System.Collections.Generic;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Factories;
using Common.ImageProcessing.Primitives;

namespace MiplWrapper
{
    public sealed partial class MiplComposerFactory : IComposerFactory
    {
        public IComposer CreateComposer(string filePath, string templatesFolder, StateSettings stateSettings, string colorProfile,
            IEnumerable<string> lockedTools, bool skipDump, string imageGuid) =>
            Create(false, filePath, stateSettings, colorProfile, lockedTools, imageGuid);

        public IComposer CreateComposerOnlyForExport(string filePath, string templatesFolder, StateSettings stateSettings, string colorProfile,
            IEnumerable<string> lockedTools, bool skipDump, string imageGuid) =>
            Create(true, filePath, stateSettings, colorProfile, lockedTools, imageGuid);

        private static IComposer Create(bool isExport, string filePath, StateSettings stateSettings, string colorProfile,
            IEnumerable<string> lockedTools, string imageGuid)
        {
            var composer = new MiplComposer(isExport);
            composer.SetImageGUID(imageGuid);
            composer.SetColorProfile(colorProfile);
            composer.SetLockedPaidTools(lockedTools);
            try
            {
                composer.Load(filePath, stateSettings);
            }
            catch
            {
                composer.Dispose();
                throw;
            }

            return composer;
        }

        public IPanorama CreatePanorama(IEnumerable<string> filePaths, PanoramaSettings settings, string colorProfile) =>
            new MiplPanorama(filePaths);

        public IPanorama CreatePanoramaFromVideo(string videoPath, int startFrame, int stopFrame, IEnumerable<int> indices, IEnumerable<IntRect> rois) =>
            throw new NotSupportedException("The image engine builds no panoramas.");

        public ICommonImageInfo CreatePreview(string filePath, StateSettings stateSettings, IntSize size, string colorProfileFile) => null;

        public IPresetPreviewComposer CreatePresetPreviewComposer() => new MiplPresetPreviewComposer();

        public void CleanPreviewComposer(IPresetPreviewComposer composer) => composer?.CleanPreviewComposer();

        public IGenRestorationWrapper CreateGenRestorationProcessor(string imagePath, StateSettings stateSetting, string presetPath) =>
            new MiplGenRestoration(imagePath);

        /// <summary>
        /// The engine renders nothing: a preset preview gives no image.
        /// </summary>
        private sealed class MiplPresetPreviewComposer : IPresetPreviewComposer
        {
            public ICommonImageInfo CreatePresetPreview(string filePath, PresetSettings presetSettings, IntSize size, ICropAdjustment cropAdjustment, string colorProfile) => null;
            public void CleanPreviewComposer() { }
        }
    }
}
