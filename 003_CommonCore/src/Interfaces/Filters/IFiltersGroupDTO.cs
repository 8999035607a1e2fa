using System.Collections.Generic;
using Common.Infrastructure.Enums;

namespace Common.Core.Interfaces.Filters
{
	public interface IFiltersGroupDTO
	{
		uint ID { get; } //айди слоя-группы, у которой есть применённая группа фильтров
		int IdGroup { get; } //айди группы фильтров (взят с LCP-я)
		string Name { get; set; }
		/// <summary>
		/// Amount is a double here. SetFiltersAmount takes a float.
		/// </summary>
		double Amount { get; set; }
		List<IFilterDTO> Filters { get; }
		string Uuid { get; }
		bool IsFavorite { get; set; }
		string PresetFilePath { get; set; }
		bool IsCompositePreset { get; set; }
		/// <summary>
		/// Typed Clone, not ICloneable, so the copy needs no cast.
		/// </summary>
		IFiltersGroupDTO Clone();
	}

	/// <summary>
	/// Свойства группы скрыты. Есть только необходимые для слоя-группы
	/// </summary>
	public interface IFiltersGroupMIPL
	{
		uint LayerID { get; set; }
		string GroupIdentifier { get; }
		/// <summary>
		/// Priority is a byte, 0 to 255.
		/// </summary>
		byte Priority { get; }
		string Uuid { get; }
	}
}
