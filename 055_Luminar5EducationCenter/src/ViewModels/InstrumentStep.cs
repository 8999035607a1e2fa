/*
 * A tutorial step completed when the hint executor reports a mode change for this step's filter
 * type while the step is hooked; clicking it navigates to that filter. Mode changes for other
 * filter types are ignored and leave the step hooked.
 */
using System;
using Common.Infrastructure.Logics.Special;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Common.Infrastructure.Enums;

namespace Luminar5.EducationCenter.ViewModels
{
    public class InstrumentStep : IElementStep
    {
        public InstrumentStep(FilterType filterType, NavigationToViewEnum viewMode, IHintExecutor hintExecutor)
        {
            _hintExecutor = hintExecutor;
            _viewMode = viewMode;
            _filterType = filterType;
        }

        public event Action StepExecuted;

        public void HookElement()
        {
            // Unhooking first keeps HookMode from holding two subscriptions of this step.
            UnHookElement();
            _hintExecutor.HookMode += ModeChanged;
            _isHook = true;
        }

        private void ModeChanged(FilterType filterType)
        {
            if (_isHook && filterType == _filterType)
            {
                // Unhook before raising StepExecuted so the event fires once per hook.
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
            // Navigation is sent with the tutorial link analytics value.
            _hintExecutor.NavigateToFilter(_filterType, AnalyticsEventsEnum.TutorialDialogLink);
        }

        private readonly IHintExecutor _hintExecutor;
        private readonly NavigationToViewEnum _viewMode;
        private readonly FilterType _filterType;
        private bool _isHook;
    }
}
