using Common.Infrastructure.Interfaces.Dialogs;

namespace Common.Core.Helpers.PathValidation
{
    /// <summary>
    /// The path validator of a plug-in run: it asks as the program's own does.
    /// </summary>
    public class PluginPathValidator : PathValidator
    {
        public PluginPathValidator(IDialogCreator dialogCreator) : base(dialogCreator)
        {
        }
    }
}
