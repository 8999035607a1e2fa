/*
 * Supplies the sort types for the base menu: every SortTypeEnum value except Unknown,
 * VideoDuration and VideoFrameRate, in the order EnumHelper returns them.
 */
using System.Collections.Generic;
using System.Linq;

using Luminar.DAM.Infrastructure.Enums;

namespace Luminar.UI.Models.Sorting
{
	public class DefaultSortSettingsMenuItems : SortSettingsMenuItems
	{
		protected override IEnumerable<SortTypeEnum> GetSortTypes()
		{
			return Common.Infrastructure.Common.EnumHelper<SortTypeEnum>.GetValues()
				.Where(static type =>
				{
					switch (type)
					{
						case SortTypeEnum.Unknown:
						case SortTypeEnum.VideoDuration:
							return false;

						default:
							return type != SortTypeEnum.VideoFrameRate;
					}
				});
		}
	}
}
