/*
 * Adapts an effect's data object for effects whose value is an arbitrary object rather than a
 * number. Reads and writes pass straight through to the current effect data. The OptionalData
 * setter marks the model as changed and raises OptionalDataChanged. Previews and commits are
 * handed to the parent filter. Reset restores the default data and the info captured at
 * construction.
 */
using Common.Filters.Interfaces;
using Luminar.Core.Filters.Models;
using System.Windows.Media;

using Common.Core.Interfaces.Filters;
using MiplWrapper;

namespace Luminar.Filters.Models.Effects
{
    public class OptionalDataModel : IEffectModel
    {
        #region  events


        public event System.Action OptionalDataChanged;

        public event System.Action OptionalDataReset;

        public event System.Action ValueChanged;

        public event System.Action ValueUIChanged;

        public event System.Action ValueModelChanged;

        #endregion

        /// <summary>
        /// Snapshot of OptionalDataInfo taken in the constructor. UpdateModel does not refresh it,
        /// so after a model swap Reset still restores the info read from the first effect data.
        /// </summary>
        private object _optionalDataInfoOriginal;

        internal IEffectDTO EffectData { get; private set; }

        internal FilterModel ParentFilter { get; }

        public bool IsValueChanged { get; private set; }

        public OptionalDataModel(FilterModel filter, IEffectDTO effect)
        {
            ParentFilter = filter;
            EffectData = effect;
            _optionalDataInfoOriginal = EffectData.OptionalDataInfo;
            // The changed flag starts from the effect data itself, so a model built over an
            // already edited effect begins as changed.
            IsValueChanged = effect.IsEffectChanged();
        }
        string IEffectModel.Name => EffectData.EffectName;

        public string ParamName => EffectData.ParamName;

        public string EffectName => EffectData.EffectName;

        public double MinValue => throw new System.NotImplementedException();

        public double MaxValue => throw new System.NotImplementedException();

        public double Default => throw new System.NotImplementedException();

        public double OriginalValue => throw new System.NotImplementedException();

        internal string Name => EffectData.Name;

        internal object OptionalDataDefault => EffectData.OptionalDataDefault;

        internal object OptionalData
        {
            get => EffectData.OptionalData;
            set
            {
                // The write happens before the event, so subscribers reading OptionalData see the
                // new value.
                EffectData.OptionalData = value;
                IsValueChanged = true;

                RaiseOptionalDataChanged();
            }
        }

        internal object OptionalDataInfo
        {
            get => EffectData.OptionalDataInfo;
            set => EffectData.OptionalDataInfo = value;
        }

        public double Value { get => throw new System.NotImplementedException(); set => throw new System.NotImplementedException(); }

        public Brush SliderBackground => throw new System.NotImplementedException();

        public double ValueUI => throw new System.NotImplementedException();

        public double ValueModel => throw new System.NotImplementedException();

        /// <summary>
        /// Same write and flag as the OptionalData setter but raises no event, for callers that
        /// refresh listeners themselves.
        /// </summary>
        public void UpdateOptionalDataWithoutRaisingEvent(object value)
        {
            EffectData.OptionalData = value;
            IsValueChanged = true;
        }


        /// <summary>
        /// Swaps in new effect data and notifies listeners, but leaves IsValueChanged and the
        /// original info snapshot as they were.
        /// </summary>
        public void UpdateModel(IEffectDTO effect)
        {
            EffectData = effect;
            RaiseOptionalDataChanged();
        }

        /// <summary>
        /// Passes the candidate data to the parent filter without writing it to EffectData or
        /// touching IsValueChanged.
        /// </summary>
        public void PreviewUpdateValue(object newOptionalData)
        {
            ParentFilter.PreviewSetOptionalData(EffectData, newOptionalData);
        }

        /// <summary>
        /// Commits whatever optional data EffectData currently holds. saveToHistory defaults to
        /// true.
        /// </summary>
        public void UpdateValue(bool saveToHistory = true)
        {
            ParentFilter.SetOptionalDataEffect(EffectData, saveToHistory);
        }
        public void UpdateInfo()
        {
            ParentFilter.SetOptionalDataInfoEffect(EffectData);
        }

        /// <summary>
        /// The numeric argument is ignored and only the change event is raised.
        /// </summary>
        public void SetVisualValue(double value)
        {
            OptionalDataChanged?.Invoke();
        }

        public void Reset()
        {
            EffectData.OptionalData = EffectData.OptionalDataDefault;
            EffectData.OptionalDataInfo = _optionalDataInfoOriginal;
            IsValueChanged = false;
            // Reset is raised before Changed, so reset handlers run before listeners reread the
            // restored data.
            RaiseOptionalDataReset();
            RaiseOptionalDataChanged();
        }

        #region subscribers

        private void RaiseOptionalDataChanged()
        {
            OptionalDataChanged?.Invoke();
        }

        private void RaiseOptionalDataReset()
        {
            OptionalDataReset?.Invoke();
        }

        #endregion

        public void PreviewUpdateValue(double nextValue, OverlayPixelsTypeEnum pixelsType = OverlayPixelsTypeEnum.WhitePixels)
        {
            throw new System.NotImplementedException();
        }

        public void SetValueUI(double value)
        {
            throw new System.NotImplementedException();
        }

        public void SetValueModel(double value)
        {
            throw new System.NotImplementedException();
        }
    }
}
