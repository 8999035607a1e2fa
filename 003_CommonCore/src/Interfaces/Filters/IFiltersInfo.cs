using System.Collections.Generic;
using System.IO;
using MiplWrapper;
using Common.Core.DataModels;
using Common.Infrastructure.Models.FlipRotate;

namespace Common.Core.Interfaces.Filters
{
	/// <summary>
	/// Содержит информацию по корректировкам, категорим для
	/// Группы(Preset) и всех возможных корректировок(всех фильтров)
	/// </summary>
	public interface IFiltersInfo
	{
		/// <summary>
		/// Содержит полную информацию обо всех корректировках(фильтрах)
		/// *Это фильтры применяемые сервисе для обработки слоев и прочих действий
		/// *не путать с фильтрами категорий
		/// Для обращения по имени использовать AdjustmentLayersInfoCollection.Instance.GetAdjustmentLayerInfoByFilterName(name);
		/// Для обращения по идентификатору использовать AdjustmentLayersInfoCollection.Instance.AdjustmentLayersInfo[identifier];
		/// </summary>
		List<AdjustmentLayerInfo> AllLayerInfos { get; }

		/// <summary>
		/// По сути список с категориями для группы, содержит только кагеории,
		/// Нет фильтров.
		/// Bsxmpllst.xml
		/// </summary>
		List<CategoryInfo> CategoryInfo { get; }

		/// <summary>
		/// Загрузка файла с корректировками(фильтрами)
		/// </summary>
		/// <param name="pathToImageDirectory">Путь до картинок хранится в самом XML</param>
		void Load(Stream stream, string pathToImageDirectory = null, bool isAddAllFilters = true);

		/// <summary>
		/// Loads the program's own filters information, from where the program keeps it.
		/// </summary>
		void Load();

		/// <summary>
		/// Получение информации по примеси фильтра по имени
		/// </summary>
		/// <param name="filterName">Имя фильтра</param>
		AdjustmentLayerInfo GetAdjustmentLayerInfoByFilterName(string filterName);

		/// <summary>
		/// Получение примеси по идентификатору у имени
		/// </summary>
		AdjustmentLayerInfo GetAdjustmentLayerInfo(string filterIdentifier);
	}
}
