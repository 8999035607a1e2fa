/*
 * Builds ControlSettings presets for the image view. The single-image preset allows comparison and
 * quick comparison, and takes a caller-supplied double-click action and an optional zoom on click.
 * The picker preset turns both comparison modes off.
 */
using System;
using Common.ImageView.Models;
using Common.Infrastructure.Enums;

namespace Luminar4.MainContent.Helpers
{
    public static class ControlSettingsHelper
    {
        /// <summary>
        /// canZoomOnClick defaults to false, so callers that omit it get no zoom on click.
        /// </summary>
        public static ControlSettings CreateSingleImageViewSettings(Action doubleClickAction, bool canZoomOnClick = false)
        {
            return new ControlSettings
            {
                ControlType = NavigationToViewEnum.SingleImageView,
                IsCanCompare = true,
                IsCanQuickCompare = true,
                DoubleClickAction = doubleClickAction,
                IsCanZoomOnClick = canZoomOnClick
            };
        }

        public static ControlSettings CreatePickerSettings()
        {
            return new ControlSettings()
            {
                ControlType = NavigationToViewEnum.Picker,
                IsCanCompare = false,
                IsCanQuickCompare = false,
            };
        }

    }
}
