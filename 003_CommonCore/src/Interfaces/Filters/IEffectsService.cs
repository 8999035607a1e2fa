using System.Collections.Generic;
using Common.Core.DataModels;
using MiplWrapper;

namespace Common.Core.Interfaces.Filters
{
	/// <summary>
	/// Internal view of an effect, addressed by layer, filter and effect ids. GetValue returns a
	/// float, matching the float taken by SetEffectParameter.
	/// </summary>
	internal interface IEffectMIPL
	{
		uint LayerID { get; }
		uint FilterID { get; }
		uint EffectID { get; }
		string ParamName { get; }
		string EffectName { get; }
		object OptionalData { get; }
		float GetValue();
	}

	/// <summary>
	/// Returns the parameter list for an effect identifier string.
	/// </summary>
	public interface IEffectParameterFactory
	{
		List<IMiplParameter> GetEffectParameters(string identifierEffect);
	}
	/// <summary>
	/// Сервис для работы с *Фильтрами и *эффектами из интерфейса Editora.
	/// *в дальнейшем создании примесей слоев, будут переработаны на эффекты и примеси в сервисе LayersManager
	/// </summary>
	public interface IEffectsService
	{
		void SetOptionalDataEffect(IEffectDTO effect);
		/// <summary>
		/// Обновляет значения <see cref="IEffectDTO"/> в зависимости от ее типа, например <see cref="FloatWithDefaultEffect"/> по-разному для MIPL обновится.
		/// </summary>
		/// <param name="effect">Эффект, который обновится.</param>
		void UpdateEffect(IEffectDTO effect);

		/// <summary>
		/// Clears effect updates held back by an effect's ActionDelay.
		/// </summary>
		void ClearDelayedEffects();
	}
}
