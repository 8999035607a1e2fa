/*
 * Drives the GenSwap panel, where the user paints a mask and types a prompt for a generative swap.
 * It builds on the shared generative brush panel. The constructor creates a prompt view model and
 * a five-tip carousel. Arriving at the panel hooks the prompt's change event so any edit clears
 * the error text, and leaving undoes that and resets the stroke state. IsAnyStrokeExist is taken
 * again from the base class's mask check after every stroke, selection reset and undo/redo. While
 * a removal runs, tips are shown and IsAnyStrokeExist is held false, with its earlier value saved
 * and restored when the tips finish.
 */
using System.Collections.Generic;
using System.Windows.Media;
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Models.Zoom.Points;
using Common.Core.Providers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Config;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Providers.Http.Constants;
using Common.Settings;
using Common.Settings.Freemium;
using Common.Web.Interfaces;
using Luminar.DAM.Core.Containers;
using Luminar.DAM.Core.Interfaces;
using Luminar.RightPanel.ViewModels.RightPanel.Library.Generative;
using Luminar5.UI.Models.Modes.GenErase;
using Luminar.UI.ViewModels.RightPanel.Library.Generative;
using Luminar.UI.ViewModels;
using Prism.Events;

namespace Luminar5.UI.ViewModels.RightPanel.Library.Generative
{
    public class GenSwapPanelViewModel : GenerativeBrushPanelViewModel
    {
        /// <summary>
        /// The five tips go to the tips view model in this order, Tip1 first.
        /// </summary>
        private const string Tip1 = "Feel free to mask a slightly larger area than you need. If you miss a part of an object, the results of GenSwap might not be what you’re looking for.";
        private const string Tip2 = "Use nouns in the prompt describing exactly what you want to see, for example, 'blue sea', 'big tiger', and avoid using verbs like 'change', 'erase', 'remove', 'add', or 'create'.";
        private const string Tip3 = "Try to write an extended prompt by describing what you want to get in detail.";
        private const string Tip4 = "Make sure you’ve masked all the parts of the selected area, for example, if you’re masking an object, make sure to catch its shadow, reflection, and all its parts.";
        private const string Tip5 = "If you got an 'inappropriate content' error message and you’re confident there’s no violation of our GDPR.terms and GDPR.conditions, try to change the mask or the prompt.";

        private readonly IDispatcher _dispatcher;
 
        /// <summary>
        /// Holds the IsAnyStrokeExist value saved when a tip cycle starts, so it can be put back
        /// when the cycle ends; OnNavigateFrom resets it to false.
        /// </summary>
        private bool _lastValueIsAnyStrokeExist;
        /// <summary>
        /// Bindable flag for whether a mask exists; UpdatePromptVisibility sets it from
        /// IsMaskExist, and ShowTips forces it to false while tips are shown.
        /// </summary>
        private bool _isAnyStrokeExist;
        private GenerativePromptViewModel _promptViewModel;

        private static readonly SolidColorBrush _defaultBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#99FFFFFF"));
        private static readonly SolidColorBrush _extraTextBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#808080"));
        private readonly SolidColorBrush _almostFullBrush = new((Color)ColorConverter.ConvertFromString("#FFAF75"));
        private readonly SolidColorBrush _fullBrush = new((Color)ColorConverter.ConvertFromString("#FF6960"));

        public override FilterType GenerativeType => FilterType.GenSwap;

        protected override FreemiumFeatures FreemiumType => FreemiumFeatures.GenSwap;

        public GenerativePromptViewModel PromptViewModel
        {
            get => _promptViewModel;
            set => SetProperty(ref _promptViewModel, value);
        }

        public bool IsAnyStrokeExist
        {
            get => _isAnyStrokeExist;
            set => SetProperty(ref _isAnyStrokeExist, value);
        }

