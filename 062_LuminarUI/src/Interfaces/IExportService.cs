using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Files.Export;
using Common.Infrastructure.DataModels.Export.Enums;
using Luminar.DAM.Core.Models;

namespace Luminar.UI.Interfaces
{
    /// <summary>
    /// Exports catalogue images to files with the export parameters.
    /// </summary>
    public interface IExportService
    {
        Task ExportSelectedImagesAsync(ExportParametersType parametersType, ExportParameters exportParameters, IEnumerable<IDAMImageModel> models);

        void SaveExportParameters(ExportParameters parameters);
    }
}
