/*
 * Copies every listed member of an existing EffectDTO into a new NormalizedEffectDTO and adds
 * NormalizedValue, which starts as NaN. The converter and history delegates are copied by
 * reference, so the copy converts values exactly as its source does.
 */
namespace Common.Core.DTO
{
    /// <summary>
    /// An effect whose value is stored normalized, as raw white balance is: NormalizedValue holds the stored value and the copied effect's converters turn it into the model value.
    /// </summary>
    public class NormalizedEffectDTO : EffectDTO
    {
        public NormalizedEffectDTO(EffectDTO effect)
        {
            Name = effect.Name;
            MinValue = effect.MinValue;
            MaxValue = effect.MaxValue;
            Default = effect.Default;
            Value = effect.Value;
            IsHidden = effect.IsHidden;
            IsNonLinearForRaw = effect.IsNonLinearForRaw;
            DefaultForNonlinearRaw = effect.DefaultForNonlinearRaw;
            SliderBackgroundList = effect.SliderBackgroundList;
            OptionalData = effect.OptionalData;
            OptionalDataDefault = effect.OptionalDataDefault;
            OptionalDataInfo = effect.OptionalDataInfo;
            OptionalDataType = effect.OptionalDataType;
            State = effect.State;
            EffectType = effect.EffectType;
            ActionDelay = effect.ActionDelay;
            ConverterToMipl = effect.ConverterToMipl;
            GetHistoryValue = effect.GetHistoryValue;
            ConverterFromUIToModel = effect.ConverterFromUIToModel;
            ConverterToUI = effect.ConverterToUI;
            ConverterToModel = effect.ConverterToModel;
            DoNotReset = effect.DoNotReset;
            LayerID = effect.LayerID;
            FilterID = effect.FilterID;
            EffectID = effect.EffectID;
            ParamName = effect.ParamName;
            EffectName = effect.EffectName;
            // A source that is already normalized passes on its NormalizedValue. A plain EffectDTO
            // leaves the value at NaN.
            if (effect is NormalizedEffectDTO normalized)
            {
                NormalizedValue = normalized.NormalizedValue;
            }
        }

        /// <summary>
        /// NaN never equals itself, so a test for the initial value must use double.IsNaN rather
        /// than ==.
        /// </summary>
        public double NormalizedValue { get; set; } = double.NaN;
    }
}
