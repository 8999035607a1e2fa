namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// Which product the running program is; the image engine picks its context from it.
    /// </summary>
    public enum ApplicationIDEnum
    {
        Unknown = 0,
        ContentSDK,
        LuminarNeo,
        DamLuminarNeo = LuminarNeo,
        SydalinMac5,
        Lumriver,
        Luminar,
        LuminarAI,
        LuminarFlex,
        AirBrush,
        Aurora,
        LightZone,
        Luminar2018 = Luminar,
        LuminarAI2019 = LuminarAI,
        Luminar5 = LuminarNeo,
        ID_Luminar = Luminar,
    }
}
