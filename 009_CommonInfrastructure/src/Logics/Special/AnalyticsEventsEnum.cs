namespace Common.Infrastructure.Logics.Special
{
    public enum AnalyticsEventsEnum
    {
        /// <summary>
        /// Explicit ids keep event numbers stable if members are reordered.
        /// </summary>
        Startup = 0,
        FirstTrial = 1,
        Activated = 2,
        Hardware = 3,
        /// <summary>
        /// Numbering must stay contiguous when new onboarding steps are added after 16.
        /// </summary>
        OnboardingOnboardingLaunched = 4,
        OnboardingGetStartedClicked = 5,
        OnboardingAddFolder = 6,
        OnboardingChangeCatalog = 7,
        OnboardingModify = 8,
        Onboarding2ScreenPassed = 9,
        Onboarding3ScreenPassed = 10,
        Onboarding4ScreenPassed = 11,
        Onboarding5ScreenPassed = 12,
        Onboarding6ScreenPassed = 13,
        Onboarding7ScreenPassed = 14,
        Onboarding8ScreenPassed = 15,
        OnboardingLetsGoClicked = 16,
        TopMenu_AccountLogout = 17,
        TopMenu_AccountQuickAccess = 18,
        TopMenu_AccountMySoftware = 19,
        TopMenu_AccountMySettings = 20,
        TopMenu_AccountContactEvderia = 21,
        Ga_Common_Deferrednotificationappearsold = 22,
        FilterSubParameter_Expand = 23,
        FilterSubParameter_Collapse = 24,
        FilterChanged = 25,
        SortChanged = 26,
        MoveTextureFlipHorizontalEffect = 27,
        MoveTextureFlipVerticaltalEffect = 28,
        Filters = 29,
        Masking = 30,
        FilterExpanded = 31,
        FilterCollapsed = 32,
        ApplyFilter = 33,
        FilterEditRemoved = 34,
        MaskingTabChanged = 35,
        FilterTabChanged = 36,
        SendManual = 37,
        InfoShown = 38,
        Tool = 39,
        ToolFeedback = 40,
        ApplicationManage = 41,
        AutoDevelopEnable = 42,
        AutoDevelopDisable = 43,
        MoveTexturePaintUnCheck = 44,
        LayerAdded = 45,
        LayerTryAdd = 46,
        LayerModified = 47,
        BlendingPreview = 48,
    }
}
