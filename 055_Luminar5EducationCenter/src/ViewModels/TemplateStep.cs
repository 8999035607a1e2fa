/*
 * Turns the next suggested-template selection into a one-time step completion. HookElement
 * subscribes to the hint executor's template-selected event, and the first selection after hooking
 * unsubscribes and raises StepExecuted. NavigateTo asks the executor to show templates and sends a
 * feature-search analytics event.
 */
using System;
using Luminar.DAM.Core.Interfaces.Tutorial;
using Luminar.Core.Interfaces.Tutorial;
using Common.Infrastructure.Logics.Special;
using Common.Web.Helpers;
using ComposerType = Common.Infrastructure.ImageProcessing.Composer.IImageComposer;
using Common.Infrastructure.ImageProcessing.Composer;
using System.Windows;
using Luminar.DAM.Core.Containers;

namespace Luminar5.EducationCenter.ViewModels
{
    public class TemplateStep : IElementStep
    {
        private const string AnalyticsText = "To Presets Pannel";

        private readonly IHintExecutor _hintExecutor;

        private bool _isHook;

        public event Action StepExecuted;

        public TemplateStep(IHintExecutor hintExecutor)
        {
            _hintExecutor = hintExecutor;
        }

        public void HookElement()
        {
            // Unhooking first means repeated HookElement calls leave exactly one subscription
            // instead of stacking handlers.
            UnHookElement();
            _hintExecutor.SuggestedTemplateSelected += OnSuggestedTemplateSelected;
            _isHook = true;
        }

        private void OnSuggestedTemplateSelected(string templateName)
        {
            if (_isHook)
            {
                // Unhooking before raising StepExecuted stops later selections from completing the
                // step again, and lets a StepExecuted handler call HookElement to re-arm it.
                UnHookElement();
                StepExecuted?.Invoke();
            }
        }

        public void UnHookElement()
        {
            // The flag lets UnHookElement be called any number of times; only the first call after
            // a hook removes the handler.
            if (_isHook)
            {
                _hintExecutor.SuggestedTemplateSelected -= OnSuggestedTemplateSelected;
                _isHook = false;
            }
        }

        public void NavigateTo()
        {
            _hintExecutor.NavigateToTemplate();
            Analytics.Send(AnalyticsEventsEnum.FeatureSearch, AnalyticsText);
        }
    }
}
