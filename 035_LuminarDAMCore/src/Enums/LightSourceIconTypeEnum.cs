/*
 * Lists the light source kinds an icon can show, with Unknown as the default.
 */
namespace Luminar.DAM.Core.Enums
{
    public enum LightSourceIconTypeEnum
    {
        Unknown,
        Auto,
        Sunny,
        Fluorescent,
        Tungsten,
        Flash,
        Cloudy,
        Shade,
        Manual
    }
}
