/*
 * Turns filter callbacks into two parameterless events, one for effect parameter changes and one
 * for mask changes.
 */
using System;
using Common.Infrastructure.Interfaces.Filters;

namespace Luminar5.EducationCenter.Models
{
    class UserAction : IUserAction
    {
        public event Action UserChangedEffectParameter;

        public event Action UserChangedMask;

        /// <summary>
        /// paramName is ignored, so every parameter change raises the same event.
        /// </summary>
        public void EffectParameterChanged(string paramName)
        {
            UserChangedEffectParameter?.Invoke();
        }

        public void MaskChanged()
        {
            UserChangedMask?.Invoke();
        }
    }
}
