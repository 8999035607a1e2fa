namespace Common.Web.DataModels.EvderiaAccount
{
    /// <summary>
    /// The generated results: the addresses to download them from.
    /// </summary>
    public class GenApiModel
    {
        public string[] Data { get; set; }
    }
}
