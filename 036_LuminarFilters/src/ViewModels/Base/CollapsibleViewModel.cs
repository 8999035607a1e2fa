/*
 * Tracks whether a panel is collapsed or expanded, and ties each change to a shared collapser and
 * to the view's animation callbacks. ExpandAsync asks the collapser to collapse the previously
 * expanded instrument, runs the StartExpand hook, then flips IsCollapsed and waits on a
 * TaskCompletionSource. The view's "finished" commands complete that source. CollapseAsync and
 * FastCollapse notify the collapser, reset its current item and run StartCollapse; FastCollapse
 * marks the animation done at once instead of waiting. Subclasses supply ExpandFinished and
 * FinishCollapseAsync, which run when the view reports that the animation has ended.
 */
using System;
using System.Threading.Tasks;
using Prism.Commands;
using Common.MVVM;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure.Interfaces.Instruments;
using Common.Infrastructure.Common.Extensions;

namespace Luminar.Filters.ViewModels.Base
{
    /// <summary>
    /// View model which can be collapsed or expanded
    /// </summary>
    public abstract class CollapsibleViewModel : ObservableItem, ICollapsible
    {
        /// <summary>
        /// Shared coordinator between instruments; its IsBusy flag blocks expansion, and it is told
        /// about every collapse.
        /// </summary>
        private readonly IInstrumentCollapser _collapser;
        /// <summary>
        /// Replaced on every state change and awaited by SetIsCollapsedAsync; only the finish
        /// commands, fast collapse or the next reset complete it.
        /// </summary>
        private TaskCompletionSource<bool> _animationTaskSource;

        /// <summary>
        /// Instrument model
        /// </summary>
        public IInstrumentModel InstrumentModel { get; }

        /// <summary>
        /// True when it can expand when collpsed
        /// </summary>
        public virtual bool IsCanExpand => true;

        /// <summary>
        /// Animation finish event
        /// </summary>
        public event Action AnimationFinished;
        
        /// <summary>
        /// Is instrument collapsed
        /// </summary>
        public bool IsCollapsed
        {
            get => _isCollapsed;
            protected set => SetProperty(ref _isCollapsed, value);
        }

        /// <summary>
        /// If expand is in progress
        /// </summary>
        public bool IsExpandInProgress { get; private set; }

        /// <summary>
        /// If display background
        /// </summary>
        public virtual bool DisplayBackground => true;

        /// <summary>
        /// Is current instrument collapsed and animation completed
        /// </summary>
        public virtual bool IsCollapsedWithAnimationCompleted
        {
            get => _isCollapsedWithAnimationCompleted;
            private set => SetProperty(ref _isCollapsedWithAnimationCompleted, value);
        }

        #region Commands
        /// <summary>
        /// Expand header mouse down command
        /// </summary>
        public DelegateCommand ExpandHeaderMouseDownCommand => _expandHeaderMouseDownCommand ??
                                                               (_expandHeaderMouseDownCommand =
                                                                   new DelegateCommand(OnMouseDownCommand));

        /// <summary>
        /// Loaded command
        /// </summary>
        public DelegateCommand LoadedCommand => _loadedCommand ?? (_loadedCommand = new DelegateCommand(OnLoadedCommand));

        /// <summary>
        /// Expand started command
        /// </summary>
        public DelegateCommand ExpandStartedCommand => _expandStartedCommand ??
                                                       (_expandStartedCommand =
                                                           new DelegateCommand(OnExpandStartedCommand));

        /// <summary>
        /// Expand finished command
        /// </summary>
        public DelegateCommand ExpandFinishedCommand => _expandFinishedCommand ??
                                                        (_expandFinishedCommand =
                                                            new DelegateCommand(OnExpandFinishedCommand));

        /// <summary>
        /// Collapse started command
        /// </summary>
        public DelegateCommand CollapseStartedCommand => _collapseStartedCommand ??
                                                         (_collapseStartedCommand =
                                                             new DelegateCommand(OnCollapseStartedCommand));

        /// <summary>
        /// Collapse finished command
        /// </summary>
        public DelegateCommand CollapseFinishedCommand => _collapseFinishedCommand ??
                                                          (_collapseFinishedCommand =
                                                              new DelegateCommand(OnCollapseFinishedCommand));
        #endregion

        protected CollapsibleViewModel(IInstrumentCollapser collapser, IInstrumentModel instrumentModel)
        {
            _collapser = collapser;
            InstrumentModel = instrumentModel;
        }

        /// <summary>
        /// Execute expand command
        /// </summary>
        public async Task ExpandAsync()
        {
            // A click that arrives while already expanded, or while the collapser is busy, is
            // dropped rather than queued.
            if (IsCollapsed && !_collapser.IsBusy)
            {
                // Set before any await and cleared only in OnExpandFinishedCommand, so it stays
                // true for the whole animation.
                IsExpandInProgress = true;
                // Awaited before StartExpand, so the previous instrument's collapse is done before
                // this one's expand work begins.
                await _collapser.CollapseLastExpandedAsync(this);

                StartExpand();

                // Returns only when the view raises ExpandFinishedCommand, or when a later
                // ResetAnimationTask completes the pending source.
                await SetIsCollapsedAsync(false);
            }
        }

