namespace Common.Infrastructure.Enums
{
    /// <summary>
    /// The state of the licence that a licence check finds.
    /// </summary>
    public enum LicenseTypeEnum
    {
        Unknown,
        Activated,
        Trial,
        Expired,
        Online,
        Offline
    }
}
