namespace Common.Web.DataModels.EvderiaAccount
{
    /// <summary>
    /// The feedback the account's feedback page sends: whether a photo of the selected image goes
    /// with it.
    /// </summary>
    public class FeedbackDataModel
    {
        public bool AddPhoto { get; set; }
    }
}
