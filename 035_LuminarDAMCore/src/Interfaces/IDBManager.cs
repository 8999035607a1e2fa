namespace Luminar.DAM.Core.Interfaces
{
    /// <summary>
    /// The catalog database.
    /// </summary>
    public interface IDBManager
    {
        /// <summary>
        /// The major version of the program that wrote the catalog at path; -1 when it is corrupted.
        /// </summary>
        int GetDBMajorVersion(string path);

        /// <summary>
        /// Marks the catalog at path with this program's major version.
        /// </summary>
        void SetDBMajorVersion(string path);
    }
}
