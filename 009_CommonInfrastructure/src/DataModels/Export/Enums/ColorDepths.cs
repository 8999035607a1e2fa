namespace Common.Infrastructure.DataModels.Export.Enums
{
    /// <summary>
    /// Bits per channel of an exported image; the value is the bit count.
    /// </summary>
    public enum ColorDepths
    {
        Bits8 = 8,
        Bits16 = 16
    }
}