        /// <summary>
        /// Execute collapse command
        /// </summary>
        public async Task CollapseAsync()
        {
            // Both flags are checked, so a panel whose collapse animation has already finished is
            // not collapsed again.
            if (!IsCollapsed && !IsCollapsedWithAnimationCompleted)
            {
                NotifyStartCollapse();
                _collapser.ResetCurrent();
                StartCollapse();

                await SetIsCollapsedAsync(true).FreeContext();
            }
        }

        /// <summary>
        /// Unlike CollapseAsync it checks only IsCollapsed, and it completes synchronously without
        /// waiting for any animation.
        /// </summary>
        public void FastCollapse()
        {
            if (!IsCollapsed)
            {
                NotifyStartCollapse();
                _collapser.ResetCurrent();
                StartCollapse();
                SetIsFastCollapsed();
            }
        }

        protected virtual void StartExpand()
        {
        }

        protected virtual void StartCollapse()
        {
        }
        /// <summary>
        /// ResetAnimationTask first completes any earlier wait, so a previous awaiter is released
        /// with true instead of hanging. A fresh source then exists before IsCollapsed changes and
        /// the view starts animating.
        /// </summary>
        protected virtual async Task SetIsCollapsedAsync(bool isCollapsed)
        {
            ResetAnimationTask();
            IsCollapsed = isCollapsed;

            await WaitAnimationAsync();
        }

        private void NotifyStartCollapse()
        {
            _collapser.StartCollapse();
        }

        /// <summary>
        /// Completes the freshly created source right away, so no caller waits and
        /// AnimationFinished fires at once.
        /// </summary>
        private void SetIsFastCollapsed()
        {
            this.ResetAnimationTask();
            this.IsCollapsed = true;
            this.IsCollapsedWithAnimationCompleted = true;
            this.CompleteAnimation();
        }

        /// <summary>
        /// Ignores a late finish notification when the state has already flipped back to collapsed.
        /// </summary>
        private void OnExpandFinishedCommand()
        {
            if (!IsCollapsed)
            {
                IsExpandInProgress = false;
                this.CompleteAnimation();
                ExpandFinished();
            }
        }

        protected abstract void ExpandFinished();

        /// <summary>
        /// CompleteAnimation runs only after FinishCollapseAsync, so a pending CollapseAsync
        /// resumes after the subclass cleanup. Being async void, its exceptions do not reach the
        /// command invoker.
        /// </summary>
        private async void OnCollapseFinishedCommand()
        {
            if (IsCollapsed)
            {
                IsCollapsedWithAnimationCompleted = true;
                await FinishCollapseAsync().KeepContext();
                CompleteAnimation();
            }
        }

        protected abstract Task FinishCollapseAsync();

        /// <summary>
        /// Clears the flag only while expanded; a collapsed panel keeps its completed state.
        /// </summary>
        private void ResetIsCollapsedWithAnimationCompleted()
        {
            if (!IsCollapsed)
            {
                IsCollapsedWithAnimationCompleted = false;
            }
        }

        private async Task WaitAnimationAsync()
        {
            await _animationTaskSource.Task.FreeContext();
        }

        private void ResetAnimationTask()
        {
            this.CompleteAnimation();
            // Continuations of awaiters are scheduled separately rather than run inline inside
            // TrySetResult, which is called from property setters and command handlers.
            var options = TaskCreationOptions.RunContinuationsAsynchronously;
            _animationTaskSource = new TaskCompletionSource<bool>(options);
        }

        private void CompleteAnimation()
        {
            // TrySetResult tolerates an already completed source, and the null check covers the
            // case before the first reset. AnimationFinished is raised on every call, including
            // the one inside each reset.
            _animationTaskSource?.TrySetResult(true);
            AnimationFinished?.Invoke();
        }

        private void OnLoadedCommand()
        {
            ResetIsCollapsedWithAnimationCompleted();
        }

        /// <summary>
        /// Header click toggles the state; the task is not awaited, and any error goes to
        /// DontAwaitLogError.
        /// </summary>
        private void OnMouseDownCommand()
        {
            if (IsCollapsed)
            {
                ExpandAsync().DontAwaitLogError();
            }
            else
            {
                CollapseAsync().DontAwaitLogError();
            }
        }

        private void OnCollapseStartedCommand()
        {
            CollapseAsync().DontAwaitLogError();
        }

        /// <summary>
        /// Runs after ExpandAsync returns, which is either after the animation finished or at once
        /// when expansion was skipped.
        /// </summary>
        private async void OnExpandStartedCommand()
        {
            await ExpandAsync().KeepContext();
            ResetIsCollapsedWithAnimationCompleted();
        }

        private DelegateCommand _expandFinishedCommand;
        private DelegateCommand _collapseFinishedCommand;
        private DelegateCommand _expandStartedCommand;
        private DelegateCommand _collapseStartedCommand;
        private DelegateCommand _expandHeaderMouseDownCommand;
        private DelegateCommand _loadedCommand;
        /// <summary>
        /// Starts collapsed with the animation completed, so CollapseAsync does nothing until the
        /// panel has been expanded.
        /// </summary>
        private bool _isCollapsed = true;
        private bool _isCollapsedWithAnimationCompleted = true;
    }
}
