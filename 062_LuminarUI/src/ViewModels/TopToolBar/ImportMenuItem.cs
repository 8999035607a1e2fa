/*
 * A menu entry with an icon path and automation ID, added to the name and command kept by the
 * selectable menu item base; the import menu builds its entries from it.
 */
using Common.UI.DataModels;
using Prism.Commands;

namespace Luminar.UI.ViewModels.TopToolBar
{
    public class ImportMenuItem : SelectableMenuItem
    {
        private string _imagePath;

        public string ImagePath
        {
            get { return _imagePath; }
            private set { SetProperty(ref _imagePath, value); }
        }

        public ImportMenuItem(string name, DelegateCommand command, string imagePath, string automationId)
            : base(name, command)
        {
            // Null is accepted here: the Import Images entry is built with neither an image nor an
            // automation ID.
            ImagePath = imagePath;
            AutomationID = automationId;
        }
    }
}
