/*
 * Drives the GenXpand panel, where the user drags the image edges outward and optionally gives a
 * prompt for filling the new area. It builds on the generative panel base without a brush or erase
 * model. The constructor creates a prompt view model and a six-tip carousel. Arriving at the panel
 * hooks prompt edits to clear the error text, and leaving clears the prompt and unhooks it. While
 * a removal runs, tips are shown through a two-state toggle on IsControlInit and IsShowTips. The
 * control settings enable quick compare and disable split compare, while the quick-compare command
 * itself always reports that it cannot run.
 */
using System.Collections.Generic;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Models.Image;
using Common.Core.Models.Layers;
using Common.Core.Models.Zoom.Points;
using Common.Core.Providers;
using Common.ImageView.Models;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Settings;
using Common.Settings.Freemium;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.RightPanel.ViewModels.RightPanel.Library.Generative;
using Luminar.UI.ViewModels;
using Luminar.UI.ViewModels.RightPanel.Library.Generative;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    public class GenXpandPanelViewModel : GenerativePanelViewModel
    {
        /// <summary>
        /// Backing field for PromptViewModel, assigned once in the constructor.
        /// </summary>
        private GenerativePromptViewModel _generativePromptView;

        /// <summary>
        /// The six tips are handed to the tips view model in this order.
        /// </summary>
        private const string Tip1 = "To get better results, expand one edge of your photo at a time.";
        private const string Tip2 = "For a more detailed result, expand your photo little by little and not in big chunks.";
        private const string Tip3 = "Not sure about the outcome? Try again by clicking 'Expand' or adjust the expanded area to get another result.";
        private const string Tip4 = "Expand photos with well-defined textures around the edges, like of the sky, sand or sea.";
        private const string Tip5 = "Want an even wider frame after generating your result? Drag the edges again and click 'Expand'.";
        private const string Tip6 = "If you want to add an object to — or remove one from — the generated area, specify your request in the prompt.";

        /// <summary>
        /// CharactersCount and Progress are plain auto-properties, so setting them raises no change
        /// notification.
        /// </summary>
        public int CharactersCount { get; set; }

        public int Progress { get; set; }

        public override FilterType GenerativeType => FilterType.GenXpand;

        protected override FreemiumFeatures FreemiumType => FreemiumFeatures.GenXpand;

        public GenerativePromptViewModel PromptViewModel
        {
            get => _generativePromptView;
            set => SetProperty(ref _generativePromptView, value);
        }

        public GenXpandPanelViewModel(IGenerativeProcessorCreator processorStorage, MainContainer mainContainer, IEventAggregator eventAggregator, IGenerativeRenderManager renderManager, IGenerativeBrushViewModel generativeBrushViewModel,
                                      IDescriptionInfoProvider descriptionInfoProvider, IAnalyticsHelper analyticsHelper, IDispatcher dispatcher, IOnlineUrls onlineUrls, IFreemiumFeatureHelper freemiumFeatureHelper)
            : base(processorStorage, mainContainer, eventAggregator, renderManager, generativeBrushViewModel, descriptionInfoProvider, analyticsHelper, freemiumFeatureHelper)
        {
            // The dispatcher is shared by the prompt and tips view models.
            PromptViewModel = new GenerativePromptViewModel(dispatcher);
            GenerativeTipsViewModel = new GenerativeTipsViewModel(onlineUrls, dispatcher, new List<string> { Tip1, Tip2, Tip3, Tip4, Tip5, Tip6 });
        }

        public override void OnNavigateTo()
        {
            base.OnNavigateTo();
            // Paired with the unsubscribe in OnNavigateFrom, so repeated navigation does not stack
            // handlers.
            PromptViewModel.PromptChanged += OnPromptChanged;
        }

        public override void OnNavigateFrom()
        {
            // The base class leaves first, and then the prompt is cleared and unhooked, the
            // reverse of the order used on arrival.
            base.OnNavigateFrom();
            PromptViewModel.Clear();
            PromptViewModel.PromptChanged -= OnPromptChanged;
        }

        public override IControlSettings CreateControlSettings()
        {
            // A new settings object is built on each call, marked as the GenerativeXpand view.
            return new ControlSettings(null) { ControlType = NavigationToViewEnum.GenerativeXpand, IsCanQuickCompare = true, IsCanSplitCompare = false };
        }

        public override void SetIsRemoving(bool isRemoving)
        {
            // A call with isRemoving false is ignored unless tips are showing. True starts the
            // tips, and a later false ends them.
            if (!IsShowTips && !isRemoving)
            {
                return;
            }

            ShowTips(isRemoving);
            base.SetIsRemoving(isRemoving);
        }

        protected override void ShowTips(bool isRemoving)
        {
            // IsControlInit true means idle: only isRemoving true starts the tips. When it is
            // false, any call finishes the tips and returns to idle.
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
                GenerativeTipsViewModel.FinishShow();
                IsControlInit = true;
                IsShowTips = false;
            }
        }

        /// <summary>
        /// Quick compare is never available from this panel, whatever argument is passed.
        /// </summary>
        protected override bool QuickCompareCommandCanExecute(bool? isQuickCompare)
        {
            return false;
        }

        /// <summary>
        /// Any prompt edit clears the error left from a previous expansion.
        /// </summary>
        private void OnPromptChanged() => ErrorText = null;

        /// <summary>
        /// Lets outside code mark the expand rectangle as changed or unchanged; the notification is
        /// raised explicitly right after the assignment.
        /// </summary>
        public void SetIsChanged(bool isExpandRectChanged)
        {
            IsChanged = isExpandRectChanged;
            RaisePropertyChanged(nameof(IsChanged));
        }
    }
}
