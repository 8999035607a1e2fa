namespace Common.Infrastructure.DataModels
{
    /// <summary>
    /// The top bar's button flags for the screen shown; the state managers set them in place and
    /// the top bar reads them back.
    /// </summary>
    public class TopBarButtonsState
    {
        public bool IsOnboardingMode { get; set; }
        public bool IsAllButtonEnabled { get; set; }
        public bool IsCatalogNavigationEnabled { get; set; }
        public bool IsCropButtonVisible { get; set; }
        public bool IsEnabledCompare { get; set; }
        public bool IsEnabledCrop { get; set; }
        public bool IsEnabledQuickCompare { get; set; }
        public bool IsEnabledShare { get; set; }
        public bool IsFullScreenEnabled { get; set; }
        public bool IsLeftPanelVisible { get; set; }
        public bool IsRightPanelVisible { get; set; }
        public bool IsLibraryPanelChangeEnabled { get; set; }
        public bool IsRightPanelModuleChangeEnabled { get; set; }
        public bool IsPanelsViewButtonVisible { get; set; }
        public bool IsPresetsPanelButtonVisible { get; set; }
        public bool IsSearchButtonVisible { get; set; }
    }
}
