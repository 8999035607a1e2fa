namespace MiplWrapper
{
    /// <summary>
    /// Which bracket's exposure an HDR merge takes as its reference. No file names a reference yet.
    /// </summary>
    public enum EVReference
    {
    }
}
