namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The account screens; None when no account screen is shown.
    /// </summary>
    public enum NavigationToAccountViewEnum
    {
        None,
        Initial,
        Main,
        SignIn,
        CreateAccountSignIn,
        ForgotPassword,
        SyncAccount,
        PasswordNotification,
        Licenses,
        OfflineMode,
        Error
    }
}
