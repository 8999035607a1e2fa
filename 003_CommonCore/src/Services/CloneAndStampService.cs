/*
 * Forwards clone-and-stamp operations (settings, clone and stamp points, strokes, previews) to a
 * CloneAndStampManager. Creating a controller resets a stroke flag, and Stroke sets it, in the
 * same way as the brush service. Stroke, Preview and CancelBrush call the manager's Async methods
 * and discard whatever they return, so these methods come back without waiting on that work.
 * CancelPreviewAsync returns the manager's task for the caller to await.
 */
using Common.Core.Interfaces;
using Common.Core.Managers;
using Common.Core.Models.History;
using MiplWrapper;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Common.Core.Services
{
    public class CloneAndStampService
    {
        private HistoryService _historyService;
        private CloneAndStampManager _manager;
        private string _layoutName;
        private bool _isStroke;

        public uint IDLayer => _manager.IDLayer;

        /// <summary>
        /// Both dependencies are required; a null for either throws ArgumentNullException.
        /// </summary>
        public CloneAndStampService(HistoryService historyService, CloneAndStampManager manager)
        {
            if (historyService == null)
            {
                throw new ArgumentNullException(nameof(historyService));
            }

            if (manager == null)
            {
                throw new ArgumentNullException(nameof(manager));
            }

            _historyService = historyService;
            _manager = manager;
        }

        /// <summary>
        /// Stores the layout name and passes only the layout's ID to the manager.
        /// </summary>
        public Task CreateMiplCloneAndStampControllerAsync(ILayout layout)
        {
            _isStroke = false;
            _layoutName = layout.Name;
            return _manager.CreateMiplCloneAndStampControllerAsync(layout.ID);
        }

        /// <summary>
        /// Resets the stroke flag but keeps any layout name stored earlier.
        /// </summary>
        public Task CreateMiplCloneAndStampControllerAsync(uint layoutID)
        {
            _isStroke = false;
            return _manager.CreateMiplCloneAndStampControllerAsync(layoutID);
        }

        public void SetBrushSetting(BrushSettingWrapper brushSetting)
        {
            _manager.SetBrushSetting(brushSetting);
        }

        public void SetBrushMode(BrushModeEnum brushMode)
        {
            _manager.SetBrushMode(brushMode);
        }

        public void SetClonePoint(Point point)
        {
            _manager.SetClonePoint(point);
        }

        public void SetStampPoint(Point point)
        {
            _manager.SetStampPoint(point);
        }

        public void StartBrush()
        {
            _manager.StartBrush();
        }

        /// <summary>
        /// The callback is passed through unchanged; when it receives the BitmapSource is up to the
        /// manager.
        /// </summary>
        public void FinishBrush(Action<BitmapSource> action)
        {
            _manager.FinishBrush(action);
        }

        public void CancelBrush()
        {
            _manager.CancelBrushAsync();
        }

        /// <summary>
        /// The flag is set as soon as the stroke call returns, without waiting for the manager's
        /// asynchronous work.
        /// </summary>
        public void Stroke(Point point)
        {
            _manager.StrokeAsync(point);

            if (!_isStroke)
            {
                _isStroke = true;
            }
        }

        public void Preview(Point point)
        {
            _manager.PreviewAsync(point);
        }

        public Task CancelPreviewAsync()
        {
            return _manager.CancelPreviewAsync();
        }
    }
}
