// Stand-in for the engine wrapper's panorama of HDR brackets (part of the image engine's wrapper, not
// rebuilt): as the stand-in's HDR merge gives a bracket's middle photo, the panorama of brackets is
// the panorama of their middle photos.
using System.Collections.Generic;
using System.Linq;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.Primitives;

namespace MiplWrapper
{
    public sealed partial class MiplComposerFactory
    {
        public IPanorama CreateHDRPanorama(IEnumerable<IEnumerable<string>> brackets, PanoramaSettings settings, ExtensionHDRSettings hdrSettings) =>
            new MiplPanorama(brackets.Select(bracket => bracket.ToList()).Select(photos => photos[(photos.Count - 1) / 2]));
    }
}