        /// <summary>
        /// The erase model is passed only to the base class; the dispatcher is shared by the prompt
        /// and tips view models.
        /// </summary>
        public GenSwapPanelViewModel(IGenerativeProcessorCreator processorStorage, MainContainer mainContainer, IEventAggregator eventAggregator, IGenerativeRenderManager renderManager, GenEraseModel eraseModel, IGenerativeBrushViewModel generativeBrushViewModel,
                                     IDescriptionInfoProvider descriptionInfoProvider, IAnalyticsHelper analyticsHelper, IDispatcher dispatcher, IOnlineUrls onlineUrls, IFreemiumFeatureHelper freemiumFeatureHelper)
            : base(processorStorage, mainContainer, eventAggregator, renderManager, eraseModel, generativeBrushViewModel, descriptionInfoProvider, analyticsHelper, freemiumFeatureHelper)
        {
            _dispatcher = dispatcher;
            PromptViewModel = new GenerativePromptViewModel(dispatcher);
            GenerativeTipsViewModel = new GenerativeTipsViewModel(onlineUrls, dispatcher, new List<string> { Tip1, Tip2, Tip3, Tip4, Tip5 });
        }

        public override void OnNavigateTo()
        {
            base.OnNavigateTo();
            // Paired with the unsubscribe in OnNavigateFrom, so repeated navigation attaches only
            // one handler at a time.
            PromptViewModel.PromptChanged += OnPromptChanged;
        }

        public override void OnNavigateFrom()
        {
            PromptViewModel.Clear();
            // The stroke flag and its saved copy are both cleared, so a later tip cycle cannot
            // restore a true value from a previous visit.
            IsAnyStrokeExist = false;
            _lastValueIsAnyStrokeExist = IsAnyStrokeExist;
            PromptViewModel.PromptChanged -= OnPromptChanged;
            base.OnNavigateFrom();
        }

        protected override void OnStopDraw(IReadOnlyCollection<ImagePoint> points)
        {
            base.OnStopDraw(points);
            // Ending a stroke can take the mask from empty to non-empty, so the flag is checked
            // again after the base class records the stroke.
            UpdatePromptVisibility();
        }

        protected override void ResetSelectionCommandExecute()
        {
            base.ResetSelectionCommandExecute();
            UpdatePromptVisibility();
        }

        public override void UpdateUndoRedo()
        {
            base.UpdateUndoRedo();
            UpdatePromptVisibility();
        }

        /// <summary>
        /// A call with isRemoving false is ignored unless tips are showing. True starts a tip
        /// cycle. A later false, while tips are up, ends the cycle through ShowTips.
        /// </summary>
        public override void SetIsRemoving(bool isRemoving)
        {
            if (!IsShowTips && !isRemoving)
            {
                return;
            }

            ShowTips(isRemoving);
            // Notification is raised even if ShowTips left the value unchanged, so bindings read
            // it again.
            RaisePropertyChanged(nameof(IsAnyStrokeExist));
            base.SetIsRemoving(isRemoving);
            // Prompt inline colours follow the removing state; SetIsApplying below does the same
            // for the applying state.
            PromptViewModel.UpdateInlineColors(isRemoving);
        }

        public override void SetIsApplying(bool isApplying)
        {
            base.SetIsApplying(isApplying);
            PromptViewModel.UpdateInlineColors(isApplying);
        }

        /// <summary>
        /// IsControlInit true means no tip cycle is running. A true isRemoving then starts one.
        /// When IsControlInit is false, any call finishes the cycle, whatever isRemoving is.
        /// Example: true then false gives start, then finish with the saved stroke value restored.
        /// </summary>
        protected override void ShowTips(bool isRemoving)
        {
            if (IsControlInit)
            {
                if (isRemoving)
                {
                    GenerativeTipsViewModel.StartShow();
                    _lastValueIsAnyStrokeExist = IsAnyStrokeExist;
                    // isRemoving is true here, so this sets IsAnyStrokeExist to false for as long
                    // as the tips are shown.
                    IsAnyStrokeExist = !isRemoving;
                    IsControlInit = false;
                    IsShowTips = true;
                }
            }
            else
            {
                IsAnyStrokeExist = _lastValueIsAnyStrokeExist;
                GenerativeTipsViewModel.FinishShow();
                IsControlInit = true;
                IsShowTips = false;
            }
        }

        private void UpdatePromptVisibility()
        {
            // The flag is compared with the base class's mask check and assigned only when they
            // differ.
            var newValue = IsMaskExist();
            if (IsAnyStrokeExist != newValue)
            {
                IsAnyStrokeExist = IsMaskExist();
            }
        }

        /// <summary>
        /// Any prompt edit removes the error message left from a previous generation.
        /// </summary>
        private void OnPromptChanged() => ErrorText = null;
    }
}
