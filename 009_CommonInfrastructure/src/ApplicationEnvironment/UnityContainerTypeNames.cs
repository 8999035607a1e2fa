namespace Common.Infrastructure.ApplicationEnvironment
{
    /// <summary>
    /// Names under which the container keeps more than one class of an interface.
    /// </summary>
    public static class UnityContainerTypeNames
    {
        /// <summary>
        /// The migration dialog shown at start-up.
        /// </summary>
        public const string DatabaseContainer = "StartupMigrationDialog";

        /// <summary>
        /// The migration dialog shown when a catalog is opened.
        /// </summary>
        public const string MigrationContainer = "OpenCatalogMigrationDialog";

        public const string Tesseract = DatabaseContainer;

        public const string Mercury = MigrationContainer;
    }
}
