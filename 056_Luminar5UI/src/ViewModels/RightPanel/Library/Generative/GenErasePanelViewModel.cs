/*
 * Supplies the GenErase variant of the generative brush panel. It fixes the filter kind and the
 * freemium feature kind, and it drives a five-tip carousel from the removing state. The brush view
 * model reports removing changes through SetIsRemoving, which starts the tips when an erase begins
 * and ends them when it stops, then forwards the state to the base panel. IsControlInit and
 * IsShowTips work as a pair of opposite flags that ShowTips always flips together.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Localizer.Helpers;
using Common.Settings.Freemium;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Extensions.Generative;
using Luminar.DAM.Core.Interfaces;
using Luminar.UI.ViewModels;
using Luminar5.UI.Models.Modes.GenErase;
using Prism.Events;
using System.Collections.Generic;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    public class GenErasePanelViewModel : GenerativeBrushPanelViewModel
    {
        /// <summary>
        /// The tips view model built in the constructor shows these five in this order, so a new
        /// tip must also be added to that list.
        /// </summary>
        private const string Tip1 = "To get better resolution, select and erase just one object at a time.";
        private const string Tip2 = "Make sure to catch the shadow, reflection and all the parts of your object.";
        private const string Tip3 = "Seeing an 'inappropriate content' error message? Try to change the mask.";
        private const string Tip4 = "It’s best not to erase objects that are part of a noticeable pattern — like a row of trees, a line of people or dense buildings — as GenErase will try to match the pattern in the generated visuals.";
        private const string Tip5 = "Want another result? Try again by clicking Erase, or change the selection to get another outcome.";

        /// <summary>
        /// Reported to the base panel as the filter kind this panel works with.
        /// </summary>
        public override FilterType GenerativeType => FilterType.GenErase;

        /// <summary>
        /// Freemium feature kind reported to the base panel.
        /// </summary>
        protected override FreemiumFeatures FreemiumType => FreemiumFeatures.GenerativeEraseTool;

        public GenErasePanelViewModel(IGenerativeProcessorCreator processorStorage, 
            MainContainer mainContainer,
            IEventAggregator eventAggregator,
            IGenerativeRenderManager renderManager,
            GenEraseModel eraseModel, 
            IGenerativeBrushViewModel generativeBrushViewModel,
            IDescriptionInfoProvider descriptionInfoProvider,
            IAnalyticsHelper analyticsHelper,
            IDispatcher dispatcher,
            IOnlineUrls onlineUrls,
            IFreemiumFeatureHelper freemiumFeatureHelper) : base(processorStorage, 
                mainContainer,
                eventAggregator,renderManager,eraseModel,generativeBrushViewModel,
                descriptionInfoProvider,analyticsHelper,freemiumFeatureHelper)
        {
            GenerativeTipsViewModel = new GenerativeTipsViewModel(onlineUrls,dispatcher, 
                new List<string> { Tip1, Tip2, Tip3, Tip4,Tip5 });
        }

        public override void SetIsRemoving(bool isRemoving)
        {
            // When no tips are showing and removing stops, there is nothing to end, so the call
            // returns without forwarding to the base either.
            if (!IsShowTips && !isRemoving)
                return;

            // The tips are updated before the base panel sees the new state.
            ShowTips(isRemoving);

            base.SetIsRemoving(isRemoving);
        }

        protected override void ShowTips(bool isRemoving)
        {
            // IsControlInit being true means no tips are on screen. They start only when removing
            // begins, and a stop in this state changes nothing.
            if (IsControlInit)
            {
                if (isRemoving)
                {
                    GenerativeTipsViewModel.StartShow();
                    IsControlInit = false;
                    IsShowTips = true;
                }
            }
            else
            {
                // Any call while tips are showing ends them and restores the idle flags, whether
                // removing started or stopped.
                GenerativeTipsViewModel.FinishShow();
                IsControlInit = true;
                IsShowTips = false;
            }
        }
    }
}
