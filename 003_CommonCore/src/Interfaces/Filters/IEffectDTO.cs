using Common.Infrastructure.Enums;
using System;
using System.Collections.Generic;

namespace Common.Core.Interfaces.Filters
{
	/// <summary>
	/// Интерфейс для передачи данных в UI и сохранения их в модели
	/// </summary>
	public interface IEffectDTO : ICloneable
	{
		/// <summary>
		/// ICloneable.Clone returns object, so callers cast the copy back to IEffectDTO.
		/// </summary>
		string Name { get; }
		string ParamName { get; }
		string EffectName { get; }
		/// <summary>
		/// Range, default and value are read-only here. Value changes go through the effects
		/// service and the converters below.
		/// </summary>
		double MinValue { get; }
		double MaxValue { get; }
		double Default { get; }
		double Value { get; }

		/// <summary>
		/// Данное значение нужно для нелинейных параметров, которые, в случае, если изображения RAW-формата, то значения заменяются на новые
		/// И сделано это сделать в сервисе, т.к. в сервисе знаем формат изображения
		/// </summary>
		double DefaultForNonlinearRaw { get; }
		/// <summary>
		/// Был ли скрыт при построении графа MIPL или его состояние не сохраняется в модель данных, например при прошлом открытии UI был скрыт фильтр
		/// После открытия "devel", но после его использования нужно закрыть "devel".
		/// После закрытия проверяем все не выделенные в выбранный граф фильтры и эффекты в них и делаем их видимыми для будущих граф.
		/// </summary>
		bool IsHidden { get; set; }

		/// <summary>
		/// изменились ли данные (для корректности undo-redo при возвращении движка истории к "состоянию 0).
		/// </summary>
		bool IsEffectChanged();
		/// <summary>
		/// Меняет состояние <see cref="State"/> для <see cref="EffectDTOBase"/> и <see cref="OptionalData"/> для
		/// <see cref="EffectWithSliderViewModel"/>. Используется только при добавлении в историю.
		/// </summary>
		void ChangeState();

		/// <summary>
		/// Проверяет изменилось ли состояние эффекта и если да, то обновляет его.
		/// </summary>
		/// <param name="guid">Идентификатор, описывающий состояние эффекта.</param>
		void SetStateFromHistory(Guid guid);
		/// <summary>
		/// OptionalData and its default and info are untyped objects. OptionalDataType describes
		/// which kind is held.
		/// </summary>
		object OptionalData { get; set; }
		object OptionalDataDefault { get; set; }
		object OptionalDataInfo { get; set; }
		/// <summary>
		/// State is a read-only Guid. ChangeState replaces it, and SetStateFromHistory compares
		/// against a Guid taken from history.
		/// </summary>
		Guid State { get; }
		List<string> SliderBackgroundList { get; }
		OptionalDataTypes OptionalDataType { get; }
		EffectType EffectType { get; }
		bool IsNonLinearForRaw { get; set; }
		bool DoNotReset { get; }
		/// <summary>
		/// ActionDelay is a settable TimeSpan.
		/// </summary>
		TimeSpan ActionDelay { get; set; }

		/// <summary>
		/// ConverterToMipl yields a float for the engine, and ConverterToModel takes a float back.
		/// The UI converters work on doubles.
		/// </summary>
		Func<IEffectDTO, float> ConverterToMipl { get; set; }
		Func<double, IEffectDTO, double> ConverterToUI { get; set; }
		Func<double, IEffectDTO, double> ConverterFromUIToModel { get; set; }
		Func<float, IEffectDTO, double> ConverterToModel { get; set; }
		/// <summary>
		/// Formats a double value for display in history.
		/// </summary>
		Func<double, string> GetHistoryValue { get; set; }
	}
}
