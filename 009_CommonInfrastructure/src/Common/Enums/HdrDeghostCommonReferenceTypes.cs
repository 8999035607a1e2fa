namespace Common.Infrastructure.Common.Enums
{
    /// <summary>
    /// Which image of each bracket ghost reduction keeps as its reference when several brackets are
    /// merged at once; the values are the indexes of the reference list (ReferenceImageEv's order).
    /// </summary>
    public enum HdrDeghostCommonReferenceTypes
    {
        First,
        Middle,
        Last
    }
}
