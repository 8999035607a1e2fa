/*
 * A step for the show-edits hint: hooking is a no-op and StepExecuted is never raised. Only a
 * click does anything, opening the edits view through the executor and sending an analytics event.
 */
using System;
using Common.Web.Helpers;
using Luminar.Core.Interfaces.Tutorial;
using Common.Infrastructure.Logics.Special;
using Luminar.DAM.Core.Interfaces.Tutorial;

namespace Luminar5.EducationCenter.ViewModels
{
    public class ShowEditsStep : IElementStep
    {
        public ShowEditsStep(IHintExecutor hintExecutor)
        {
            _hintExecutor = hintExecutor;
        }

        public event Action StepExecuted;

        public void HookElement()
        {
        }

        public void UnHookElement()
        {
        }

        public void NavigateTo()
        {
            _hintExecutor.NavigateToEdits();
            Analytics.Send(AnalyticsEventsEnum.TutorialDialogLink, AnalyticsText);
        }

        private readonly IHintExecutor _hintExecutor;
        private const string AnalyticsText = "To Edits";
    }
}
