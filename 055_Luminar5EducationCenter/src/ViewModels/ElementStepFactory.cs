/*
 * Builds the IElementStep that tracks one tutorial hint, choosing the class from the hint's type
 * string and, for filter and mask hints, from its filter name parsed as a FilterType. Each call
 * returns a new step that shares the injected hint executor; only crop steps also receive the
 * event aggregator and render manager. Unknown type strings, and filter hints whose name does not
 * parse, get an OnlyTextStep, which never raises StepExecuted.
 */
using System;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Logics.Special;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar5.EducationCenter.Models;
using Prism.Events;
using Unity;

namespace Luminar5.EducationCenter.ViewModels
{
    public class ElementStepFactory
    {
        [InjectionConstructor]
        public ElementStepFactory(IHintExecutor hintExecutor, IEventAggregator eventAggregator, IRenderManager renderManager)
        {
            _hintExecutor = hintExecutor;
            _eventAggregator = eventAggregator;
            _renderManager = renderManager;
        }

        public IElementStep Create(Hint hint)
        {
            // Type strings are compared case-sensitively, and a null HintType also lands in the
            // default branch.
            switch (hint.HintType)
            {
                case "brush":
                    return new BrushStep(_hintExecutor);
                case "mask":
                    // A mask hint with an unparseable filter name still gets a MaskStep, built
                    // with FilterType.Unknown.
                    return new MaskStep(GetFilterType(hint.HintFilter), _hintExecutor);
                case "export":
                    return new ExportStep(_hintExecutor);
                case "template":
                    return new TemplateStep(_hintExecutor);
                case "layer":
                    return new LayerStep(_hintExecutor);
                case "showEdits":
                    return new ShowEditsStep(_hintExecutor);
                case "generase":
                    return new GenEraseStep(_hintExecutor);
                case "filter":
                    return CreateFilterStep(hint);
                default:
                    return  new OnlyTextStep();
            }
        }

        private IElementStep CreateFilterStep(Hint hint)
        {
            FilterType filterType = GetFilterType(hint.HintFilter);
            switch (filterType)
            {
                case FilterType.Instrument:
                    // Instrument and natureGrad steps complete when the executor reports a mode
                    // change for that same filter type.
                    return new InstrumentStep(filterType, NavigationToViewEnum.InstrumentControlView, _hintExecutor);
                case FilterType.Crop:                    
                    return new CropStep(filterType, NavigationToViewEnum.LocalCropView, _hintExecutor, _eventAggregator, _renderManager);;
                case FilterType.natureGrad:                    //Gradient Overlay
                    return new InstrumentStep(filterType, NavigationToViewEnum.GradientOverlayContainerView, _hintExecutor);
                case FilterType.Unknown:
                    return new OnlyTextStep();
                case FilterType.CloneStampLegacy:
                    /*
                     * We have combination of brush and "Develop created" step.
                     * There isn't unity between step. That is the reason why use FilterStep instead of BrushStep. 
                     */
                    return new FilterStep(FilterType.ClonePro, _hintExecutor);
                default:
                    // Every other parsed filter completes on a user parameter change through
                    // FilterStep.
                    return new FilterStep(filterType, _hintExecutor);
            }
        }

        private static FilterType GetFilterType(string filterName)
        {
            // Enum.TryParse is case-sensitive here and also accepts numeric strings, returning
            // that number as a FilterType even when no member has that value. A null name or any
            // other text gives Unknown.
            if (Enum.TryParse(filterName, out FilterType result))
            {
                return result;
            }
            return FilterType.Unknown;
        }

        private readonly IHintExecutor _hintExecutor;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRenderManager _renderManager;
    }
}
