namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The tools of this version that the view models locator gives as instruments, under their
    /// <see cref="FilterType"/> numbers, so that a cast between the two keeps the tool.
    /// </summary>
    public enum FilterTypeL5
    {
        FilterTypeLayerPanel = FilterType.Layers,
        FilterTypeCrop = FilterType.Crop,
        FilterTypeRecomposition = FilterType.Erase,
        FilterTypeCustomBrush = FilterType.CloneStamp,
    }
}
