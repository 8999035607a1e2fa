using System;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Models
{
    /// <summary>
    /// Chooses the view that the right panel shows: the catalogue, the edits, the tools or a
    /// layer's properties.
    /// </summary>
    public interface IRightPanelNavigationModel
    {
        event Action<IView> CurrentViewChanged;

        event Action SetEditsView;

        event Action SelectCurrentEditInEditsView;

        event Action ShowLayerProperties;

        bool IsCurrentMode(NavigationToViewRightPanelEnum mode);

        void SetView(NavigationToViewRightPanelEnum mode);

        /// <summary>
        /// Shows the view kept in the settings, or the default one where it can't be shown.
        /// </summary>
        void SetSettingsView();

        void ShowEditsView();

        void ShowToolsView();

        void ShowLayerPropertiesView();
    }
}
