namespace Common.BatchProcessing.DataModels
{
    /// <summary>
    /// Whether the loaded images are exposure brackets, merged into HDR images.
    /// </summary>
    public class BracketSettings
    {
        public bool IsBracketed { get; set; }
    }
}
