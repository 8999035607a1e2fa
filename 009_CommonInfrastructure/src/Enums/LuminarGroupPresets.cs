/*
 * Numbers further preset groups after GroupPresets: Essentials is More + 1, that is 5, and each
 * later group is one more, so no value collides.
 */
namespace Common.Infrastructure.Enums
{
    public enum LuminarGroupPresets
    {
        Essentials = (int)GroupPresets.More + 1,
        Dramatic,
        Landscape,
        Portrait,
        Street,
        Travel,
        Aerial,
        AccentAI,
        Corporate,
        AnalogStyle,
        Lifestyle,
        BWBasic,
        Professional,
        Creative,
        BWFilmEmulation,
        Analog
    }
}
