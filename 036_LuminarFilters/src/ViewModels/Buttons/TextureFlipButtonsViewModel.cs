/*
 * Groups the horizontal and vertical flip checkboxes of the move-texture tool into one filter item
 * exposed for binding, each built over its own flip effect and tagged with its own analytics
 * event.
 */
using Luminar.Filters.Interfaces;
using System;
using Common.Infrastructure.Logics.Special;
using Luminar.Filters.Base;
using Luminar.Filters.Models;
using Luminar.Filters.ViewModels.Base;

namespace Luminar.Filters.ViewModels.Buttons
{
	public class TextureFlipButtonsViewModel : BaseFilterItem
	{
		#region Private fields

		private IFilterItem _flipVertical;
		private IFilterItem _flipHorizontal;
		private Boolean _isEnabled;

		#endregion

		#region Properties

		public Boolean IsEnabled
		{
			get { return _isEnabled; }
			set { SetProperty(ref _isEnabled, value); }
		}

		public IFilterItem FlipVerticaly
		{ 
			get { return _flipVertical; } 
			set { SetProperty(ref _flipVertical, value); }
		}

		public IFilterItem FlipHorizontal
		{
			get { return _flipHorizontal; }
			set { SetProperty(ref _flipHorizontal, value); }
		}

		#endregion

		/// <summary>
		/// The horizontal effect comes first in the parameters while the properties list vertical
		/// first; swapping the arguments would cross the checkboxes.
		/// </summary>
		public TextureFlipButtonsViewModel(EffectModel flipHEffect, EffectModel flipVEffect)
		{
			FlipHorizontal = new FlipCheckboxViewModel(flipHEffect, AnalyticsEventsEnum.MoveTextureFlipHorizontalEffect);
			FlipVerticaly = new FlipCheckboxViewModel(flipVEffect, AnalyticsEventsEnum.MoveTextureFlipVerticaltalEffect);
		}
	}
}
