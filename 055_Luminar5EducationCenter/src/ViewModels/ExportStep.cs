/*
 * A tutorial step completed when the hint executor raises HookExport while the step is hooked.
 * Clicking it opens export and sends an analytics event.
 */
using System;
using Common.Web.Helpers;
using Luminar.Core.Interfaces.Tutorial;
using Common.Infrastructure.Logics.Special;
using Luminar.DAM.Core.Interfaces.Tutorial;

namespace Luminar5.EducationCenter.ViewModels
{
    public class ExportStep : IElementStep
    {
        public ExportStep(IHintExecutor hintExecutor)
        {
            _hintExecutor = hintExecutor;
        }

        public event Action StepExecuted;

        public void HookElement()
        {
            // Unhooking first prevents a second subscription if HookElement is called again.
            UnHookElement();
            _hintExecutor.HookExport += OnExportFinished;
            _isHook = true;
        }

        private void OnExportFinished()
        {
            if (_isHook)
            {
                // Unhooking before StepExecuted means one export completes the step once; later
                // exports are ignored until the step is hooked again.
                UnHookElement();
                StepExecuted?.Invoke();
            }
        }

        public void UnHookElement()
        {
            if (_isHook)
            {
                _hintExecutor.HookExport -= OnExportFinished;
                _isHook = false;
            }
        }

        public void NavigateTo()
        {
            // Opens the export panel first, then records the tutorial link click.
            _hintExecutor.NavigateToExport();
            Analytics.Send(AnalyticsEventsEnum.TutorialDialogLink, AnalyticsText);
        }

        private readonly IHintExecutor _hintExecutor;
        private bool _isHook;
        private const string AnalyticsText = "To Export Pannel";
    }
}
