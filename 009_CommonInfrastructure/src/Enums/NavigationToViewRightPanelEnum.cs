namespace Common.Infrastructure.Enums
{
    public enum NavigationToViewRightPanelEnum
    {
        /// <summary>
        /// Implicit values from 0, with Library the default.
        /// </summary>
        Library,
        Develop,
        Info,
        None,
        Catalog,
        MainView,
        Edit,
        DefaultView,
        ToolsView,
        CrossDeviceEditing,
        PresetEditor,
        Insights,
        InstrumentList,
        used_in_overlays_layers,
        TabEdits,
        Correct,
        Template,
        MessagesPanel,
        Presets,
        RetouchTools = 22,
        DevelopPanel = Develop,
        EditPanel = Edit,
        SuggestedTemplates = 19,
        Layers,
        LeftPanel,
        SmartEditing = 23
    }
}
