using System.ComponentModel;

namespace Common.ImageProcessing.Primitives;

public enum PersonGroupType
{
    All,
    Individual,
    
    /// <summary>
    /// Description gives the display text where it differs from the member name; members without
    /// one show their own name.
    /// </summary>
    [Description("Female")]
    Women,
    
    [Description("Male")]
    Men,
    
    Teen,
    
    [Description("Child")]
    Kids,
    
    Elderly,
    
    /// <summary>
    /// This is for internal use only, do not mix up with fractionized edit group(s)
    /// </summary>
    Custom
}

public enum LayerMaskingType
{
    /// <summary>
    /// Manual is shown as "Custom", distinct from PersonGroupType.Custom.
    /// </summary>
    [Description("Custom")]
    Manual,
    Background,
    
    [Description("Person(s)")]
    Foreground,
    
    Sky,
    Luminosity
}
