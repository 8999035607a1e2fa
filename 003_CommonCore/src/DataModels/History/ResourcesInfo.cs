using System.Collections.Generic;

namespace Common.Core.DataModels.History
{
    /// <summary>
    /// The files a history step needs: the document's image and the cached files of the step.
    /// </summary>
    public class ResourcesInfo
    {
        public string ImagePath { get; }

        public List<string> CachedFiles { get; }

        public ResourcesInfo(string imagePath, List<string> cachedFiles)
        {
            ImagePath = imagePath;
            CachedFiles = cachedFiles;
        }
    }
}
