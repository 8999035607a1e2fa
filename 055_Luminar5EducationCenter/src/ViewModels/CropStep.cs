/*
 * A tutorial step for the crop tool that completes in one of two ways: the hint executor reports a
 * mode change for its filter type, or the user leaves the crop view with a changed crop. It
 * snapshots the image's crop adjustment on entering LocalCropView and compares it on the next
 * navigation away. Completion fires only while the step is hooked, and the step unhooks first, so
 * it is raised at most once per hook.
 */
using System;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Logics.Special;
using Common.ImageProcessing.Primitives;
using ICropAdjustment = Common.Core.Interfaces.ICropAdjustment;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Prism.Events;

namespace Luminar5.EducationCenter.ViewModels
{
    public class CropStep : IElementStep
    {
        public CropStep(FilterType filterType, NavigationToViewEnum viewMode, IHintExecutor hintExecutor, IEventAggregator eventAggregator, IRenderManager renderManager)
        {
            _hintExecutor = hintExecutor;
            _viewMode = viewMode;
            _renderManager = renderManager;
            _filterType = filterType;
            // With keepSubscriberReferenceAlive false, Prism holds this subscription weakly, so
            // the subscription does not keep the step alive.
            eventAggregator.GetEvent<NavigationToModuleFinishedEvent>().Subscribe(OnNavigationToModuleFinished, ThreadOption.UIThread, false);
        }

        public event Action StepExecuted;

        public void HookElement()
        {
            UnHookElement();
            _hintExecutor.HookMode += ModeChanged;
            _isHook = true;
        }

        private void ModeChanged(FilterType filterType)
        {
            if (_isHook && filterType == _filterType)
            {
                UnHookElement();
                StepExecuted?.Invoke();
            }
        }

        public void UnHookElement()
        {
            if (_isHook)
            {
                _hintExecutor.HookMode -= ModeChanged;
                _isHook = false;
            }
        }

        public void NavigateTo()
        {
            _hintExecutor.NavigateToFilter(_filterType, AnalyticsEventsEnum.TutorialDialogLink);
        }

        private void OnNavigationToModuleFinished(NavigationToViewEnum view)
        {
            if (view == NavigationToViewEnum.LocalCropView)
            {
                _previousCrop = _renderManager.ImageStorage?.CropAdjustment;
            }
            else if (_previousView == NavigationToViewEnum.LocalCropView)
            {
                // Only a move from the crop view to another view is checked; navigations between
                // other views just update _previousView.
                if (IsCropChanged())
                {
                    // Passing FilterType.Crop completes the step only if the step was built for
                    // Crop, which is how the factory builds it.
                    ModeChanged(FilterType.Crop);
                }
            }
            _previousView = view;
        }

        private bool IsCropChanged()
        {
            var cropAdjustment = _renderManager.ImageStorage?.CropAdjustment;
            // && binds tighter than ||. The crop counts as changed when the stored crop is
            // non-null and not equal to the current one (a null current crop counts as changed),
            // or when the stored crop is null and the current one is not. Both null gives false.
            if (_previousCrop != null && !_previousCrop.Equals(cropAdjustment) || _previousCrop == null && cropAdjustment != null)
            {
                return true;
            }

            return false;
        }

        private readonly IHintExecutor _hintExecutor;
        private readonly NavigationToViewEnum _viewMode;
        private readonly IRenderManager _renderManager;
        private NavigationToViewEnum _previousView;
        private ICropAdjustment _previousCrop;
        private readonly FilterType _filterType;
        private bool _isHook;
    }
}
