using System;
using System.IO;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// The catalogue of the plug-in mode, where the program edits the images a host hands it and
    /// keeps no catalogue: a catalogue of its own in the temporary folder, made anew each run.
    /// </summary>
    public class DBManagerFake : DBManager
    {
        public DBManagerFake()
            : base(new DBContext(false, null, null, null, null, null, null, null))
        {
            string folder = Path.Combine(Path.GetTempPath(), "plugin-catalog-" + Guid.NewGuid().ToString("N"));
            LoadCatalogAsync(Path.Combine(folder, "catalog"), Path.Combine(folder, "previews")).GetAwaiter().GetResult();
        }
    }
}
