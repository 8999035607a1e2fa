namespace Common.Web.Enums
{
    /// <summary>
    /// The account's web page an asset was loaded from.
    /// </summary>
    public enum AssetWebPage
    {
        noPage,
        MyPage,
        Purchases,
        UserProfile,
        XMembershipProfile
    }
}
