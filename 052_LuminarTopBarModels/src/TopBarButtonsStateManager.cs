/*
 * Works out which top-bar buttons are visible or enabled for the view being shown, and writes the
 * result into a TopBarButtonsState object that the caller passes in. SetState first resets a
 * common set of flags to defaults. Those defaults depend on the Photoshop-plugin argument and on
 * whether the navigator's current node is the trash. A switch on the view then overrides only the
 * flags that differ for that view. IsAllButtonEnabled and IsLeftPanelVisible are never reset, so
 * they keep their earlier value unless the chosen case sets them.
 */
using Luminar.DAM.Core.Interfaces;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Models;

namespace Luminar.TopBar.Models
{
    /// <summary>
    /// Holds no per-call state besides the navigator, so one instance can serve repeated SetState
    /// calls on different state objects.
    /// </summary>
    public class TopBarButtonsStateManager : ITopBarButtonsStateManager
    {
        /// <summary>
        /// The only thing read from the navigator is IsCurrentNodeTrash, once per SetState call.
        /// </summary>
        private INodeNavigator _nodeNavigator;
        public TopBarButtonsStateManager(INodeNavigator nodeNavigator)
        {
            _nodeNavigator = nodeNavigator;
        }

        /// <summary>
        /// Mutates the given state in place and returns nothing; a null topBarButtonsState throws
        /// at the first property read.
        /// </summary>
        public void SetState(NavigationToViewEnum view, TopBarButtonsState topBarButtonsState, bool isPhotoshopPlugin)
        {
            // In onboarding mode every flag, defaults included, is left exactly as it was.
            if (topBarButtonsState.IsOnboardingMode)
                return;

            // Read once so the default crop visibility and each case that enables crop use the
            // same trash value.
            var isTrash = _nodeNavigator.IsCurrentNodeTrash;
            // For example, with isPhotoshopPlugin false and a trash node, the crop button is
            // hidden; with both false it is shown.
            topBarButtonsState.IsCropButtonVisible = !isPhotoshopPlugin && !isTrash;
            // These defaults are written on every call, so values left over from the previous view
            // are overwritten before the switch runs.
            topBarButtonsState.IsEnabledCompare = true;
            topBarButtonsState.IsEnabledCrop = false;
            topBarButtonsState.IsFullScreenEnabled = false;
            topBarButtonsState.IsEnabledQuickCompare = true;
            topBarButtonsState.IsSearchButtonVisible = false;
            topBarButtonsState.IsCatalogNavigationEnabled = true;
            topBarButtonsState.IsRightPanelModuleChangeEnabled = true;
            topBarButtonsState.IsLibraryPanelChangeEnabled = true;
            topBarButtonsState.IsPanelsViewButtonVisible = false;
            topBarButtonsState.IsPresetsPanelButtonVisible = false;
            topBarButtonsState.IsEnabledShare = true;

            // A view with no case here keeps exactly the defaults above.
            switch (view)
            {
                // These views use the defaults unchanged, including a disabled crop and a hidden
                // search button.
                case NavigationToViewEnum.ViewAllImages:
                case NavigationToViewEnum.Onboarding:
                case NavigationToViewEnum.PhotoshopPluginView:
                case NavigationToViewEnum.MakeSlideshowPlayer:
                    break;
                // Quick launch hides crop even outside the trash, shows the panel and preset
                // buttons, and turns off both compare modes.
                case NavigationToViewEnum.QuickLaunchView:
                    topBarButtonsState.IsCropButtonVisible = false;
                    topBarButtonsState.IsPanelsViewButtonVisible = true;
                    topBarButtonsState.IsPresetsPanelButtonVisible = true;
                    topBarButtonsState.IsCatalogNavigationEnabled = true;
                    topBarButtonsState.IsEnabledQuickCompare = false;
                    topBarButtonsState.IsEnabledCompare = false;
                    break;
                case NavigationToViewEnum.MakeSlideshowView:
                    // IsAllButtonEnabled has no default, so setting it here fixes its value for
                    // this view whatever the previous view left.
                    topBarButtonsState.IsAllButtonEnabled = true;
                    topBarButtonsState.IsLeftPanelVisible = false;
                    topBarButtonsState.IsCatalogNavigationEnabled = true;
                    topBarButtonsState.IsEnabledShare = true;
                    topBarButtonsState.IsCropButtonVisible = false;
                    topBarButtonsState.IsSearchButtonVisible = true;
                    break;
                case NavigationToViewEnum.ShelfView:
                    topBarButtonsState.IsEnabledShare = false;
                    break;
                case NavigationToViewEnum.MoveImagesView:
                    topBarButtonsState.IsEnabledShare = false;
                    break;
                case NavigationToViewEnum.ImportView:
                case NavigationToViewEnum.AddImagesView:
                case NavigationToViewEnum.FolderWatcher:
                case NavigationToViewEnum.OpenExternalFiles:
                    topBarButtonsState.IsEnabledShare = false;
                    break;
                case NavigationToViewEnum.WorkflowView:
                    // Workflow is one of the few cases that sets IsAllButtonEnabled to false.
                    topBarButtonsState.IsAllButtonEnabled = false;
                    topBarButtonsState.IsEnabledShare = false;
                    break;
                // Crop is enabled only outside the trash, but its visibility stays from the
                // defaults. With isPhotoshopPlugin true and isTrash false, IsCropButtonVisible is
                // false while IsEnabledCrop is true.
                case NavigationToViewEnum.CropView:
                    topBarButtonsState.IsPanelsViewButtonVisible = true;
                    topBarButtonsState.IsPresetsPanelButtonVisible = true;
                    topBarButtonsState.IsFullScreenEnabled = true;
                    topBarButtonsState.IsAllButtonEnabled = true;
                    topBarButtonsState.IsEnabledCrop = !isTrash;
                    topBarButtonsState.IsCatalogNavigationEnabled = true;
                    break;
                // The MaxEdit cases lock catalog navigation, the right-panel module switch and the
                // library panel, and enable crop only outside the trash.
                case NavigationToViewEnum.MaxEditView:
                    topBarButtonsState.IsLeftPanelVisible = false;
                    topBarButtonsState.IsAllButtonEnabled = true;
                    topBarButtonsState.IsEnabledCrop = !isTrash;
                    topBarButtonsState.IsPanelsViewButtonVisible = true;
                    topBarButtonsState.IsPresetsPanelButtonVisible = true;
                    topBarButtonsState.IsCatalogNavigationEnabled = false;
                    topBarButtonsState.IsRightPanelModuleChangeEnabled = false;
                    topBarButtonsState.IsLibraryPanelChangeEnabled = false;
                    topBarButtonsState.IsEnabledCompare = false;
                    topBarButtonsState.IsEnabledShare = false;
                    break;
                // Sets the same flags to the same values as MaxEditView, only in a different
                // order.
                case NavigationToViewEnum.MaxEditPluginView:
                    topBarButtonsState.IsLeftPanelVisible = false;
                    topBarButtonsState.IsEnabledCompare = false;
                    topBarButtonsState.IsAllButtonEnabled = true;
                    topBarButtonsState.IsEnabledCrop = !isTrash;
                    topBarButtonsState.IsPanelsViewButtonVisible = true;
                    topBarButtonsState.IsPresetsPanelButtonVisible = true;
                    topBarButtonsState.IsCatalogNavigationEnabled = false;
                    topBarButtonsState.IsRightPanelModuleChangeEnabled = false;
                    topBarButtonsState.IsLibraryPanelChangeEnabled = false;
                    topBarButtonsState.IsEnabledShare = false;
                    break;
                // Sets the same flags to the same values as MaxEditView.
                case NavigationToViewEnum.MaxEditRetouchView:
                    topBarButtonsState.IsEnabledCompare = false;
                    topBarButtonsState.IsLeftPanelVisible = false;
                    topBarButtonsState.IsAllButtonEnabled = true;
                    topBarButtonsState.IsEnabledCrop = !isTrash;
                    topBarButtonsState.IsPanelsViewButtonVisible = true;
                    topBarButtonsState.IsPresetsPanelButtonVisible = true;
                    topBarButtonsState.IsCatalogNavigationEnabled = false;
                    topBarButtonsState.IsRightPanelModuleChangeEnabled = false;
                    topBarButtonsState.IsLibraryPanelChangeEnabled = false;
                    topBarButtonsState.IsEnabledShare = false;
                    break;
                // Unlike the other retouch case, this leaves the panel and preset buttons at their
                // hidden defaults, does not set IsAllButtonEnabled, and also disables quick
                // compare.
                case NavigationToViewEnum.MaxEditRetouchPluginView:
                    topBarButtonsState.IsEnabledCompare = false;
                    topBarButtonsState.IsLeftPanelVisible = false;
                    topBarButtonsState.IsEnabledCrop = !isTrash;
                    topBarButtonsState.IsEnabledQuickCompare = false;
                    topBarButtonsState.IsCatalogNavigationEnabled = false;
                    topBarButtonsState.IsEnabledShare = false;
                    topBarButtonsState.IsRightPanelModuleChangeEnabled = false;
                    topBarButtonsState.IsLibraryPanelChangeEnabled = false;
                    break;
                // Leaves quick compare on and does not touch IsAllButtonEnabled or the panel
                // buttons, so those keep their defaults or earlier values.
                case NavigationToViewEnum.MaxEditCompareView:
                    topBarButtonsState.IsLeftPanelVisible = false;
                    topBarButtonsState.IsEnabledCrop = !isTrash;
                    topBarButtonsState.IsCatalogNavigationEnabled = false;
                    topBarButtonsState.IsEnabledCompare = false;
                    topBarButtonsState.IsRightPanelModuleChangeEnabled = false;
                    topBarButtonsState.IsLibraryPanelChangeEnabled = false;
                    topBarButtonsState.IsEnabledShare = false;
                    break;
                // Has the same effect as MaxEditCompareView.
                case NavigationToViewEnum.MaxEditPresetsCompareView:
                    topBarButtonsState.IsEnabledCompare = false;
                    topBarButtonsState.IsLeftPanelVisible = false;
                    topBarButtonsState.IsEnabledCrop = !isTrash;
                    topBarButtonsState.IsCatalogNavigationEnabled = false;
                    topBarButtonsState.IsRightPanelModuleChangeEnabled = false;
                    topBarButtonsState.IsLibraryPanelChangeEnabled = false;
                    topBarButtonsState.IsEnabledShare = false;
                    break;
                // Only sharing changes, so crop stays disabled from the defaults even outside the
                // trash.
                case NavigationToViewEnum.MaxEditSlider:
                    topBarButtonsState.IsEnabledShare = false;
                    break;
                // The one MaxEdit case that shows the left panel. Catalog navigation is off, but
                // the panel-change flags stay enabled from the defaults.
                case NavigationToViewEnum.MaxEditPresetsView:
                    topBarButtonsState.IsEnabledCompare = false;
                    topBarButtonsState.IsLeftPanelVisible = true;
                    topBarButtonsState.IsAllButtonEnabled = true;
                    topBarButtonsState.IsEnabledShare = false;
                    topBarButtonsState.IsEnabledQuickCompare = false;
                    topBarButtonsState.IsEnabledCrop = !isTrash;
                    topBarButtonsState.IsCatalogNavigationEnabled = false;
                    break;
                // Manage view enables crop only outside the trash and disables sharing, but crop
                // stays hidden whenever the defaults hid it.
                case NavigationToViewEnum.ManageView:
                    topBarButtonsState.IsEnabledCrop = !isTrash;
                    topBarButtonsState.IsEnabledShare = false;
                    break;
            }
        }
    }
}
