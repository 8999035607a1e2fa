using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Files.Export;
using Luminar.DAM.Core.Models;

namespace Luminar.UI.Interfaces
{
    /// <summary>
    /// Exports the catalogue images that the user chose; ExportService does it.
    /// </summary>
    public interface IExportDialog
    {
        Task ExportSelectedImagesAsync(ExportParametersType parametersType, ExportParameters exportParameters, IEnumerable<IDAMImageModel> models);
    }
}
