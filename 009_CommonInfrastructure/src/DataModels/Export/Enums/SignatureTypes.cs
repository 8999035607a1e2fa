namespace Common.Infrastructure.DataModels.Export.Enums
{
    /// <summary>
    /// What a signature (watermark) draws: a line of text or an image.
    /// </summary>
    public enum SignatureTypes
    {
        Text,
        Image
    }
}
