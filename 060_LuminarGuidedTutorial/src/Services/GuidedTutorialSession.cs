/*
 * Plays one guided tutorial as a sequence of chapter cards and step cards published over the event
 * aggregator. Start marks progress and shows the first chapter. The chapter card's next callback
 * hides the card and shows step 0. Each completed step advances the step index, and running out of
 * steps moves on to the next chapter, until running out of chapters shows the feedback popup. All
 * handlers share the chapter and step indexes and the active, exited and completed flags. After
 * MarkExited, the exit, restart, finish and feedback handlers return early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Luminar.GuidedTutorial.Models;
using Luminar.GuidedTutorial.ViewModels;
using Luminar.GuidedTutorial.Events;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Managers;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.GuidedTutorial.Helpers;
using Luminar.GuidedTutorial.Models.Enums;
using Prism.Events;

namespace Luminar.GuidedTutorial.Services
{
    /// <summary>
    /// Orchestrates guided tutorial steps after <see cref="IGuidedTutorialLauncher"/> opens the carousel.
    /// </summary>
    internal class GuidedTutorialSession
    {
        #region Private Members

        private readonly GuidedTutorialModel _model;
        private readonly IGuidedTutorialStateService _stateService;
        private readonly INavigationManager _navigationManager;
        private readonly GalleryManager _galleryManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IGuidedTutorialFeedbackActions _feedbackActions;
        private readonly IFiltersDTOFactory _filtersDTOFactory;
        private readonly IFiltersAvailabilityProvider _filtersAvailabilityProvider;

        private readonly List<ChapterModel> _chapters;

        /// <summary>
        /// A position in the sorted _chapters list. It can differ from the chapter's own Index,
        /// which is the value analytics labels report.
        /// </summary>
        private int _currentChapterIndex;
        private int _currentStepIndex;
        /// <summary>
        /// True while a step card is shown. BuildExitLabel uses it to decide whether to include the
        /// step number.
        /// </summary>
        private bool _isStepActive;
        /// <summary>
        /// Set only by MarkExited and never cleared, so an exited or finished session cannot be
        /// restarted.
        /// </summary>
        private bool _hasExited;
        /// <summary>
        /// Set when feedback is shown and cleared by MarkStarted on restart. While it is set, an
        /// external exit neither records Abandoned nor sends a closed event.
        /// </summary>
        private bool _isCompleted;

        /// <summary>
        /// Initializes a new instance of the <see cref="GuidedTutorialSession"/> class.
        /// </summary>
        /// <param name="model">The tutorial definition to play.</param>
        /// <param name="stateService">Persists tutorial progress.</param>
        /// <param name="navigationManager">Used to exit the tutorial view.</param>
        /// <param name="galleryManager">Used to clear the selected gallery image on exit.</param>
        /// <param name="eventAggregator">UI event bus.</param>
        /// <param name="feedbackActions">Concrete feedback action wiring.</param>
        /// <param name="filtersDTOFactory">Used to resolve the edit-tool name per step.</param>
        /// <param name="filtersAvailabilityProvider">Controls which edit tools are available during the tutorial flow.</param>
        public GuidedTutorialSession(
            GuidedTutorialModel model,
            IGuidedTutorialStateService stateService,
            INavigationManager navigationManager,
            GalleryManager galleryManager,
            IEventAggregator eventAggregator,
            IGuidedTutorialFeedbackActions feedbackActions,
            IFiltersDTOFactory filtersDTOFactory,
            IFiltersAvailabilityProvider filtersAvailabilityProvider)
        {
            _model = model;
            _stateService = stateService;
            _navigationManager = navigationManager;
            _galleryManager = galleryManager;
            _eventAggregator = eventAggregator;
            _feedbackActions = feedbackActions;
            _filtersDTOFactory = filtersDTOFactory;
            _filtersAvailabilityProvider = filtersAvailabilityProvider;
            // Chapters are played in order of their Index field, not manifest order. A null
            // chapter list becomes empty, so Start goes straight to feedback.
            _chapters = (model.Chapters ?? new List<ChapterModel>())
                .OrderBy(chapter => chapter.Index)
                .ToList();

            // keepSubscriberReferenceAlive holds the session by a strong reference, so the bus
            // keeps it alive until MarkExited unsubscribes. Both handlers run on the UI thread.
            _eventAggregator.GetEvent<GuidedTutorialExited>().Subscribe(OnExternalExit, ThreadOption.UIThread, keepSubscriberReferenceAlive: true);
            _eventAggregator.GetEvent<GuidedTutorialRestart>().Subscribe(OnRestart, ThreadOption.UIThread, keepSubscriberReferenceAlive: true);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Begins playback from the first chapter.
        /// </summary>
        public void Start()
        {
            // Marks the tutorial InProgress before announcing it as active, unless it is already
            // persisted as Completed.
            MarkStarted();
            _eventAggregator.GetEvent<GuidedTutorialActiveChanged>().Publish(true);
            _currentChapterIndex = 0;
            ShowCurrentChapter();
        }

        #endregion

        #region Private Methods

        private void ShowCurrentChapter()
        {
            // An index past the last chapter means every chapter has been played, so the feedback
            // popup is shown instead of a chapter card.
            if (_currentChapterIndex >= _chapters.Count)
            {
                ShowFeedback();
                return;
            }

            var chapter = _chapters[_currentChapterIndex];
            _isStepActive = false;
            // Analytics numbers chapters by their Index plus one, so Index 0 is reported as
            // Chapter 1.
            Analytics.Send(AnalyticsEventsEnum.GuidedTutorialChapterBegan, $"{_model.OriginalName} — Chapter {chapter.Index + 1}");

            // The card shows a 1-based position out of the total; for example, the second of three
            // chapters gets 2 and 3. OnChapterNext is the callback that leaves the card.
            var viewModel = new GuidedTutorialChapterViewModel(
                chapter,
                _currentChapterIndex + 1,
                _chapters.Count,
                OnChapterNext);

            _eventAggregator.GetEvent<GuidedTutorialEvents.PopupChanged>().Publish(viewModel);
        }

        private void OnChapterNext()
        {
            if (_currentChapterIndex < _chapters.Count)
            {
                Analytics.Send(AnalyticsEventsEnum.GuidedTutorialChapterEnded, $"{_model.OriginalName} — Chapter {_chapters[_currentChapterIndex].Index + 1}");
            }

            HidePopup();
            // Each chapter starts again from its first step.
            _currentStepIndex = 0;
            ShowCurrentStep();
        }

        private void ShowCurrentStep()
        {
            if (_currentChapterIndex >= _chapters.Count)
            {
                ShowFeedback();
                return;
            }

            var steps = _chapters[_currentChapterIndex].Steps ?? new List<StepModel>();
            // A chapter with no steps, or with no steps left, hides the step card and moves on to
            // the next chapter card. For example, after the third step of a three-step chapter the
            // index is 3, so the chapter advances.
            if (_currentStepIndex >= steps.Count)
            {
                HideStep();
                _currentChapterIndex++;
                ShowCurrentChapter();
                return;
            }

            // The step view model gets callbacks that move the step index forward on completion
            // and back on revert.
            var stepViewModel = new GuidedTutorialStepViewModel(
                steps[_currentStepIndex],
                OnStepCompleted,
                OnStepReverted);

            _isStepActive = true;
            _eventAggregator.GetEvent<GuidedTutorialEvents.StepChanged>().Publish(stepViewModel);
        }

        private void OnStepCompleted()
        {
            SendStepCompleteAnalytics();

            // Moving past the last step is handled by ShowCurrentStep, which then advances to the
            // next chapter.
            _currentStepIndex++;
            ShowCurrentStep();
        }

        private void OnStepReverted()
        {
            // Revert stops at the chapter's first step, where the same step is shown again. It
            // never goes back into an earlier chapter.
            if (_currentStepIndex > 0)
            {
                _currentStepIndex--;
            }

            ShowCurrentStep();
        }

        /// <summary>
        /// Sends analytics for the step that was just completed.
        /// All steps fire <see cref="AnalyticsEventsEnum.GuidedTutorialStepCompleted"/>;
        /// slider steps additionally fire <see cref="AnalyticsEventsEnum.GuidedTutorialSliderUpdate"/>.
        /// Must be called before <c>_currentStepIndex</c> is advanced.
        /// </summary>
        private void SendStepCompleteAnalytics()
        {
            if (_currentChapterIndex >= _chapters.Count)
            {
                return;
            }

            var chapter = _chapters[_currentChapterIndex];
            var steps = chapter.Steps ?? new List<StepModel>();
            if (_currentStepIndex >= steps.Count)
            {
                return;
            }

            // For example, step index 1 in the chapter with Index 0 is reported as Chapter 1, Step
            // 2.
            var step = steps[_currentStepIndex];

            Analytics.Send(
                AnalyticsEventsEnum.GuidedTutorialStepCompleted,
                $"{_model.OriginalName} — Chapter {chapter.Index + 1} — Step {_currentStepIndex + 1}");

            if (step.Type == StepTypeEnum.Slider)
            {
                var toolName = ToolNameHelper.Resolve(step.ToolId, _filtersDTOFactory);
                // Uses the control's label, then its parameter name, then an empty string when the
                // step has no control.
                var controlLabel = step.Control?.Label ?? step.Control?.Parameter ?? string.Empty;
                Analytics.Send(
                    AnalyticsEventsEnum.GuidedTutorialSliderUpdate,
                    $"{_model.OriginalName} — {toolName} — {controlLabel}");
            }
        }

        private void HideStep()
        {
            _isStepActive = false;
            _eventAggregator.GetEvent<GuidedTutorialEvents.StepChanged>().Publish(null);
        }

        private void ShowFeedback()
        {
            // Keeps a late callback from marking an exited session as completed.
            if (_hasExited)
            {
                return;
            }

            // Set before anything is published, so a later external exit does not record the run
            // as Abandoned.
            _isCompleted = true;

            _stateService.SetState(_model.TutorialId, TutorialStateEnum.Completed);
            Analytics.Send(AnalyticsEventsEnum.GuidedTutorialCompleted, _model.OriginalName);

            HideStep();
            // The step card is hidden and before/after compare is enabled before the feedback
            // popup and the completed event are published.
            _feedbackActions.EnableBeforeAfterCompare();

            var feedbackViewModel = new GuidedTutorialFeedbackViewModel(
                _model,
                _feedbackActions,
                OnFinish);

            _eventAggregator.GetEvent<GuidedTutorialEvents.PopupChanged>().Publish(feedbackViewModel);
            _eventAggregator.GetEvent<GuidedTutorialCompleted>().Publish();
            WelcomeGiftTracking.Current?.TutorialCompleted(_model.TutorialId);
            Analytics.Send(AnalyticsEventsEnum.GuidedTutorialEnd, _model.OriginalName);
        }

        private void OnFinish()
        {
            if (_hasExited)
            {
                return;
            }

            // Marking the session exited first makes any repeated finish or exit callback return
            // early. The session then hides both cards, navigates to the Edit view and clears the
            // gallery selection.
            MarkExited();
            HidePopup();
            HideStep();
            _navigationManager.NavigateToModuleAsync(NavigationToViewEnum.Edit);
            _galleryManager.SelectImage(null, null, ignoreDelay: true);
        }

        /// <summary>
        /// Builds the analytics label that describes where the user was when the tutorial
        /// was quit or skipped: e.g. <c>Chapter 1 — Step 2</c>
        /// while a step is active, or <c>Chapter 2</c> between chapters.
        /// </summary>
        private string BuildExitLabel()
        {
            var label = _model.OriginalName;

            // Once the chapter index is past the end, as during feedback, the label is just the
            // tutorial name. Otherwise, for example, a chapter with Index 1 and step index 2
            // active gives Chapter 2 — Step 3.
            if (_currentChapterIndex < _chapters.Count)
            {
                var chapterNumber = _chapters[_currentChapterIndex].Index + 1;
                label = _isStepActive
                    ? $"{_model.OriginalName} — Chapter {chapterNumber} — Step {_currentStepIndex + 1}"
                    : $"{_model.OriginalName} — Chapter {chapterNumber}";
            }

            return label;
        }

        private void OnExternalExit()
        {
            if (_hasExited)
            {
                return;
            }

            // Never flip a completed tutorial back to Abandoned.
            if (!_isCompleted)
            {
                // Also checks the persisted state, so a tutorial completed in an earlier run keeps
                // Completed while the close is still reported to analytics.
                if (_stateService.GetState(_model.TutorialId) != TutorialStateEnum.Completed)
                {
                    _stateService.SetState(_model.TutorialId, TutorialStateEnum.Abandoned);
                }

                Analytics.Send(AnalyticsEventsEnum.GuidedTutorialClosed, BuildExitLabel());
            }

            MarkExited();
            HidePopup();
            HideStep();
        }

        private void OnRestart()
        {
            if (_hasExited)
            {
                return;
            }

            // Keeps a persisted Completed state but clears _isCompleted, so exiting a replay
            // before the end is reported as a close.
            MarkStarted();
            // Hides the step card and resets both indexes before the first chapter card is
            // published again.
            HideStep();
            _currentChapterIndex = 0;
            _currentStepIndex = 0;
            ShowCurrentChapter();
        }

        private void HidePopup()
        {
            _eventAggregator.GetEvent<GuidedTutorialEvents.PopupChanged>().Publish(null);
        }

        private void MarkStarted()
        {
            _isCompleted = false;

            // Preserve completed state on replay; otherwise mark as in progress.
            if (_stateService.GetState(_model.TutorialId) != TutorialStateEnum.Completed)
            {
                _stateService.SetState(_model.TutorialId, TutorialStateEnum.InProgress);
            }
        }

        private void MarkExited()
        {
            _hasExited = true;
            // Resets tutorial tool availability and announces that the tutorial is inactive. It
            // also drops both subscriptions, so this session stops reacting to exit and restart
            // events.
            _filtersAvailabilityProvider.SetTutorialTools(null);
            _eventAggregator.GetEvent<GuidedTutorialActiveChanged>().Publish(false);
            _eventAggregator.GetEvent<GuidedTutorialExited>().Unsubscribe(OnExternalExit);
            _eventAggregator.GetEvent<GuidedTutorialRestart>().Unsubscribe(OnRestart);
        }

        #endregion
    }
}
