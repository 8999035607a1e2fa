/*
 * Plays a two-chapter tutorial through GuidedTutorialSession and watches it only through Prism
 * events. The constructor subscribes to the popup, step, active and completed events. It records
 * the latest popup and step, every active flag and a count of completions. Progress goes to a
 * GuidedTutorialStateService that keeps its state in state.xml inside a temporary folder for each
 * test. Start builds the model and starts the session, and the chapter card's NextCommand then
 * leads to the steps, each finished with CompleteCommand. Quitting and restarting are driven by
 * publishing GuidedTutorialExited and GuidedTutorialRestart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Interfaces.Filters;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Enums;
using Luminar.DAM.Core.Settings;
using Luminar.DAM.Infrastructure.Interfaces;
using Luminar.GuidedTutorial.Events;
using Luminar.GuidedTutorial.Helpers;
using Luminar.GuidedTutorial.Models;
using Luminar.GuidedTutorial.Models.Enums;
using Luminar.GuidedTutorial.Services;
using Luminar.GuidedTutorial.ViewModels;
using Moq;
using Prism.Events;
using Xunit;

namespace Tests.LuminarGuidedTutorial
{
    /// <summary>
    /// A tutorial played chapter by chapter and step by step, its progress kept in the state
    /// service, and quitting or restarting it.
    /// </summary>
    public class GuidedTutorialSessionTests : IDisposable
    {
        private const string Id = "portrait-basics";
        /// <summary>
        /// The name is unique for each test; the constructor creates the folder and Dispose removes
        /// it.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "session-" + Guid.NewGuid().ToString("N"));
        private readonly EventAggregator _events = new();
        private readonly Mock<IGuidedTutorialFeedbackActions> _feedback = new();
        private readonly Mock<IFiltersAvailabilityProvider> _availability = new();
        private readonly GuidedTutorialStateService _state;
        private GuidedTutorialPopupViewModel _popup;
        private GuidedTutorialStepViewModel _step;
        private readonly List<bool> _active = new();
        private int _completed;

        public GuidedTutorialSessionTests()
        {
            Directory.CreateDirectory(_root);
            var paths = new Mock<IDAMPathsProvider>();
            paths.Setup(x => x.GetStateSettingsFilePath()).Returns(Path.Combine(_root, "state.xml"));
            _state = new GuidedTutorialStateService(new DAMStateSettings(paths.Object));
            // The true argument keeps a strong reference to each handler, so the lambdas stay
            // subscribed for the whole test.
            _events.GetEvent<GuidedTutorialEvents.PopupChanged>().Subscribe(x => _popup = x, true);
            _events.GetEvent<GuidedTutorialEvents.StepChanged>().Subscribe(x => _step = x, true);
            _events.GetEvent<GuidedTutorialActiveChanged>().Subscribe(_active.Add, true);
            _events.GetEvent<GuidedTutorialCompleted>().Subscribe(() => _completed++, true);
        }

        public void Dispose() => Directory.Delete(_root, true);

        /// <summary>
        /// Builds count button steps with the ids s0, s1 and so on.
        /// </summary>
        private static List<StepModel> Steps(int count)
        {
            var steps = new List<StepModel>();
            for (var i = 0; i < count; i++)
            {
                steps.Add(new StepModel { StepId = "s" + i, Type = StepTypeEnum.Button });
            }
            return steps;
        }

        private GuidedTutorialModel _model;

        /// <summary>
        /// The model is also kept in _model so that tests can build card view models over the same
        /// state.
        /// </summary>
        private GuidedTutorialSession Start()
        {
            // Chapters are listed out of order: the session plays them by Index.
            var model = _model = new GuidedTutorialModel
            {
                TutorialId = Id,
                OriginalName = "Portrait",
                Chapters = new List<ChapterModel>
                {
                    new() { ChapterId = "second", Index = 1, Steps = Steps(1) },
                    new() { ChapterId = "first", Index = 0, Steps = Steps(2) },
                }
            };
            var session = new GuidedTutorialSession(model, _state, null, null, _events, _feedback.Object,
                new Mock<IFiltersDTOFactory>().Object, _availability.Object);
            session.Start();
            return session;
        }

        /// <summary>
        /// Casts the current popup to the chapter card and moves past it; the cast throws if the
        /// popup is of any other kind.
        /// </summary>
        private void NextChapter() => ((GuidedTutorialChapterViewModel)_popup).NextCommand.Execute();

        [Fact]
        public void Session_PlaysEveryStep_AndKeepsTheTutorialAsCompleted()
        {
            Start();
            // Start alone marks the tutorial InProgress and publishes active true once, and a card
            // built over the same state still shows it as not completed.
            Assert.Equal(TutorialStateEnum.InProgress, _state.GetState(Id));
            Assert.False(new GuidedTutorialCardViewModel(_model, _state, null).IsCompleted);
            Assert.Equal(new[] { true }, _active);
            // The counter counts from 1: the chapter with index 0 shows as "Chapter 1 of 2".
            Assert.Equal("Chapter 1 of 2", ((GuidedTutorialChapterViewModel)_popup).ChapterCounterDisplay);

            NextChapter();
            // Leaving the card clears the popup and shows the first chapter's first step.
            Assert.Null(_popup);
            Assert.Equal("s0", _step.Step.StepId);
            _step.CompleteCommand.Execute();
            Assert.Equal("s1", _step.Step.StepId);
            // RevertCommand steps back one step, from s1 to s0.
            _step.RevertCommand.Execute();
            Assert.Equal("s0", _step.Step.StepId);
            // These two completions finish s0 and then s1.
            _step.CompleteCommand.Execute();
            _step.CompleteCommand.Execute();

            // The first chapter is done: the second one's card, then its step.
            Assert.Null(_step);
            Assert.IsType<GuidedTutorialChapterViewModel>(_popup);
            NextChapter();
            _step.CompleteCommand.Execute();

            // After the last step, a feedback popup replaces the step, the state becomes
            // Completed, GuidedTutorialCompleted fires once, and the before/after compare is
            // turned on once.
            Assert.IsType<GuidedTutorialFeedbackViewModel>(_popup);
            Assert.Null(_step);
            Assert.Equal(TutorialStateEnum.Completed, _state.GetState(Id));
            Assert.True(new GuidedTutorialCardViewModel(_model, _state, null).IsCompleted);
            Assert.Equal(1, _completed);
            _feedback.Verify(x => x.EnableBeforeAfterCompare(), Times.Once);
        }

        [Fact]
        public void Session_QuitBeforeTheEnd_IsAbandoned_AndHearsNoMoreEvents()
        {
            Start();
            NextChapter();

            // Quitting inside the first chapter marks the tutorial Abandoned, publishes active
            // false, clears the step and resets the tutorial tools with null.
            _events.GetEvent<GuidedTutorialExited>().Publish();

            Assert.Equal(TutorialStateEnum.Abandoned, _state.GetState(Id));
            Assert.Equal(new[] { true, false }, _active);
            Assert.Null(_step);
            _availability.Verify(x => x.SetTutorialTools(null), Times.Once);

            // Once quit, a restart or a second quit reaches it no more.
            _state.SetState(Id, TutorialStateEnum.NotStarted);
            _events.GetEvent<GuidedTutorialRestart>().Publish();
            _events.GetEvent<GuidedTutorialExited>().Publish();
            // The state stays as it was set by hand and _active gains no entry, so neither event
            // reached the session.
            Assert.Equal(TutorialStateEnum.NotStarted, _state.GetState(Id));
            Assert.Equal(new[] { true, false }, _active);
        }

        [Fact]
        public void Session_ReplayedAfterCompletion_StaysCompleted_WhenQuit()
        {
            // The tutorial is already completed when it starts, so replaying and then quitting
            // does not lower the state to Abandoned.
            _state.SetState(Id, TutorialStateEnum.Completed);
            Start();
            NextChapter();
            _step.CompleteCommand.Execute();

            // Restart goes back to the first chapter's card and clears the step.
            _events.GetEvent<GuidedTutorialRestart>().Publish();
            Assert.IsType<GuidedTutorialChapterViewModel>(_popup);
            Assert.Null(_step);
            _events.GetEvent<GuidedTutorialExited>().Publish();

            Assert.Equal(TutorialStateEnum.Completed, _state.GetState(Id));
        }

        [Theory]
        [InlineData("DevelopRaw", null, "Develop RAW")]
        [InlineData("not-a-tool", null, "not-a-tool")]
        [InlineData("Crop", "Crop & Rotate", "Crop & Rotate")]
        [InlineData("CloneStampLegacy", "CloneStampLegacy", "Clone Stamp Legacy")]
        public void ToolName_OfAStep_IsTheToolsShownName(string toolId, string filterName, string expected)
        {
            var factory = new Mock<IFiltersDTOFactory>();
            // Every FilterType gets the same filterName, so each case is decided by the id and
            // that one name.
            factory.Setup(x => x.GetFilterNameOriginal(It.IsAny<FilterType>())).Returns(filterName);

            Assert.Equal(expected, ToolNameHelper.Resolve(toolId, factory.Object));
        }
    }
}
