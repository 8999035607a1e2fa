/*
 * Yes or no answers for detected content such as sky, skin, faces and lights, plus an optional sky
 * classification map.
 */
using System.Collections.Generic;

namespace Common.ImageProcessing.Interfaces;

public interface ILayerDetection
{
    bool HasSky();

    bool HasSkin();

    bool HasBodySkin();

    bool HasFaces();

    bool HasFullFaces();

    bool HasPortrait();

    bool HasBokehPortrait();

    bool HasLights();

    IReadOnlyDictionary<string, float>? GetSkyClassification();
}
