#nullable enable

using System.Collections.Generic;
using Common.ImageProcessing.Base;

namespace Common.ImageProcessing.Primitives;

/// <summary>
/// Envelops two main parts of the edit group editor, which is supposed to
/// allow individually combining shared and personalized layers
/// </summary>
public readonly struct EditGroupWithPersonalLayers
{
    /// <summary>
    /// Personal layers are kept apart from the group-keyed layers, so each person's adjustments can
    /// be combined with shared ones individually.
    /// </summary>
    public IReadOnlyCollection<ILayer> PersonalLayers { get; }
    
    /// <summary>
    /// Single edit group consisting of multiple layers might contain information
    /// regarding only one person's adjustment, many people's adjustments or every other combination
    /// possible in case of fractionized edit groups
    /// </summary>
    public Dictionary<PersonGroupType, ILayer> PeopleGroupLayers { get; }
    
    /// <summary>
    /// Both collections are stored by reference without copying or null checks, so later changes by
    /// the caller show through this struct.
    /// </summary>
    public EditGroupWithPersonalLayers(IReadOnlyCollection<ILayer> personalLayers, Dictionary<PersonGroupType, ILayer> groupLayers)
    {
        PersonalLayers = personalLayers;
        PeopleGroupLayers = groupLayers;
    }
}
