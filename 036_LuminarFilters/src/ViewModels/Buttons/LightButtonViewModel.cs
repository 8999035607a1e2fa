/*
 * Toggle button that shows or hides a light by switching its effect value between 0 (shown) and 10
 * (hidden), and forwards every change of that effect value to its own ValueChanged listeners.
 */
using Common.Infrastructure.Extensions;
using Luminar.Filters.Dto.Data;
using Luminar.Filters.Models;
using System;

namespace Luminar.Filters.ViewModels.Buttons
{
    /// <exclude />
    public class LightButtonViewModel : ToggleButtonViewModel
    {
        private readonly EffectModel _effectModel;

        /// <exclude />
        public event Action<double> ValueChanged;

        /// <exclude />
        public bool Value => _effectModel.Value == 0;

        private const double ShowValue = 0;
        private const double HideValue = 10;

        /// <exclude />
        public LightButtonViewModel(EffectModel effectModel) : base (effectModel)
        {
            _effectModel = effectModel;
            // The handler is attached for as long as the effect model holds it; this class never
            // detaches it.
            _effectModel.ValueChanged += OnValueChanged;
        }

        /// <exclude />
        public void ShowHideLight()
        {
            // Only exactly 10 counts as hidden: 10 becomes 0, while 0, or for example 4, becomes
            // 10.
            var newValue = _effectModel.Value == HideValue ? ShowValue : HideValue;
            _effectModel.UpdateValue(newValue);
        }

        private void OnValueChanged()
        {
            ValueChanged?.Invoke(_effectModel.Value);
        }

        /// <exclude />
        public override string GetParamName()
        {
            return _effectModel.ParamName;
        }
    }
}
