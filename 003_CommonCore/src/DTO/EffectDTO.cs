/*
 * Holds one adjustable effect parameter: its numeric range, current and default values, optional
 * non-numeric data, and converter delegates that translate values between UI, model and engine
 * form. Clone makes a memberwise copy and then replaces the list and the optional data objects, so
 * the copy holds them separately while it keeps sharing the converter delegates. State is a Guid
 * token that ChangeState renews and SetStateFromHistory restores. IsEffectChanged compares current
 * data with the defaults in a way chosen by OptionalDataType. GetValue and the SetXxxToModel
 * methods go through the converters when they are set and otherwise fall back to a plain numeric
 * cast.
 */
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Common;
using Common.Infrastructure.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Core.DTO
{
    public class EffectDTO : IEffectDTO, IEffectMIPL
    {
        public string Name { get; set; }

        public double MinValue { get; set; }
        public double MaxValue { get; set; }
        public double Default { get; set; }
        public double Value { get; set; }
        public bool IsHidden { get; set; }
        public bool IsNonLinearForRaw { get; set; }
        public double DefaultForNonlinearRaw { get; set; }
        public List<string> SliderBackgroundList { get; set; }

        public object OptionalData { get; set; }
        public object OptionalDataDefault { get; set; }
        public object OptionalDataInfo { get; set; }
        public OptionalDataTypes OptionalDataType { get; set; }
        /// <summary>
        /// The setter is protected, so from outside only ChangeState and SetStateFromHistory can
        /// change this token.
        /// </summary>
        public Guid State { get; protected set; }
        public EffectType EffectType { get; set; }
        public TimeSpan ActionDelay { get; set; }
        public Func<IEffectDTO, float> ConverterToMipl { get; set; }
        public Func<double, string> GetHistoryValue { get; set; }
        public Func<double, IEffectDTO, double> ConverterFromUIToModel { get; set; }
        public Func<double, IEffectDTO, double> ConverterToUI { get; set; }
        public Func<float, IEffectDTO, double> ConverterToModel { get; set; }

        public object Clone()
        {
            // MemberwiseClone copies every field shallowly, delegates and references included; the
            // lines below replace the reference-typed data so the copy does not share the same
            // list or optional data objects with the original.
            var copy = (EffectDTO)MemberwiseClone();

            // A new list is always assigned, so the copy gets an empty list, not null, when the
            // source list is null.
            copy.SliderBackgroundList = new List<string>();
            // copy.OptionalDataType already equals this instance's type after the memberwise copy,
            // so either could be passed here.
            copy.OptionalDataInfo = CopyOptionalData.CopyOptionalDataInfo(OptionalDataInfo, copy.OptionalDataType);
            copy.OptionalDataDefault = CopyOptionalData.Copy(OptionalDataDefault, copy.OptionalDataType);
            copy.OptionalData = CopyOptionalData.Copy(OptionalData, copy.OptionalDataType);

            if (SliderBackgroundList != null)
                copy.SliderBackgroundList.AddRange(SliderBackgroundList);

            return copy;
        }

        public void ChangeState()
        {
            State = Guid.NewGuid();
        }

        public bool IsEffectChanged()
        {
            // An effect flagged DoNotReset always reports itself as unchanged, whatever its data.
            if (DoNotReset)
                return false;

            switch (OptionalDataType)
            {
                case OptionalDataTypes.None:
                    // Exact double comparison: Value 0.5 against Default 0.5 gives false, but any
                    // tiny difference counts as a change.
                    return Value != Default;

                case OptionalDataTypes.Multichannel:
                case OptionalDataTypes.Gradient:
                    string data = OptionalData as string;
                    string defaultData = OptionalDataDefault as string;
                    // Null and empty on both sides count as unchanged, so null against "" is not a
                    // change; otherwise plain string inequality decides, e.g. "a" against null
                    // gives true.
                    return !(string.IsNullOrEmpty(data) && string.IsNullOrEmpty(defaultData)) &&
                           data != defaultData;

                case OptionalDataTypes.Scalars:
                    var listData = OptionalData as List<float>;
                    var listDataDefault = OptionalDataDefault as List<float>;
                    // If either side is missing or is not a List<float>, the effect is reported as
                    // unchanged.
                    if (listData == null || listDataDefault == null)
                        return false;
                    // Both lists are sorted before comparing, so order is ignored ({2,1} equals
                    // {1,2}), but duplicate counts matter ({1,1,2} differs from {1,2}).
                    var isSame = listData
                        .OrderBy(x => x)
                        .SequenceEqual(listDataDefault.OrderBy(x => x));
                    return !isSame;

                default:
                    // Any other data type never counts as changed.
                    return false;
            }
        }

        /// <summary>
        /// The engine's value (or default) as the model's, through ConverterToModel when it is set.
        /// </summary>
        public void SetMiplValueToModel(float value)
        {
            Value = ConverterToModel?.Invoke(value, this) ?? value;
        }

        public void SetDefaultValueToModel(float value)
        {
            // Same conversion as SetMiplValueToModel, but the result is stored in Default instead
            // of Value.
            Default = ConverterToModel?.Invoke(value, this) ?? value;
        }

        public void SetStateFromHistory(Guid guid)
        {
            State = guid;
        }

        public float GetValue()
        {
            if (ConverterToMipl != null)
            {
                // A set converter takes precedence; without one, Value is narrowed to float and
                // loses any precision beyond float.
                return ConverterToMipl(this);
            }

            return (float)Value;
        }

        public bool DoNotReset { get; set; }

        public uint LayerID { get; set; }
        public uint FilterID { get; set; }
        public uint EffectID { get; set; }
        public string ParamName { get; set; }
        public string EffectName { get; set; }
    }
}
