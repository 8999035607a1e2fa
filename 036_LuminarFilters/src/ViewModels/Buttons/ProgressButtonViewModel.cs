/*
 * Holds the state of a progress button for an effect: a translated caption, an in-progress flag
 * and a like/dislike feedback prompt. Callers report progress through ShowFeedbackIfNeeded and
 * SetInProgress. When a run finishes, the prompt may appear depending on per-effect settings and
 * FeedbackPolicy. It is hidden again by a vote or when the instrument collapser starts collapsing.
 */
using Prism.Commands;
using Common.Infrastructure.Logics.Special;
using Common.Core.Interfaces.Instruments;
using Common.Infrastructure;
using Common.Infrastructure.Interfaces;
using Common.Localizer.Helpers;
using Common.MVVM;
using Common.Settings;
using Common.Settings.Helpers;
using Common.Web.Helpers;

namespace Luminar.Filters.ViewModels.Buttons
{
	public class ProgressButtonViewModel : ObservableItem
	{
		private bool _isInProgress;
		private bool _isEnabled;
		private bool _isFeedbackShowed;
		private DelegateCommand _likeCommand;
		private DelegateCommand _dislikeCommand;
		private string _featureName;
		private readonly IInstrumentCollapser _instrumentCollapser;
		private readonly ICommonSettings _commonSettings;
		/// <summary>
		/// Untranslated caption, used in the analytics labels; Text holds the translated form.
		/// </summary>
		private readonly string _text;
		private readonly string _effectName;
		private readonly IApplicationInfo _applicationInfo;

		public DelegateCommand LikeCommand => _likeCommand ?? (_likeCommand = new DelegateCommand(OnLikeCommandExecute));
		public DelegateCommand DislikeCommand => _dislikeCommand ?? (_dislikeCommand = new DelegateCommand(OnDislikeCommandExecute));
		public string Text { get; }

		public bool IsInProgress
		{
			get { return _isInProgress; }
			set { SetProperty(ref _isInProgress, value); }
		}

		public bool IsEnabled
		{
			get { return _isEnabled; }
			set { SetProperty(ref _isEnabled, value); }
		}

		public bool IsFeedbackShowed
		{
			get { return _isFeedbackShowed; }
			set { SetProperty(ref _isFeedbackShowed, value); }
		}

		public string FeatureName
		{
			get { return _featureName; }
			set { SetProperty(ref _featureName, value); }
		}

		public ProgressButtonViewModel(string text, string effectName, IInstrumentCollapser instrumentCollapser,
			ICommonSettings commonSettings, IApplicationInfo applicationInfo)
		{
			_instrumentCollapser = instrumentCollapser;
			_commonSettings = commonSettings;
			_text = text;
			_effectName = effectName;
			_applicationInfo = applicationInfo;

			SetFeatureName();

			Text = text.Translate();
			IsEnabled = true;

			_instrumentCollapser.CollapseStarted += OnFilterCollapsed;
		}

		private void SetFeatureName()
		{
			// Two effect names share one feature name and a third gets its own; every other effect
			// leaves FeatureName null.
			if (_effectName == "MIPLDenoiseAIEffect" || _effectName == "MIPLDenoiseAIRawEffect")
			{
				FeatureName = "Noiseless AI";
				return;
			}

			if (_effectName == "MIPLDeblurAIEffect")
			{
				FeatureName = "Supersharp AI";
			}
		}

		private void OnFilterCollapsed()
		{
			ShowFeedback(false);
		}

		public void SetInProgress(bool inProgress)
		{
			IsInProgress = inProgress;
		}
		public bool ShowFeedbackIfNeeded(bool inProgress)
		{
			// Compares the stored flag with the new one, so it must run before SetInProgress
			// updates it: stored true and inProgress false marks a finished run and returns true;
			// every other pair returns false.
			if (IsInProgress && !inProgress && !_applicationInfo.IsChineseVersion)
			{
				if (_commonSettings.IsExistInFeedbackSet(_effectName))
				{
					// Asks the policy about the upcoming show, one past the stored counter; the
					// counter itself rises only in SetUsage.
					var shouldShow = FeedbackPolicy.ShouldShowFeedback(_commonSettings.GetFeedbackShowCounter(_effectName) + 1);
					if (shouldShow)
					{
						ShowFeedback(shouldShow);
					}
				}

				return true;
			}

			return false;
		}
		public void SetUsage()
		{
			_commonSettings.IncreaseFeedbackShowCounter(_effectName);
		}
		public void ShowFeedback(bool isShow)
		{
			IsFeedbackShowed = isShow;
		}

		private void OnLikeCommandExecute()
		{
			// Both votes hide the prompt, then send the untranslated text prefixed with Like or
			// Dislike.
			ShowFeedback(false);
			Analytics.SendToolAnalytics(
				AnalyticsEventsEnum.ApplicationManage,
				"Like | " + _text);
		}

		private void OnDislikeCommandExecute()
		{
			ShowFeedback(false);
			Analytics.SendToolAnalytics(
				AnalyticsEventsEnum.ApplicationManage,
				"Dislike | " + _text);
		}
	}
}
