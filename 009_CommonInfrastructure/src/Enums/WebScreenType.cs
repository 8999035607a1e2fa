namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The web pages shown over the program.
    /// </summary>
    public enum WebScreenType
    {
        Ultimate,
        Referral
    }
}
