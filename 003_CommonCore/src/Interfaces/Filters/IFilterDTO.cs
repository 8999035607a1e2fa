using System.Collections.Generic;
using System.Windows.Media.Imaging;
using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces.Filters
{
	/// <summary>
	/// Фильтр хранит в себе линейрый список эффектов.
	/// *Завернутый фильтр - когда соодержит вложенный фильтр(ы)
	/// </summary>
	public interface IFilterDTO : ILayout, System.ICloneable
	{
		Common.Infrastructure.Enums.Filters FilterType { get; }
		BitmapSource ImageMask { get; set; }
		List<IEffectDTO> Effects { get; }
		/// <summary>
		/// The effects with those of the sub-filters, nested ones included.
		/// </summary>
		List<IEffectDTO> GetFullListEffects();
		/// <summary>
		/// The effect of the given parameter; null when the filter has none.
		/// </summary>
		IEffectDTO GetEffect(string paramName);
		/// <summary>
		/// SubFilters is settable, unlike Effects, so the whole nested list can be replaced.
		/// </summary>
		List<IFilterDTO> SubFilters { get; set; }
		uint ParentID { get; } //это поле нужно для обработки действий пользователя, иное применение нежелательно
		uint ParentLayerID { get; } //слой того же типа, что его слои
		bool IsFilterWrapped { get; }
		bool IsFilterUnchangeable { get; }
	}

	/// <summary>
	/// Internal link from a filter to its group and its uint id.
	/// </summary>
	internal interface IFilterMIPL
	{
		IFiltersGroupMIPL Parent { get; }
		uint ID { get; }
	}
}
