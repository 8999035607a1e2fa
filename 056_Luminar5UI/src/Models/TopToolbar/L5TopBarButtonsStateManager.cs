/*
 * Fills in the top bar button state for the view being shown. It changes the passed state object
 * in place and returns nothing. Onboarding mode skips everything, so the object stays as it was.
 * Otherwise, a shared set of defaults is written first, and a switch on the view then overrides
 * some of them. The main container is read only to learn whether the current catalog node is the
 * trash. That flag hides the crop button and, in editing views, disables cropping.
 */
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Models;
using Luminar.DAM.Core.Containers;

namespace Luminar5.UI.Models.TopToolbar
{
    public class L5TopBarButtonsStateManager : ITopBarButtonsStateManager
    {
        /// <summary>
        /// Read only in SetState, to detect the trash node.
        /// </summary>
        private readonly MainContainer _mainContainer;

        public L5TopBarButtonsStateManager(MainContainer mainContainer)
        {
            _mainContainer = mainContainer;
        }

        public void SetState(NavigationToViewEnum view, TopBarButtonsState topBarButtonsState, bool isPhotoshopPlugin)
        {
            // In onboarding mode no field is touched, so any earlier state stays in force.
            if (!topBarButtonsState.IsOnboardingMode)
            {
                // A null current container counts as not trash.
                var isTrashNode = _mainContainer.Current != null && _mainContainer.Current.NodeManager.NodeNavigator.IsCurrentNodeTrash;
                // Example: inside the Photoshop plugin the crop button is hidden whatever the
                // node. Outside it, the button is hidden only when the node is the trash.
                topBarButtonsState.IsCropButtonVisible = !isPhotoshopPlugin && !isTrashNode;
                // Defaults below apply to every view unless a case changes them.
                // IsAllButtonEnabled and IsLeftPanelVisible get no default. Views that don't set
                // them keep whatever the passed object already held.
                topBarButtonsState.IsEnabledCrop = false;
                topBarButtonsState.IsFullScreenEnabled = false;
                topBarButtonsState.IsSearchButtonVisible = false;
                topBarButtonsState.IsCatalogNavigationEnabled = true;

                topBarButtonsState.IsRightPanelModuleChangeEnabled = true;
                topBarButtonsState.IsLibraryPanelChangeEnabled = true;
                topBarButtonsState.IsPanelsViewButtonVisible = false;

                topBarButtonsState.IsEnabledShare = true;

                // Views not listed fall through with only the defaults applied.
                switch (view)
                {
                    // All these views keep the defaults unchanged.
                    case NavigationToViewEnum.BrowseView:
                    case NavigationToViewEnum.PresetsView:
                    case NavigationToViewEnum.GlowView:
                    case NavigationToViewEnum.AdvSharpenView:
                    case NavigationToViewEnum.ContrastView:
                    case NavigationToViewEnum.DepthView:
                    case NavigationToViewEnum.FilmView:
                    case NavigationToViewEnum.WBandShiftView:
                    case NavigationToViewEnum.AILooksView:
                    case NavigationToViewEnum.SharpenView:
                    case NavigationToViewEnum.VignetteView:
                    case NavigationToViewEnum.MonochromeView:
                    case NavigationToViewEnum.SplitToningView:
                    case NavigationToViewEnum.TemplatesView:
                    case NavigationToViewEnum.SuggestedTemplatesView:
                    case NavigationToViewEnum.DevelopView:
                        break;
                    // Devices is the only view that shows the search button, and it hides crop
                    // even outside the plugin.
                    case NavigationToViewEnum.DevicesView:
                        topBarButtonsState.IsAllButtonEnabled = true;
                        topBarButtonsState.IsLeftPanelVisible = false;
                        topBarButtonsState.IsCatalogNavigationEnabled = true;
                        topBarButtonsState.IsEnabledShare = true;
                        topBarButtonsState.IsCropButtonVisible = false;
                        topBarButtonsState.IsSearchButtonVisible = true;
                        break;
                    // Home, the image-editor connection view and the library or gallery views
                    // differ from the defaults only by disabling share.
                    case NavigationToViewEnum.Home:
                        topBarButtonsState.IsEnabledShare = false;
                        break;
                    case NavigationToViewEnum.ConnectingToImageEditorView:
                        topBarButtonsState.IsEnabledShare = false;
                        break;
                    case NavigationToViewEnum.LibraryViewLeft:
                    case NavigationToViewEnum.GalleryView:
                        topBarButtonsState.IsEnabledShare = false;
                        break;
                    // Also clears IsAllButtonEnabled, the only case here that sets it to false.
                    case NavigationToViewEnum.ConnectingToSiblingEditorView:
                        topBarButtonsState.IsAllButtonEnabled = false;
                        topBarButtonsState.IsEnabledShare = false;
                        break;
                    // Editor is the only view that enables full screen. It keeps catalog
                    // navigation enabled, unlike the other editing views below.
                    case NavigationToViewEnum.EditorView:
                        topBarButtonsState.IsPanelsViewButtonVisible = true;
                        topBarButtonsState.IsFullScreenEnabled = true;
                        topBarButtonsState.IsAllButtonEnabled = true;
                        topBarButtonsState.IsEnabledCrop = !isTrashNode;
                        topBarButtonsState.IsCatalogNavigationEnabled = true;
                        break;
                    // Color mixer, the profile, manual and trained looks views, and the duo view
                    // all set the same five values. Each hides the left panel and blocks catalog
                    // navigation.
                    case NavigationToViewEnum.ColorMixerView:
                        topBarButtonsState.IsLeftPanelVisible = false;
                        topBarButtonsState.IsAllButtonEnabled = true;
                        topBarButtonsState.IsEnabledCrop = !isTrashNode;
                        topBarButtonsState.IsPanelsViewButtonVisible = true;
                        topBarButtonsState.IsCatalogNavigationEnabled = false;
                        break;
                    case NavigationToViewEnum.CreativeProfilesView:
                    case NavigationToViewEnum.ManualView:
                    case NavigationToViewEnum.TrainedAiLooks:
                        topBarButtonsState.IsLeftPanelVisible = false;
                        topBarButtonsState.IsAllButtonEnabled = true;
                        topBarButtonsState.IsEnabledCrop = !isTrashNode;
                        topBarButtonsState.IsPanelsViewButtonVisible = true;
                        topBarButtonsState.IsCatalogNavigationEnabled = false;
                        break;
                    case NavigationToViewEnum.DuoView:
                        topBarButtonsState.IsLeftPanelVisible = false;
                        topBarButtonsState.IsAllButtonEnabled = true;
                        topBarButtonsState.IsEnabledCrop = !isTrashNode;
                        topBarButtonsState.IsPanelsViewButtonVisible = true;
                        topBarButtonsState.IsCatalogNavigationEnabled = false;
                        break;
                    // Like the group above, but share is disabled and the panels view button keeps
                    // its hidden default.
                    case NavigationToViewEnum.BodyView:
                        topBarButtonsState.IsLeftPanelVisible = false;
                        topBarButtonsState.IsEnabledCrop = !isTrashNode;
                        topBarButtonsState.IsAllButtonEnabled = true;
                        topBarButtonsState.IsEnabledShare = false;
                        topBarButtonsState.IsCatalogNavigationEnabled = false;
                        break;
                    case NavigationToViewEnum.FillLightPresetsView:
                        topBarButtonsState.IsLeftPanelVisible = false;
                        topBarButtonsState.IsEnabledCrop = !isTrashNode;
                        topBarButtonsState.IsAllButtonEnabled = true;
                        topBarButtonsState.IsEnabledShare = false;
                        topBarButtonsState.IsCatalogNavigationEnabled = false;
                        break;
                    case NavigationToViewEnum.OnboardingView:
                        topBarButtonsState.IsEnabledShare = false;
                        break;
                    // Unlike the other editing views, this one shows the left panel explicitly. It
                    // also disables share.
                    case NavigationToViewEnum.AutoPanels:
                        topBarButtonsState.IsLeftPanelVisible = true;
                        topBarButtonsState.IsAllButtonEnabled = true;
                        topBarButtonsState.IsEnabledShare = false;
                        topBarButtonsState.IsEnabledCrop = !isTrashNode;
                        topBarButtonsState.IsCatalogNavigationEnabled = false;
                        break;
                    // Changes only the right panel module switch and keeps every other default.
                    case NavigationToViewEnum.GenErase:
                        topBarButtonsState.IsRightPanelModuleChangeEnabled = false;
                        break;
                }
            }
        }
    }
}
