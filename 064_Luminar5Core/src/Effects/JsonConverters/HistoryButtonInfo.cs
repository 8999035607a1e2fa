/*
 * Describes the history tab button. Create builds it through the tabs factory and passes only the
 * hint, so the button type given to the constructor is not used there.
 */
using Common.Core.Enums;
using Luminar.Filters.Tabs;
using Luminar.Filters.Tabs.Buttons;
using Luminar5.Core.Effects.EffectsGroups.DataModels;

namespace Luminar5.Core.Effects.JsonConverters
{
	internal class HistoryButtonInfo : ButtonInfo
	{
		public HistoryButtonInfo(ButtonType identifier, string hint) : base(identifier, hint)
		{
		}

		public override ITabButton<IEditTabViewModel> Create()
		{
			return TabsFactory.CreateHistoryButton(Hint);
		}
	}
}
