namespace Common.Web.DataModels.EvderiaAccount
{
    /// <summary>
    /// The size an account page asks its browser to take.
    /// </summary>
    public class CallbackSizeDataModel
    {
        public int Width { get; set; }

        public int Height { get; set; }
    }
}
