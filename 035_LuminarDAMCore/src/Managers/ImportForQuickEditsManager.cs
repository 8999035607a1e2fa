using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Models;
using Luminar.DAM.Core.Models.Nodes;

namespace Luminar.DAM.Core.Managers
{
    /// <summary>
    /// Brings the tutorial's sample images into a catalogue made in this session: the images in
    /// the program's tutorial folder are imported into a folder of the catalogue and marked as the
    /// tutorial's.
    /// </summary>
    public class ImportForQuickEditsManager
    {
        /// <summary>
        /// The folder beside the program that holds the tutorial's images.
        /// </summary>
        public const string TutorialFolderName = "Tutorial";

        public string TutorialFolderPath { get; set; } = Path.Combine(AppContext.BaseDirectory, TutorialFolderName);

        /// <summary>
        /// The tutorial's images added to the container's catalogue; none when the catalogue was
        /// not made in this session or there are no such images.
        /// </summary>
        public async Task<IReadOnlyCollection<IDAMImageModel>> AddTutorialImagesAsync(LuminarContainer container)
        {
            if (!container.DBManager.IsCatalogCreatedInCurrentSession || !Directory.Exists(TutorialFolderPath) || container.NodeManager is not NodeManager nodeManager)
            {
                return Array.Empty<IDAMImageModel>();
            }
            FolderNodeModel folder = await nodeManager.ImportFolderAsync(TutorialFolderPath, nodeManager.RootFolder, false, CancellationToken.None).ConfigureAwait(false);
            List<IDAMImageModel> images = folder.Images.ToList();
            for (int i = 0; i < images.Count; i++)
            {
                images[i].DBImage.UserAttributes.TutorialId = i + 1;
            }
            container.DBManager.UpdateImagesAttributes(images.Select(x => x.DBImage.UserAttributes));
            nodeManager.GetSmartFilterModel(DefaultSmartFiltersEnum.Tutorial)?.AddImagesToFilter(images);
            return images;
        }
    }
}
