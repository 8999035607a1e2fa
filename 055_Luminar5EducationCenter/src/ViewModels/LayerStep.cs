/*
 * A tutorial step completed the first time the hint executor raises LayerSelected while the step
 * is hooked. Clicking it starts adding a layer through the executor and sends an analytics event.
 */
using System;
using Common.Web.Helpers;
using Luminar.Core.Interfaces.Tutorial;
using Common.Infrastructure.Logics.Special;
using Luminar.DAM.Core.Interfaces.Tutorial;

namespace Luminar5.EducationCenter.ViewModels
{
    public class LayerStep : IElementStep
    {
        public LayerStep(IHintExecutor hintExecutor)
        {
            _hintExecutor = hintExecutor;
        }

        public event Action StepExecuted;

        public void HookElement()
        {
            // Unhook first so that repeated HookElement calls leave a single subscription.
            UnHookElement();
            _hintExecutor.LayerSelected += OnLayerSelected;
            _isHook = true;
        }

        private void OnLayerSelected()
        {
            if (_isHook)
            {
                // Unhooking before StepExecuted means further layer selections are ignored until
                // the step is hooked again.
                UnHookElement();
                StepExecuted?.Invoke();
            }
        }

        public void UnHookElement()
        {
            if (_isHook)
            {
                _hintExecutor.LayerSelected -= OnLayerSelected;
                _isHook = false;
            }
        }

        public void NavigateTo()
        {
            // Navigation runs before the analytics event is sent.
            _hintExecutor.NavigateToAddLayer();
            Analytics.Send(AnalyticsEventsEnum.TutorialDialogLink, AnalyticsText);
        }

        private readonly IHintExecutor _hintExecutor;
        private bool _isHook;
        private const string AnalyticsText = "To Layers Panel";
    }
}
