/*
 * Two read-only value types: Person pairs a preview image with its group type, and RenderConfig
 * carries one low-resolution switch.
 */
namespace Common.ImageProcessing.Primitives;

public readonly struct Person
{
    public ICommonImageInfo Preview { get; }
    public PersonGroupType GroupType { get; }
    
    public Person(ICommonImageInfo preview, PersonGroupType groupType)
    {
        Preview = preview;
        GroupType = groupType;
    }
}

public readonly struct RenderConfig(bool disableLowResolution)
{
    /// <summary>
    /// A default RenderConfig reads false here.
    /// </summary>
    public bool DisableLowResolution { get; } = disableLowResolution;
}
