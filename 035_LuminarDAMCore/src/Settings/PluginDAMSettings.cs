/*
 * Settings variant whose selected document, node, right panel and view mode are fixed: the getters
 * return an empty string, None and List, and the setters discard every value, so these selections
 * are never kept.
 */
using Common.Infrastructure.Enums;
using Luminar.DAM.Core.Interfaces;

namespace Luminar.DAM.Core.Settings
{
    public class PluginDAMSettings: DAMSettings
    {
        public PluginDAMSettings(IDAMStateSettings stateSettings) : base(stateSettings) { }

        public override string SelectedDocumentGuid
        {
            get => string.Empty; 
            set { }
        }       
        
        public override string SelectedNodeId
        {
            get => string.Empty; 
            set { }
        }

        public override NavigationToViewRightPanelEnum SelectedRightPanelView
        {
            get => NavigationToViewRightPanelEnum.None; 
            set { }
        }

        public override ViewModesEnum SelectedViewMode
        {
            get => ViewModesEnum.List; 
            set { }
        }
    }
}
