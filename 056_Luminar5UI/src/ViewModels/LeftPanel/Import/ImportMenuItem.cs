/*
 * Import-menu entry that adds an image path and an automation id to the name and command kept by
 * SelectableMenuItem. ImagePath raises change notification but can only be set from within the
 * class.
 */
using Common.UI.DataModels;
using Prism.Commands;

namespace Luminar5.UI.ViewModels.LeftPanel.Import
{
    public class ImportMenuItem : SelectableMenuItem
    {
        private string _imagePath;

        public string ImagePath
        {
            get => _imagePath;
            private set => SetProperty(ref _imagePath, value);
        }
        
        public ImportMenuItem(string name, DelegateCommand command, string imagePath, string automationId) 
            : base(name, command)
        {
            ImagePath = imagePath;
            AutomationID = automationId;
        }
    }
}
