/*
 * Named preset packs with display descriptions; the values start at 1, not 0.
 */
using System.ComponentModel;

namespace Luminar5.Core.Templates;

public enum PresetPacks
{
    [Description("Creative Landscape")]
    CreativeLandscape = 1
}
