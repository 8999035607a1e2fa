/*
 * Explicit numbers from zero to eleven name the AI masking categories; Description attributes give
 * spaced names to the last four.
 */
using System.ComponentModel;

namespace Common.ImageProcessing.Primitives;

public enum AIMaskingObject
{
    None = 0,
    Human = 1,
    Sky = 2,
    Flora = 3,
    Architecture = 4,
    Water = 5,
    Mountains = 6,
    Transport = 7,
    [Description("Natural Ground")] NaturalGround = 8,
    [Description("Man Made Ground")] ManMadeGround = 9,
    [Description("Main Object")] MainObject = 10,
    [Description("Select All")] SelectAll = 11,
}
