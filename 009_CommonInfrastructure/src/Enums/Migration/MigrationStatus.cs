namespace Common.Infrastructure.Enums.Migration
{
    /// <summary>
    /// How a migration from the previous version ended. The dialogs and the start name some of
    /// these values in their own words: those names stand for the same values.
    /// </summary>
    public enum MigrationStatus
    {
        NotRequired,
        Success,
        Failed,
        Cancelled,
        NewCatalogCreated,
        DialogOk = Success,
        MigrationWasSuccess = Success,
        DialogCanceled = Cancelled,
        Canceled = Cancelled,
        OperationCanceled = Cancelled,
        OpenedNewCatalog = NewCatalogCreated,
        Skipped = NotRequired,
    }
}
