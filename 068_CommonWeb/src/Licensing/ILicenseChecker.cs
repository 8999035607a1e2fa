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
        /// The user signed out.
        /// </summary>
        event Action UserLogOut;

        /// <summary>
        /// Whether a user is signed in.
        /// </summary>
        bool IsUserExist { get; }

        /// <summary>
        /// Whether the licence is the lite one.
        /// </summary>
        bool IsLiteVersion { get; }

        /// <summary>
        /// Whether the licence is a trial.
        /// </summary>
        bool IsTrial { get; }

        /// <summary>
        /// The id of the user signed in; null when none is.
        /// </summary>
        string GetUserId();

        /// <summary>
        /// Whether the user's licence takes in the cloud and phone (the ecosystem).
        /// </summary>
        bool GetIsEcosystemAvailable();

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
