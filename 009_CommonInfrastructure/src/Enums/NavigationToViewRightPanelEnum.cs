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
        // The edit tab is the develop panel: the top toolbar and the main content name it Edit,
        // the develop panel and its view model Develop.
        Edit = Develop,
        DefaultView = 7,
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
        // The layers show beside the edit panel (the left panel's layers view is given for Develop),
        // so the Layers mode is the edit panel's.
        Layers = Develop,
        LeftPanel = 21,
        SmartEditing = 23
    }
}
