/*
 * Turns effect descriptions into the effect models that a filter shows. CreateEffect picks a model
 * class from the DTO's EffectType and hands each model the parent filter and the shared brush
 * history manager. Sliders and icon toggle buttons go through helpers that look at the effect or
 * parameter name. Texture entries are told apart by the runtime type of OptionalData. Any effect
 * type not handled here ends in a NotImplementedException.
 */
using System;
using System.Collections.Generic;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Filters.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Filters;
using Luminar.Filters.Models.Effects;
using Luminar.Filters.DataModels;
using Luminar4.Filters.DataModels;
using Luminar4.Filters.Models.Effects;
using MiplWrapper;

namespace Luminar4.Filters.Factories
{
    public class EffectsFactory : IEffectsFactory
    {
        private readonly IBrushHistoryManager _brushHistoryManager;
        /// <summary>
        /// Parameter name that CreateIconToggleButtonModel matches exactly to pick the auto
        /// vertical alignment model.
        /// </summary>
        private const string AutoVerticalAlignmentParam = "AutoCameraTransformCorrectionOn"; 

        public EffectsFactory(IBrushHistoryManager brushHistoryManager)
        {
            _brushHistoryManager = brushHistoryManager;
        }

        #region Implementation of IEffectsFactory
        /// <summary>
        /// Every model receives the same _brushHistoryManager from the constructor, so all effects
        /// built by one factory share one brush history.
        /// </summary>
        public IEffectModel CreateEffect(IEffectDTO effect, IFilterModel parent)
        {
            switch (effect.EffectType)
            {
                case EffectType.slider:
                    return CreateSliderModel(parent, effect);
                case EffectType.comboBox:
                    return new ComboBoxModel(parent, effect, _brushHistoryManager);
                case EffectType.titledComboBox:
                    return new TitledComboBoxModel(parent, effect, _brushHistoryManager);
                case EffectType.tripleButton:
                    return new TripleButtonModel(parent, effect, _brushHistoryManager);
                case EffectType.radioButton:
                    return new RadioButtonModel(parent, effect, _brushHistoryManager);
                case EffectType.checkBox:
                    return new CheckBoxModel(parent, effect, _brushHistoryManager);
                case EffectType.toggleButton:
                    return new ToggleButtonModel(parent, effect, _brushHistoryManager);
                case EffectType.autoDevelopButtonModel:
                    return new AutoDevelopButtonModel(parent, effect, _brushHistoryManager);
                case EffectType.iconToggleButton:
                    return CreateIconToggleButtonModel(parent, effect);
                // OptionalData decides the model: a string or null gives a TextureDataModel, and a
                // List<float> gives a CurvesDataModel.
                case EffectType.textureDataModel:
                {
                    if (effect.OptionalData is string)
                        return new TextureDataModel(parent, effect, _brushHistoryManager);
                    if (effect.OptionalData is List<float>)
                    { 
                        return new CurvesDataModel(parent, effect, _brushHistoryManager);
                    }
                    if (effect.OptionalData == null)
                    {
                        return new TextureDataModel(parent, effect, _brushHistoryManager);
                    }

                    // Any other OptionalData type leaves the switch and reaches the exception
                    // below.
                    break;
                }
            }

            throw new NotImplementedException("Type effect not implemented.");
        }

        #endregion

        #region Private methods

        private SliderModel CreateSliderModel(IFilterModel parent, IEffectDTO effect)
        {
            // Only this exact effect name gets ToneEffectModel, which shows values with two
            // decimals; every other slider gets a plain SliderModel.
            if (effect.EffectName == "MIPLExposureEffect")
                return new ToneEffectModel(parent, effect, _brushHistoryManager);

            return new SliderModel(parent, effect, _brushHistoryManager);
        }
        
        private IconToggleButtonModel CreateIconToggleButtonModel(IFilterModel parent, IEffectDTO effect)
        {
            // Any other parameter name returns null, and CreateEffect passes that null straight to
            // its caller.
            if (effect.ParamName == AutoVerticalAlignmentParam)
            {
                return new AutoVerticalAlignmentModel(parent, effect, _brushHistoryManager);
            }
            
            return null;
        }
        

        #endregion
    }
}
