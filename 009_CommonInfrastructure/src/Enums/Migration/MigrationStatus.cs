namespace Common.Infrastructure.Enums.Migration
{
    /// <summary>
    /// How a migration from the previous version ended.
    /// </summary>
    public enum MigrationStatus
    {
        NotRequired,
        Success,
        Failed,
        Cancelled,
    }
}
