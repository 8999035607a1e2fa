/*
 * A tutorial step that completes when the hint executor raises HookBrush while the step is hooked.
 * Its navigation only sends an analytics event.
 */
using System;
using Common.Web.Helpers;
using Luminar.Core.Interfaces.Tutorial;
using Common.Infrastructure.Logics.Special;
using Luminar.DAM.Core.Interfaces.Tutorial;

namespace Luminar5.EducationCenter.ViewModels
{
    public class BrushStep : IElementStep
    {
        public BrushStep(IHintExecutor hintExecutor)
        {
            _hintExecutor = hintExecutor;
        }

        public event Action StepExecuted;

        public void HookElement()
        {
            // Unhooking first keeps repeated HookElement calls from subscribing ModeChanged twice.
            UnHookElement();
            _hintExecutor.HookBrush += ModeChanged;
            _isHook = true;
        }

        private void ModeChanged()
        {
            if (_isHook)
            {
                // Unhooking before raising StepExecuted makes the step fire at most once per hook,
                // even if HookBrush keeps firing.
                UnHookElement();
                StepExecuted?.Invoke();
            }
        }

        public void UnHookElement()
        {
            if (_isHook)
            {
                _hintExecutor.HookBrush -= ModeChanged;
                _isHook = false;
            }
        }

        public void NavigateTo()
        {
            // No navigation happens here; only the analytics event is sent.
            Analytics.Send(AnalyticsEventsEnum.TutorialDialogLink, AnalyticsText);
        }

        private const string AnalyticsText = "To Local Masking";
        private readonly IHintExecutor _hintExecutor;
        private bool _isHook;
    }
}
