namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The product a start belongs to; the image engine picks its context from it.
    /// </summary>
    public enum ApplicationIDEnum
    {
        LuminarNeo,
        DamLuminarNeo = LuminarNeo,
        SydalinMac5,
    }
}
