/*
 * Static table of three fog presets, each mapping effect parameter names to target values. Get
 * returns one preset's map, or null for an enum value not in the table. All lists the presets in
 * the table's key order, and the filter model highlights the first preset that matches.
 */
using System.Collections.Generic;
using Luminar.Filters.Models;

namespace Luminar4.Filters.Models.Filters
{
  internal static class AtmospherePresetValues
  {
    // Preset values are MIPL coordinates, not slider percentages.
    private const string AmountParameter = "Amount";
    /// <summary>
    /// The string values, not the constant names, are the lookup keys; they must equal the filter's
    /// effect parameter names, and names with no effect are dropped by the model.
    /// </summary>
    private const string DistanceParameter = "Start";
    private const string FalloffParameter = "Falloff";
    private const string PatchinessParameter = "Clouds";
    private const string CloudSizeParameter = "Scale";
    private const string GeometryParameter = "Geometry";
    private const string HeightParameter = "Height";
    private const string AspectRatioParameter = "Aspect Ratio";
    private const string CloudsPosXParameter = "Clouds Pos X";
    private const string CloudsPosZParameter = "Clouds Pos Z";
    private const string LightnessParameter = "Lightness";
    private const string GlowParameter = "Glow";
    private const string VibranceParameter = "Saturation";

    /// <summary>
    /// Every preset lists the same 13 names. Falloff, Geometry, Aspect Ratio, both positions,
    /// Lightness, Glow and Saturation are equal in all three, so matching distinguishes the presets
    /// by Amount, Start, Clouds, Scale and Height.
    /// </summary>
    private static readonly IReadOnlyDictionary<AtmospherePresetEnum, IReadOnlyDictionary<string, double>> Presets =
      new Dictionary<AtmospherePresetEnum, IReadOnlyDictionary<string, double>>
      {
        [AtmospherePresetEnum.WispyFog] = new Dictionary<string, double>
        {
          [AmountParameter] = 30,
          [DistanceParameter] = 25,
          [FalloffParameter] = 50,
          [PatchinessParameter] = 170,
          [CloudSizeParameter] = 30,
          [GeometryParameter] = 0,
          [HeightParameter] = 70,
          [AspectRatioParameter] = 115,
          [CloudsPosXParameter] = 0,
          [CloudsPosZParameter] = 0,
          [LightnessParameter] = 100,
          [GlowParameter] = 1,
          [VibranceParameter] = 100,
        },
        [AtmospherePresetEnum.HeavyFog] = new Dictionary<string, double>
        {
          [AmountParameter] = 10,
          [DistanceParameter] = 0,
          [FalloffParameter] = 50,
          [PatchinessParameter] = 75,
          [CloudSizeParameter] = 150,
          [GeometryParameter] = 0,
          [HeightParameter] = 100,
          [AspectRatioParameter] = 115,
          [CloudsPosXParameter] = 0,
          [CloudsPosZParameter] = 0,
          [LightnessParameter] = 100,
          [GlowParameter] = 1,
          [VibranceParameter] = 100,
        },
        [AtmospherePresetEnum.GroundFog] = new Dictionary<string, double>
        {
          [AmountParameter] = 50,
          [DistanceParameter] = 0,
          [FalloffParameter] = 50,
          [PatchinessParameter] = 300,
          [CloudSizeParameter] = 200,
          [GeometryParameter] = 0,
          [HeightParameter] = 15,
          [AspectRatioParameter] = 115,
          [CloudsPosXParameter] = 0,
          [CloudsPosZParameter] = 0,
          [LightnessParameter] = 100,
          [GlowParameter] = 1,
          [VibranceParameter] = 100,
        },
      };

    /// <summary>
    /// Returns null rather than throwing when a preset has no entry.
    /// </summary>
    public static IReadOnlyDictionary<string, double> Get(AtmospherePresetEnum preset) =>
      Presets.TryGetValue(preset, out var values) ? values : null;

    /// <summary>
    /// Enumerates the table's keys; the filter model builds its preset effect list and its
    /// highlight search from these.
    /// </summary>
    public static IEnumerable<AtmospherePresetEnum> All => Presets.Keys;
  }
}
