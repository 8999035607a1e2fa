using System;
using Common.Files.Export;

namespace Common.Core.Interfaces
{
    /// <summary>
    /// Exports a document's image; the program hands a document one.
    /// </summary>
    public interface IExportManager
    {
        /// <summary>
        /// Writes the image as the parameters say, then calls back.
        /// </summary>
        void ExportImage(ExportParameters parameters, Action callback);
    }
}
