/*
 * Presents a parent FilterModel's overall strength as a 0 to 100 slider effect, converting to and
 * from the 0 to 1 fraction the parent stores. Init reads the parent at construction and again on
 * UpdateModel. PreviewUpdateValue pushes a value to the parent without storing it, and UpdateValue
 * commits the stored value. The Value setter, SetVisualValue and Reset change only local state and
 * raise ValueChanged.
 */
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.Enums;
using Common.Localizer.Helpers;
using MiplWrapper;
using MiplWrapper.Interfaces;
using System;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using IColorProcessor=MiplWrapper.Interfaces.IColorProcessor;

namespace Luminar.Filters.Models
{
    public class FiltersAmountModel : IEffectModel
    {
        /// <summary>
        /// Percent value in the 0 to 100 range; the parent holds the same amount as a fraction.
        /// </summary>
        private double _value;

        /// <summary>
        /// Last committed value; Init, UpdateValue, SetVisualValue and Reset each set it equal to
        /// _value.
        /// </summary>
        private double _originalValue;

        private FilterModel ParentFilter { get; set; }

        /// <summary>
        /// Set to true by any Value assignment and stays true even if the value returns to Default,
        /// until Init, SetVisualValue or Reset recompute it.
        /// </summary>
        public bool IsValueChanged { get; private set; }

        public event Action ValueChanged;

        public event Action ValueUIChanged;

        public event Action ValueModelChanged;

        public FiltersAmountModel(FilterModel filter)
        {
            ParentFilter = filter;
            Init();
        }

        #region Interfaces implementation
        public string ParamName
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string EffectName
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public string Name
        {
            get
            {
                return "Filters Amount".Translate();
            }
        }

        public double MinValue
        {
            get
            {
                return 0;
            }
        }

        public double MaxValue
        {
            get
            {
                return 100;
            }
        }

        public double Default
        {
            get
            {
                return 100;
            }
        }

        public double OriginalValue
        {
            get
            {
                return _originalValue;
            }
            private set
            {
                _originalValue = value;
            }
        }

        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                IsValueChanged = true;
                RaiseValueChanged();
            }
        }

        private double _valueUI;
        public double ValueUI
        {
            get
            {
                return _valueUI;
            }
            private set
            {
                _valueUI = value;
            }
        }

        public double ValueModel { get => _valueModel; private set => _valueModel = value; }

        public Brush SliderBackground
        {
            get
            {
                return new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4B5660"));
            }
        }

        /// <summary>
        /// Sends nextValue / 100 to the parent, so 60 becomes 0.6, but leaves _value unchanged.
        /// IsValueChanged can only move from false to true here.
        /// </summary>
        public void PreviewUpdateValue(double nextValue, OverlayPixelsTypeEnum pixelsType = OverlayPixelsTypeEnum.OverlayPixelsOriginal)
        {
            ParentFilter.PreviewUpdateFiltersAmount(nextValue / 100d);
            if (!this.IsValueChanged) { this.IsValueChanged = nextValue != this.Default; };
        }

        /// <summary>
        /// The DTO argument is not read; the amount is reread from the parent before listeners are
        /// notified.
        /// </summary>
        public void UpdateModel(IEffectDTO effect)
        {
            Init();
            RaiseValueChanged();
        }

        /// <summary>
        /// Commits the stored percent as a fraction and makes it the new original. No ValueChanged
        /// event is raised.
        /// </summary>
        public void UpdateValue(bool saveToHistory = true)
        {
            this._originalValue = this._value;
            ParentFilter.UpdateFiltersAmount((_value) / 100d);
        }

        /// <summary>
        /// Local only: the parent keeps its amount until UpdateValue runs.
        /// </summary>
        public void SetVisualValue(double value)
        {
            _value = value;
            _originalValue = value;
            this.IsValueChanged = (Value != Default);
            RaiseValueChanged();
        }

        /// <summary>
        /// Returns to 100 locally without informing the parent.
        /// </summary>
        public void Reset()
        {
            _value = Default;
            _originalValue = _value;
            IsValueChanged = false;
            RaiseValueChanged();
        }

        private void RaiseValueChanged()
        {
            ValueChanged?.Invoke();
        }
        #endregion

        private void Init()
        {
            // Converts the parent fraction to a percent, so 0.4 gives 40, which then also becomes
            // the original value.
            _value = ParentFilter.GetFiltersAmount() * 100d;
            _originalValue = _value;
            IsValueChanged = (Value != Default);
        }

        /// <summary>
        /// ValueUI and ValueModel are independent of Value, and each setter raises only its own
        /// event.
        /// </summary>
        public void SetValueUI(double value)
        {
            this._valueUI = value;
            ValueUIChanged?.Invoke();
        }

        private double _valueModel;

        public void SetValueModel(double value)
        {
            this._valueModel = value;
            ValueModelChanged?.Invoke();
        }
    }
}
