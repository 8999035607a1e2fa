namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// Which develop parameter of a layer changed. No file of the editor core names one.
    /// </summary>
    public enum DevelopParametersEnum
    {
    }
}
