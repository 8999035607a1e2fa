namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Numbers follow declaration order, so Plane is the default value.
/// </summary>
public enum WarpTypeEnum
{
    Plane,
    Affine,
    Cylindrical,
    Spherical,
    Fisheye,
    Stereographic,
    CompressedPlaneA2B1,
    CompressedPlaneA15B1,
    CompressedPlanePortraitA2B1,
    CompressedPlanePortraitA15B1,
    PaniniA2B1,
    PaniniA15B1,
    PaniniPortraitA2B1,
    PaniniPortraitA15B1,
    Mercator,
    TransverseMercator,
    FishEye = Fisheye
}
