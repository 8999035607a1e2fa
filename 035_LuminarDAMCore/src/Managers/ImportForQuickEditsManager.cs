using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Brings the education centre's lessons into the catalogue: while the catalogue has not the
    /// program's lessons (its scenario file is missing or older), the tutorial service copies them
    /// beside it, and their images are imported into a folder of the catalogue, each marked with
    /// its lesson's id and put in the tutorial's filter.
    /// </summary>
    public class ImportForQuickEditsManager
    {
        private readonly ITutorialService _tutorialService;

        public ImportForQuickEditsManager(ITutorialService tutorialService)
        {
            _tutorialService = tutorialService;
        }

        /// <summary>
        /// The lessons' images added to the container's catalogue; none when it has the lessons
        /// already or there are none to copy.
        /// </summary>
        public async Task<IReadOnlyCollection<IDAMImageModel>> AddTutorialImagesAsync(LuminarContainer container)
        {
            if (container.NodeManager is not NodeManager nodeManager || !_tutorialService.TutorialUpdateIsNeeded())
            {
                return Array.Empty<IDAMImageModel>();
            }

            var lessons = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (IScenarioInfo lesson in _tutorialService.CopyImagesToTutorialDirectory(container.CatalogPathsProvider).Where(x => File.Exists(x.ImageFile)))
            {
                lessons[Path.GetFullPath(lesson.ImageFile)] = lesson.Id;
            }

            if (lessons.Count == 0)
            {
                return Array.Empty<IDAMImageModel>();
            }

            FolderNodeModel folder = await nodeManager.ImportFolderAsync(_tutorialService.GetTutorialFolder(), nodeManager.RootFolder, false, CancellationToken.None).ConfigureAwait(false);
            List<IDAMImageModel> images = folder.Images.Where(x => lessons.ContainsKey(Path.GetFullPath(x.GetImagePath()))).ToList();
            foreach (IDAMImageModel image in images)
            {
                image.DBImage.UserAttributes.TutorialId = lessons[Path.GetFullPath(image.GetImagePath())];
            }
            container.DBManager.UpdateImagesAttributes(images.Select(x => x.DBImage.UserAttributes));
            nodeManager.GetSmartFilterModel(DefaultSmartFiltersEnum.Tutorial)?.AddImagesToFilter(images);
            return images;
        }
    }
}
