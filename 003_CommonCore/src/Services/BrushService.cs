/*
 * Forwards brush strokes, gradient masks and mask settings to a BrushManager and records finished
 * work as undo-history steps through HistoryService. A controller is created for a layout first.
 * Creating it resets the stroke flag, and one variant also stores the layout name used in history
 * labels. Stroke sets the flag, and SaveBrush adds a "Strokes Finished" step only when at least
 * one Stroke call has happened since the last controller creation. The gradient save methods add
 * their step without checking the flag.
 */
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Infrastructure.Models.FlipRotate;
using Common.Localizer.Helpers;
using MiplWrapper;
using System;
using System.Threading;
using System.Windows;

namespace Common.Core.Services
{
    public class BrushService : IBrushService
    {
        private HistoryService _historyService;
        private BrushManager _brushManager;
        /// <summary>
        /// Set only by CreateMiplBrushController. CreateMiplBrushControllerWithoutName leaves
        /// whatever value it already had, and string.Format renders a null name as an empty string.
        /// </summary>
        private string _layoutName;
        /// <summary>
        /// True once Stroke has run since the last controller creation. It gates SaveBrush and is
        /// what IsBrushExist reports. CancelBrush and FinishBrush do not clear it.
        /// </summary>
        private bool _isStroke;

        public uint IDLayer => _brushManager.IDLayer;

        /// <summary>
        /// Both dependencies are required; a null for either throws ArgumentNullException before
        /// any field is assigned.
        /// </summary>
        public BrushService(HistoryService historyService, BrushManager brushManager)
        {
            if (historyService == null)
            {
                throw new ArgumentNullException(nameof(historyService));
            }

            if (brushManager == null)
            {
                throw new ArgumentNullException(nameof(brushManager));
            }

            _historyService = historyService;
            _brushManager = brushManager;
        }

        public void BeginUpdate() => _brushManager.BeginUpdate();

        public void EndUpdate() => _brushManager.EndUpdate();

        /// <summary>
        /// Clears the stroke flag and stores the layout name, so later history labels name this
        /// layout.
        /// </summary>
        public void CreateMiplBrushController(ILayout layout)
        {
            _isStroke = false;
            _layoutName = layout.Name;
            _brushManager.CreateMiplBrushController(layout);
        }

        /// <summary>
        /// Clears the stroke flag like the overload above but keeps the previously stored layout
        /// name for history labels.
        /// </summary>
        public void CreateMiplBrushControllerWithoutName(ILayout layout)
        {
            _isStroke = false;
            _brushManager.CreateMiplBrushController(layout);
        }

        public void SetBrushSetting(BrushSettingWrapper brushSetting)
        {
            _brushManager.SetBrushSetting(brushSetting);
        }

        public void SetMaskSetting(MaskSettingWrapper maskSetting)
        {
            _brushManager.SetMaskSetting(maskSetting);
        }

        public void ForceDensityFeatherApplying()
        {
            _brushManager.ForceDensityFeatherApplying();
        }

        public void SetBrushMode(BrushModeEnum brushMode)
        {
            _brushManager.SetBrushMode(brushMode);
        }

        public void StartBrush()
        {
            _brushManager.StartBrush();
        }

        public void FinishBrush()
        {
            _brushManager.FinishBrush();
        }

        /// <summary>
        /// Adds a step whether or not any stroke was made. The template is translated before
        /// formatting so the {0} placeholder survives; for a layout named "Sky" the untranslated
        /// text would be "Sky: Gradient Mask Applied".
        /// </summary>
        public void SaveLinearGradient(CancellationToken cancellationToken)
        {
            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Gradient Mask Applied"), _layoutName);
            _historyService.AddStep(historyStep, cancellationToken);
        }

        public void SaveRadialGradient(CancellationToken cancellationToken)
        {
            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Gradient Mask Applied"), _layoutName);
            _historyService.AddStep(historyStep, cancellationToken);
        }

        /// <summary>
        /// With no Stroke since the controller was created, this returns without adding a history
        /// step.
        /// </summary>
        public void SaveBrush(CancellationToken cancellationToken)
        {
            if (!_isStroke)
            {
                return;
            }

            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Strokes Finished"), _layoutName);
            _historyService.AddStep(historyStep, cancellationToken);
        }

        /// <summary>
        /// Same gate as the overload above, but the label uses the caller's name instead of the
        /// stored layout name.
        /// </summary>
        public void SaveBrush(string customLayoutName, CancellationToken cancellationToken)
        {
            if (!_isStroke)
            {
                return;
            }

            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Strokes Finished"), customLayoutName);
            _historyService.AddStep(historyStep, cancellationToken);
        }

        public void CancelBrush()
        {
            _brushManager.CancelBrush();
        }

        public void ApplyLinearGradient(LinearGradientSettingWrapper setting, bool isPreview)
        {
            _brushManager.ApplyLinearGradient(setting, isPreview);
        }

        public void ApplyRadialGradient(RadialGradientSettingWrapper setting, bool isPreview)
        {
            _brushManager.ApplyRadialGradient(setting, isPreview);
        }

        /// <summary>
        /// The flag is set only after the manager call returns, so an exception from the manager
        /// leaves it unchanged.
        /// </summary>
        public void Stroke(Point point)
        {
            _brushManager.Stroke(point);

            if (!_isStroke)
            {
                _isStroke = true;
            }
        }

        public void StartReceiveMask()
        {
            _brushManager.StartReceiveMask();
        }

        public void StopReceiveMask()
        {
            _brushManager.StopReceiveMask();
        }

        public void FreeResources()
        {
            _brushManager.FreeResources();
        }

        public void SetImageOrientation(FlipRotateInfo flipRotateInfo)
        {
            _brushManager.SetBrushImageOrientation(flipRotateInfo);
        }

        /// <summary>
        /// Reports this service's stroke flag, not anything queried from the manager.
        /// </summary>
        public bool IsBrushExist()
        {
            return _isStroke;
        }
    }
}
