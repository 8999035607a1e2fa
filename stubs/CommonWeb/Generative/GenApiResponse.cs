namespace Common.Web.DataModels.EvderiaAccount
{
    /// <summary>
    /// The service's answer; it may ask for the request to be sent again with a new token.
    /// </summary>
    public class GenApiResponse
    {
        public bool IsNeedRequestToken { get; set; }

        public GenApiResult Result { get; set; }
    }
}
