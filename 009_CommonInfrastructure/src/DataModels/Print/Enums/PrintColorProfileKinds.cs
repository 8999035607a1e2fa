namespace Common.Infrastructure.DataModels.Print.Enums
{
    /// <summary>
    /// How a print's colours are handled: not at all, by the printer, through a working space or
    /// through an ICC profile, in which case the printer adds no colour adjustment of its own.
    /// </summary>
    public enum PrintColorProfileKinds
    {
        Off,
        ManagedByPrinter,
        WorkingSpace,
        ColorManaged,
        NoColorAdjustment = ColorManaged
    }
}
