/*
 * Describes a local masking tab button with a settable list of filter types. Create passes that
 * list and the hint to the tabs factory to build the button.
 */
using System.Collections.Generic;
using Common.Core.Enums;
using Common.Infrastructure.Enums;
using Luminar.Filters.Tabs;
using Luminar.Filters.Tabs.Buttons;

namespace Luminar5.Core.Effects.EffectsGroups.DataModels
{
	internal class LocalMaskingButtonInfo : ButtonInfo
	{
		public List<FilterType> Filters { get; set; }

		public LocalMaskingButtonInfo(ButtonType identifier, string hint) : base(identifier, hint)
		{
		}

		public override ITabButton<IEditTabViewModel> Create()
		{
			return TabsFactory.CreateLocalMaskingButton(Filters, Hint);
		}
	}
}
