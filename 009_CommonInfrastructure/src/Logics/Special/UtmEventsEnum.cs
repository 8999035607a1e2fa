namespace Common.Infrastructure.Logics.Special
{
    /// <summary>
    /// The places from which the user opens a shop or a web page, sent with the link as its campaign.
    /// </summary>
    public enum UtmEventsEnum
    {
        None,
        BuyButton,
        RightMenu,
        ReferralProgramProfileSettingsMenu,
        DAM_NavBottom_ReferToFriend
    }

    public static class UtmEventsEnumExtensions
    {
        /// <summary>
        /// The campaign name of the place: its name, none for no place.
        /// </summary>
        public static string GetCampaign(this UtmEventsEnum utmEvent)
        {
            return utmEvent == UtmEventsEnum.None ? string.Empty : utmEvent.ToString();
        }
    }
}
