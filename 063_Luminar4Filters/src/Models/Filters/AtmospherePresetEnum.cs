namespace Luminar4.Filters.Models.Filters
{
  /// <summary>
  /// The fog presets of the Atmosphere filter.
  /// </summary>
  public enum AtmospherePresetEnum
  {
    WispyFog,
    HeavyFog,
    GroundFog,
  }
}
