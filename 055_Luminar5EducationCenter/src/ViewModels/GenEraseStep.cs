/*
 * A tutorial step completed the first time the hint executor raises GenEraseApplied while the step
 * is hooked. Clicking the hint calls NavigateToGenErase and sends no analytics event.
 */
using System;
using Luminar.Core.Interfaces.Tutorial;
using Luminar.DAM.Core.Interfaces.Tutorial;

namespace Luminar5.EducationCenter.ViewModels
{
    public class GenEraseStep : IElementStep
    {
        public GenEraseStep(IHintExecutor hintExecutor)
        {
            _hintExecutor = hintExecutor;
        }

        public event Action StepExecuted;

        public void HookElement()
        {
            // Unhook first so that repeated hooking never double-subscribes.
            UnHookElement();
            _hintExecutor.GenEraseApplied += OnGenEraseApplied;
            _isHook = true;
        }

        private void OnGenEraseApplied()
        {
            if (_isHook)
            {     
                // Unhooking before raising StepExecuted limits completion to once per hook.
                UnHookElement();
                StepExecuted?.Invoke();
            }
        }

        public void UnHookElement()
        {
            if (_isHook)
            {
                _hintExecutor.GenEraseApplied -= OnGenEraseApplied;
                _isHook = false;
            }
        }

        public void NavigateTo()
        {
            // This only navigates; completion still depends on GenEraseApplied.
            _hintExecutor.NavigateToGenErase();
        }

        private readonly IHintExecutor _hintExecutor;
        private bool _isHook;
    }
}
