// Stand-in for the native catalogue store that the wrapper opens (a database file in the shipped
// program). It keeps a catalogue's tables (CatalogTables) in memory and writes them to the
// catalogue file as JSON on each Save, so a catalogue is created, opened, written, closed and read
// back for real; a file that is not such a catalogue fails to open. Not the store's format. Linked
// into 024_DBCoreWinWrapper.
using System;
using System.IO;
using System.Text.Json;
using DBCoreWinWrapper.Catalog;

namespace DBCoreWinWrapper
{
    public class DBCoreWrapper : IDisposable
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

        private DBCoreWrapper(string path, CatalogTables tables, bool isCreated)
        {
            FilePath = path;
            Tables = tables;
            IsCreated = isCreated;
        }

        public string FilePath { get; }

        /// <summary>
        /// The tables; callers hold SyncRoot while they read or change them.
        /// </summary>
        public CatalogTables Tables { get; }

        public object SyncRoot { get; } = new object();

        /// <summary>
        /// Whether this open created the catalogue file.
        /// </summary>
        public bool IsCreated { get; }

        /// <summary>
        /// Opens the catalogue at path, creating an empty one there when no file exists. A file that
        /// cannot be read as a catalogue gives FAILED and no store.
        /// </summary>
        public static OpenResultEnum Open(string path, out DBCoreWrapper store)
        {
            store = null;
            try
            {
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
                    store = new DBCoreWrapper(path, new CatalogTables(), true);
                    store.Save();
                    return OpenResultEnum.OK;
                }
                CatalogTables tables = JsonSerializer.Deserialize<CatalogTables>(File.ReadAllText(path), Options);
                if (tables == null)
                {
                    return OpenResultEnum.FAILED;
                }
                store = new DBCoreWrapper(path, tables, false);
                return OpenResultEnum.OK;
            }
            catch (Exception e) when (e is JsonException || e is IOException || e is UnauthorizedAccessException)
            {
                return OpenResultEnum.FAILED;
            }
        }

        /// <summary>
        /// Writes the tables to the catalogue file, through a temporary file so that a failed write
        /// leaves the last catalogue whole.
        /// </summary>
        public void Save()
        {
            lock (SyncRoot)
            {
                string temp = FilePath + ".tmp";
                File.WriteAllText(temp, JsonSerializer.Serialize(Tables, Options));
                File.Move(temp, FilePath, true);
            }
        }

        /// <summary>
        /// A fresh id for a new row of any table.
        /// </summary>
        public long NewId()
        {
            lock (SyncRoot)
            {
                return Tables.NextId++;
            }
        }

        /// <summary>
        /// A deep copy of a row, so that what a caller is handed does not change the table.
        /// </summary>
        public static T Copy<T>(T row)
        {
            return row == null ? default : JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(row, Options), Options);
        }

        public void Dispose()
        {
        }
    }
}
