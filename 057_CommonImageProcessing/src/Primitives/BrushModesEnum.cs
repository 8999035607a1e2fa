namespace Common.ImageProcessing.Primitives;

/// <summary>
/// `Brush` - paint with margin
///  `ExtendedBrush` -  paint without margin
///  `Erase` - erase all
///  `EraseDodgeNBurn` - erase `dodge and burn`
/// </summary>
public enum BrushModesEnum
{
    /// <summary>
    /// No explicit values, so the numbers follow declaration order; inserting a member shifts the
    /// ones after it.
    /// </summary>
    Brush,
    ExtendedBrush,
    Erase,
    EraseDodgeNBurn,
    PartialErase,
    Remove,
    BrushSensitive,

    // Names the panels give the same modes; the generative erase's select and deselect brush
    // reads Add and Erase as Include and Exclude.
    Add = Brush,
    DrawMode = Brush,
    EraseMode = Erase,
    Include = Add,
    Exclude = Erase,
    // The erase tool's recover stroke, which takes erased areas back out of the mask.
    Recover = PartialErase
}
