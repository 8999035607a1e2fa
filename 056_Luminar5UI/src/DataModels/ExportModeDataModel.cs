/*
 * Immutable description of one export mode: its title, the caption for its export button, the
 * command to run and the mode value, all fixed in the constructor.
 */
using Luminar5.UI.Enums;
using Prism.Commands;

namespace Luminar5.UI.DataModels
{
    public class ExportModeDataModel
    {
        public string Title { get; }
        public string ExportButtonTitle { get; }
        public DelegateCommand Command { get; }
        public ExportModesEnum Mode { get; }
        public ExportModeDataModel(string title, string exportButtonTitle, DelegateCommand command, ExportModesEnum mode)
        {
            Title = title;
            ExportButtonTitle = exportButtonTitle;
            Command = command;
            Mode = mode;
        }
    }
}
