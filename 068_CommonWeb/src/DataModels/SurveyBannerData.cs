namespace Common.Web.DataModels
{
    /// <summary>
    /// The survey the server offers the user now: what the banner shows and where it leads.
    /// </summary>
    public class SurveyBannerData
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string ButtonText { get; set; }

        public string Url { get; set; }
    }
}
