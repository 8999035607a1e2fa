/*
 * Edits a layout's mask through MaskManager, refreshes it through ILayersManager, and then adds a
 * history step. The mask is chosen by idLayout, but the label uses the document's current layout
 * name, which becomes empty when CurrentLayout is null. The WithoutHistory variants do the same
 * edit and refresh but record nothing. CanCopy turns true after the first CopyMask, and nothing in
 * this class sets it back. Three refresh entry points forward to different layers-manager methods:
 * full update, cache-only update and preview-only update.
 */
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Models.History;
using Common.Localizer.Helpers;
using System;

namespace Common.Core.Services
{
    public class MasksService : IMasksService
    {
        private readonly HistoryService _historyService;
        private readonly MaskManager _maskManager;
        private readonly ILayersManager _layersManager;

        public MasksService(HistoryService historyService, MaskManager maskManager, ILayersManager layersManager)
        {
            _historyService = historyService ?? throw new ArgumentNullException(nameof(historyService));
            _maskManager = maskManager ?? throw new ArgumentNullException(nameof(maskManager));
            _layersManager = layersManager ?? throw new ArgumentNullException(nameof(layersManager));
        }

        /// <summary>
        /// Set after the manager's copy returns, so an exception from CopyMask leaves it unchanged.
        /// Once true, it stays true for the life of this service.
        /// </summary>
        public bool CanCopy { get; private set; }

        public void ClearMask(IImageDocument document, uint idLayout)
        {
            // The order is edit, then refresh, then history, so the step is added only after the
            // layout view has been updated. The cancellation token comes from the document, not
            // from the caller.
            _maskManager.ClearMask(idLayout);
            MaskUpdate(document, idLayout);
            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Mask Cleared"), document.CurrentLayout?.Name);
            _historyService.AddStep(historyStep, document.CancellationToken);
        }

        public void ClearMaskWithoutHistory(IImageDocument document, uint idLayout)
        {
            _maskManager.ClearMask(idLayout);
            MaskUpdate(document, idLayout);
        }

        public void RemoveMask(IImageDocument document, uint idLayout)
        {
            // Records the same "Mask Cleared" label as ClearMask, so the history text does not
            // show whether the mask was cleared or removed.
            _maskManager.RemoveMask(idLayout);
            MaskUpdate(document, idLayout);
            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Mask Cleared"), document.CurrentLayout?.Name);
            _historyService.AddStep(historyStep, document.CancellationToken);
        }

        public void RemoveMaskWithoutHistory(IImageDocument document, uint idLayout)
        {
            _maskManager.RemoveMask(idLayout);
            MaskUpdate(document, idLayout);
        }

        public void InvertMask(IImageDocument document, uint idLayout)
        {
            _maskManager.InvertMask(idLayout);
            MaskUpdate(document, idLayout);
            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Mask Inverted"), document.CurrentLayout?.Name);
            _historyService.AddStep(historyStep, document.CancellationToken);
        }

        public void FillMask(IImageDocument document, uint idLayout)
        {
            _maskManager.FillMask(idLayout);
            MaskUpdate(document, idLayout);
            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Mask Filled"), document.CurrentLayout?.Name);
            _historyService.AddStep(historyStep, document.CancellationToken);
        }

        public void CopyMask(IImageDocument document, uint idLayout)
        {
            // No refresh or history step, because copying does not change the layout's mask.
            _maskManager.CopyMask(idLayout);
            CanCopy = true;
        }

        public void PasteMask(IImageDocument document, uint idLayout)
        {
            // Pastes the copied mask into this layout, then refreshes and records the step like
            // the other edits.
            _maskManager.PasteMask(idLayout);
            MaskUpdate(document, idLayout);
            string historyStep = string.Format(TranslatorExtension.Translate("{0}: Mask Pasted"), document.CurrentLayout?.Name);
            _historyService.AddStep(historyStep, document.CancellationToken);
        }

        public void ShowMask(bool isShow)
        {
            // Applies to the manager's display only; no document is refreshed and no history is
            // written.
            _maskManager.ShowMask(isShow);
        }

        public void MaskCacheUpdate(IImageDocument document, uint idLayout)
        {
            // Refreshes the mask cache only; MaskUpdate below is the refresh the editing methods
            // use.
            _layersManager.LayoutMaskCacheUpdate(document, idLayout);
        }

        public void MaskUpdate(IImageDocument document, uint idLayout)
        {
            _layersManager.LayoutMaskUpdate(document, idLayout);
        }

        public void MaskUpdateOnlyPreview(IImageDocument document, uint idLayout)
        {
            _layersManager.LayoutMaskUpdateOnlyPreview(document, idLayout);
        }
    }
}
