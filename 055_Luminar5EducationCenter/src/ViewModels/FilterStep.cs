/*
 * A tutorial step for a filter that completes on the first effect parameter change the user makes
 * while it is hooked. It owns a UserAction, listens to that object's parameter event, and hands it
 * to the hint executor to register or deregister under its filter type. It also reacts to every
 * DevelopCreated event for its whole lifetime.
 */
using System;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Filters;
using Common.Infrastructure.Logics.Special;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar5.EducationCenter.Models;

namespace Luminar5.EducationCenter.ViewModels
{
    public class FilterStep : IElementStep
    {
        public FilterStep(FilterType filterType, IHintExecutor hintExecutor)
        {
            _hintExecutor = hintExecutor;
            // This subscription is made once per instance and is not undone by UnHookElement.
            _hintExecutor.DevelopCreated += OnDevelopCreated;
            _filterType = filterType;
            var userAction = new UserAction();
            userAction.UserChangedEffectParameter += OnUserChangedEffectParameter;
            _userAction = userAction;
        }

        public event Action StepExecuted;

        public void HookElement()
        {
            UnHookElement();
            // Registration goes through the executor together with the filter type, so the
            // executor decides which filter reports changes to the action.
            _hintExecutor.HookUserChange(_filterType, _userAction);
            _isHook = true;
        }

        public void UnHookElement()
        {
            if (_isHook)
            {
                _hintExecutor.UnHookUserChange(_filterType, _userAction);
                _isHook = false;
            }
        }

        public void NavigateTo()
        {
            _hintExecutor.NavigateToFilter(_filterType, AnalyticsEventsEnum.TutorialDialogLink);
        }

        private void OnUserChangedEffectParameter()
        {
            if (_isHook)
            {
                UnHookElement();
                StepExecuted?.Invoke();
            }
        }

        //Need for load develop with cvs file
        private void OnDevelopCreated()
        {
            // Hooks so the executor registers this step's action with the newly created develop,
            // then unhooks again unless the step was already hooked.
            var wasHooked = _isHook;
            // HookElement unhooks first, so an already hooked step is deregistered and registered
            // again rather than registered twice.
            HookElement();
            if (!wasHooked)
                UnHookElement();
        }

        private readonly IHintExecutor _hintExecutor;
        private readonly IUserAction _userAction;
        private FilterType _filterType;
        private bool _isHook;
    }
}
