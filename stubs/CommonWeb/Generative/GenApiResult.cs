namespace Common.Web.DataModels.EvderiaAccount
{
    /// <summary>
    /// Whether the generation succeeded, with its result, or the error it failed with.
    /// </summary>
    public class GenApiResult
    {
        public bool Succeed { get; set; }

        public GenApiModel Model { get; set; }

        public GenerativeErrorType Error { get; set; }
    }
}
