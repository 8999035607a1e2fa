using Common.Infrastructure.Interfaces.Dialogs;
using Common.Infrastructure.Interfaces.Plugin;

namespace Common.Core.Helpers.PathValidation
{
    /// <summary>
    /// The path validator of a plug-in run: an export in plug-in mode goes back to the host's image,
    /// which is written over without asking; any other asks as the program's own does.
    /// </summary>
    public class PluginPathValidator : PathValidator
    {
        private readonly IPluginManager _pluginManager;

        public PluginPathValidator(IDialogCreator dialogCreator, IPluginManager pluginManager) : base(dialogCreator)
        {
            _pluginManager = pluginManager;
        }

        public override bool ValidatePath(string path, out string validPath, bool isPluginMode)
        {
            if (isPluginMode && !string.IsNullOrEmpty(_pluginManager.OriginalImagePath))
            {
                validPath = _pluginManager.OriginalImagePath;
                return true;
            }

            return base.ValidatePath(path, out validPath, isPluginMode);
        }
    }
}
