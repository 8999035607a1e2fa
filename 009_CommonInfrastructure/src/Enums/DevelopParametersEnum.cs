namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The lens correction values of a layer's develop parameters.
    /// </summary>
    public enum DevelopParametersEnum
    {
        FixLensDistortion,
        RemoveChromaticAberration,
        Defringe
    }
}
