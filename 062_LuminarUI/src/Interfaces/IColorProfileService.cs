using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Luminar.UI.DataModels.Print;

namespace Luminar.UI.Interfaces
{
    /// <summary>
    /// The ICC profiles a print can use: the system's printer profiles, the own custom ones and
    /// the recommended ones of the profile catalogue.
    /// </summary>
    public interface IColorProfileService
    {
        IReadOnlyList<IccProfileDescription> GetPrinterProfiles();

        IReadOnlyList<IccProfileDescription> GetCustomProfiles();

        IccProfileDescription TryImportProfile(string sourcePath);

        bool IsSameProfile(string firstPath, string secondPath);

        void ShowCustomProfilesFolder();

        RecommendedPrinterProfiles GetRecommendedProfiles(string driverName, string printerName);

        Task<IccProfileDownloadResultEnum> DownloadRecommendedProfileAsync(RecommendedIccProfileDescription profile, CancellationToken cancellationToken);
    }
}
