/*
 * Builds ready-made ControlSettings for the two image views that share the hand control. The
 * single image view gets compare, quick compare, a double-click action and optional zoom on click,
 * while the picker view has compare turned off.
 */
using System;
using Common.ImageView.Models;
using Common.Infrastructure.Enums;

namespace Luminar.DAM.MainContent.Helpers
{
	public static class ControlSettingsHelper
	{
		#region Methods
		/// <summary>
		/// canZoomOnClick defaults to false, so callers must pass true to get zoom on click.
		/// </summary>
		public static ControlSettings CreateSingleImageViewSettings(Action doubleClickAction,
			bool canZoomOnClick = false)
        {
            var settings = new ControlSettings
            {
                ControlType = NavigationToViewEnum.SingleImageView,
				IsCanCompare = true,
                IsCanQuickCompare = true,
                DoubleClickAction = doubleClickAction,
                IsCanZoomOnClick = canZoomOnClick,
            };

			return settings;
		}

		/// <summary>
		/// Leaves DoubleClickAction and zoom on click at their default values.
		/// </summary>
		public static ControlSettings CreatePickerSettings()
		{
			var settings = new ControlSettings
			{
				ControlType = NavigationToViewEnum.PickerView,
				IsCanCompare = false,
				IsCanQuickCompare = false
			};

			return settings;
		}
		#endregion
	}
}
