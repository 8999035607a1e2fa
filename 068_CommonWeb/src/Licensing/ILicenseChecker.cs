using System;

namespace Common.Web.Licensing
{
    /// <summary>
    /// The account and licence of the signed-in user.
    /// </summary>
    public interface ILicenseChecker
    {
        /// <summary>
        /// Raised with the new user's name; an empty name when no one is signed in.
        /// </summary>
        event Action<string> UserChanged;

        /// <summary>
        /// Raised with whether the licence is now the lite one.
        /// </summary>
        event Action<bool> IsLiteVersionChanged;

        /// <summary>
        /// The signed-in user's token for the maker's web services.
        /// </summary>
        string GetUserToken();

        /// <summary>
        /// Whether the signed-in user's licence includes the membership's packs.
        /// </summary>
        bool IsMembership { get; }
    }
}
