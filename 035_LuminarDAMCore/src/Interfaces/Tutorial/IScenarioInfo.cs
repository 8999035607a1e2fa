using System.Collections.Generic;

namespace Luminar.DAM.Core.Interfaces.Tutorial
{
    /// <summary>
    /// Represents info about tutorial scenario
    /// </summary>
    public interface IScenarioInfo
    {
        /// <summary>
        /// scenario id that uses for localize
        /// </summary>
        int Id
        {
            // The same Id is used on IScenarioViewModel. Loader lookups by id rely on the two
            // matching.
            get; set;
        }

        /// <summary>
        /// pat to original tutorial image file
        /// </summary>
        string ImageFile
        {
            // Holds the path to the plain tutorial image, as opposed to ImageFileState, which is
            // the adjusted one.
            get; set;
        }

        /// <summary>
        /// pat to original  tutorial image file with adjustment 
        /// </summary>
        string ImageFileState
        {
            get; set;
        }

        /// <summary>
        /// resource images for state
        /// </summary>
        IEnumerable<string> StateResources { 
            // Paths of extra images that the saved state needs. They are listed so that they can
            // be copied and preloaded along with the image.
            get; set;
        }
    }
}
