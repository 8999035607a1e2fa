namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The sections of the store and learning area that the catalogue tree lists.
    /// </summary>
    public enum MarketplaceSectionEnum
    {
        Tutorials,
        SharePortfolio,
        CreativeLibrary,
        InviteFriends
    }
}
