using DBCoreWinWrapper;
using Luminar.DAM.Core.GuidedTutorial;

namespace Luminar.UI.ViewModels.Plugin.Extensions
{
    /// <summary>
    /// An image the host program hands to an extension by its path: it has no catalogue record,
    /// only the file and the shot attributes read from it.
    /// </summary>
    public class PluginDAMImageModel : GuidedTutorialImageModel
    {
        public PluginDAMImageModel(string path, DBExivImgAttribWrapper exivAttributes)
            : base(path, 0, 0, exivAttributes, null)
        {
        }
    }
}
