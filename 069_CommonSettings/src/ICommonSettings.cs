using System.Collections.Generic;

namespace Common.Settings
{
    /// <summary>
    /// The settings the program's editors share.
    /// </summary>
    public interface ICommonSettings
    {
        /// <summary>
        /// Adds LUT files to the recently used ones.
        /// </summary>
        void AddRecentLutFiles(IEnumerable<string> lutFiles);
    }
}
