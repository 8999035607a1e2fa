/*
 * Drives a toggle button for an automatic adjustment whose on/off state is held in a single effect
 * value. The host supplies the work that turns it on through SetButtonAction. CheckCommandExecute
 * either writes zero to the effect or runs that work. The host brackets a run with StartProgress
 * and StopProgress, or calls ResetState to clear the progress and feedback flags. IsChecked and
 * the caption are recomputed from the effect value in UpdateIsChecked. After a finished run a
 * like/dislike prompt may appear, gated by a persisted counter and by IsChineseVersion being
 * false.
 */
using Common.Core.DataModels.Layers;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.ImageProcessing.Layers;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Logics.Special;
using Common.Localizer.Helpers;
using Common.Settings;
using Common.Settings.Helpers;
using Common.Web.Helpers;
using Luminar.Filters.Attributes;
using Luminar.Filters.Consts;
using Luminar.Filters.Helpers;
using Luminar.Filters.Models;
using Prism.Commands;
using System;
using Luminar.Filters.Enums;

namespace Luminar.Filters.ViewModels.Buttons
{
    /// <exclude />
    [FilterItemDisplay(Margin = FilterItemMargin.NoMarginPermanent)]
    public class AutoDevelopButtonViewModel : ToggleButtonViewModel
    {
        public readonly float ButtonOnValue = 100f;
        public readonly float ButtonOffValue = 0;

        private readonly LayerInfo? _layerInfo;
        private readonly EffectModel _effectModel;
        private readonly IApplicationInfo _applicationInfo;

        private bool _isShowed;
        /// <summary>
        /// Work that turns the adjustment on; each SetButtonAction call replaces it.
        /// </summary>
        private Action _buttonAction;
        private bool _isShowFeedback;
        private bool _isFirstUsage;
        private bool _isRemoving;

        private readonly string _adjusted = TranslatorExtension.Translate("Adjusted");
        private readonly string _autoAdjust = TranslatorExtension.Translate("Auto Adjust");
        /// <summary>
        /// Key for the persisted feedback counter that StopProgress increments and reads; unlike
        /// the two captions it is not translated.
        /// </summary>
        private readonly string _autoDevelop = "AutoDevelop";
        private string _buttonCaption;

        /// <exclude />
        public EffectModel EffectModel => _effectModel;
        
        /// <exclude />
        public override bool IsRaw => _layerInfo == DefaultLayerInfo.RawLayerInfo;

        /// <exclude />
        public bool IsShowed
        {
            get => _isShowed;
            set => SetProperty(ref _isShowed, value);
        }

        /// <exclude />
        public bool IsRemoving
        {
            get => _isRemoving;
            set => SetProperty(ref _isRemoving, value);
        }

        /// <exclude />
        public bool IsShowFeedback
        {
            get => _isShowFeedback;
            set => SetProperty(ref _isShowFeedback, value);
        }

        /// <exclude />
        public bool IsFirstUsage
        {
            get => _isFirstUsage;
            set => SetProperty(ref _isFirstUsage, value);
        }

        public string ButtonCaption
        {
            get => _buttonCaption;
            set => SetProperty(ref _buttonCaption, value);
        }

        private DelegateCommand _likeCommand;

        public DelegateCommand LikeCommand => _likeCommand ?? (_likeCommand = new DelegateCommand(OnLikeCommandExecute));

        private DelegateCommand _dislikeCommand;

        public DelegateCommand DislikeCommand => _dislikeCommand ?? (_dislikeCommand = new DelegateCommand(OnDislikeCommandExecute));

        /// <exclude />
        public AutoDevelopButtonViewModel(EffectModel effectModel, LayerInfo? layerInfo, IApplicationInfo applicationInfo) : base(effectModel)
        {
            _layerInfo = layerInfo;
            _effectModel = effectModel;
            _applicationInfo = applicationInfo;
            // Runs after the fields are assigned because UpdateIsChecked reads _effectModel;
            // called earlier, its null check would leave the button unchecked with the Auto Adjust
            // caption whatever the effect value.
            UpdateIsChecked();
            UpdateFirstUsage();
        }
        
        /// <exclude />
        public override void SetIsVisible(bool isVisible)
        {
            IsShowed = isVisible;
        }

        /// <exclude />
        public void SetButtonAction(Action buttonAction)
        {
            _buttonAction = buttonAction;
        }

        /// <exclude />
        public void StartProgress()
        {
            // The flag is cleared both in settings and on this instance, and only on the first
            // run, so instances built later read false in UpdateFirstUsage.
            if (CommonSettings.Instance.IsFirstAutoDevelopUsage)
            {
                CommonSettings.Instance.IsFirstAutoDevelopUsage = false;
                IsFirstUsage = false;
            }

            // IsRemoving stays true until StopProgress or ResetState sets it back to false.
            IsRemoving = true;
        }

        /// <exclude />
        public void StopProgress()
        {
            IsRemoving = false;
            // Re-reads the effect value, which the finished run may have changed, to refresh
            // IsChecked and the caption.
            UpdateIsChecked();
            
            // The counter is increased before it is read, so this run already counts toward the
            // ShouldShowFeedback decision.
            CommonSettings.Instance.IncreaseFeedbackShowCounter(_autoDevelop);
            var shouldShowFeedback = !_applicationInfo.IsChineseVersion && CommonSettings.Instance.GetFeedbackShowCounter(_autoDevelop).ShouldShowFeedback();
            ShowFeedback(shouldShowFeedback);
        }
     
        /// <exclude />
        public void ResetState()
        {
            ShowFeedback(false);
            IsRemoving = false;
            UpdateIsChecked();
        }

        /// <exclude />
        public void UpdateFirstUsage()
        {
            IsFirstUsage = CommonSettings.Instance.IsFirstAutoDevelopUsage;
        }

        /// <exclude />
        protected override void CheckCommandExecute()
        {
            // A value that ToBool reads as on is switched off by writing ButtonOffValue (0).
            // Otherwise the effect is not written here, and turning it on is left to the action
            // from SetButtonAction.
            if (_effectModel.Value.ToBool())
            {
                _effectModel.UpdateValue(ButtonOffValue);
                Analytics.SendAsync(AnalyticsEventsEnum.AutoDevelopDisable, null);
            }
            else
            {
                // Null-conditional, so before SetButtonAction has been called a click only sends
                // the enable event.
                _buttonAction?.Invoke();
                Analytics.SendAsync(AnalyticsEventsEnum.AutoDevelopEnable, null);
            }
        }

        /// <exclude />
        protected override void UpdateIsChecked()
        {
            IsChecked = _effectModel?.Value.ToBool() ?? false;
            // For example, an effect value read as on gives IsChecked true and the caption
            // Adjusted, while a null effect model gives false and Auto Adjust.
            ButtonCaption = IsChecked.GetValueOrDefault() ? _adjusted : _autoAdjust;
        }

        private void OnLikeCommandExecute()
        {
            // Both answers hide the prompt before sending their label, so one vote closes it.
            ShowFeedback(false);
            Analytics.SendToolAnalytics(AnalyticsEventsEnum.ToolFeedback, "Like");
        }

        private void OnDislikeCommandExecute()
        {
            ShowFeedback(false);
            Analytics.SendToolAnalytics(AnalyticsEventsEnum.ToolFeedback, "Dislike");
        }

        private void ShowFeedback(bool isShow)
        {
            IsShowFeedback = isShow;
        }
    }
}
