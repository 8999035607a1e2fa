/*
 * Drives a generative erase mode by forwarding brush strokes, brush modes and mask visibility to
 * whichever generative processor is current. It also records mask and erase operations in a
 * history manager. LoadModel subscribes to scale, mouse and mask events, starts drawing and opens
 * local history; UnLoadModel removes those subscriptions and finishes drawing, and OnNavigateFrom
 * closes the local history. Brush settings come from a pixel size through a converter and are
 * stored for every Stroke call. Events for brush size, erase mode and mask presence let a view
 * stay in step.
 */
using Common.Core.Interfaces;
using Common.Core.Interfaces.ImageView;
using Common.Core.Managers;
using Common.Core.Models.Unity;
using Common.Erase.Brush.Base.Events;
using Common.Erase.BrushFactory;
using Common.Erase.Models;
using Common.Erase.Presenters.Base.Events;
using Common.ImageProcessing.Base;
using Common.ImageProcessing.OptionsLoader.Types;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.ViewModel;
using MiplWrapper;
using System;
using Unity;
using Luminar5.UI.Models.Unity;
using System.Collections.Concurrent;
using Luminar.DAM.Core.Interfaces;
using Common.Infrastructure.ImageProcessing;
using Common.Core.Models.Zoom.Points;

namespace Luminar5.UI.Models.Modes.GenErase
{
    public class GenEraseModel : INavigateAware
    {
        private readonly IGenerativeRenderManager _renderManager;
        private readonly IGenerativeProcessorCreator _generativeProcessorCreator;
        private readonly IGenerativeBrushStateReporter _brushStateReporter;
        private readonly GenEraseHistoryManager _historyManager;
        private readonly IGenOptionsLoader _genOptionsLoader;
        /// <summary>
        /// Stroke reads Radius, Opacity and Softness from this, so it must be set through
        /// SetBrushSettings or SetBrushSize before the first stroke.
        /// </summary>
        protected BrushSettingWrapper BrushSettings { get; private set; }
        private readonly BrushSettingsConverter _brushSettingsConverter;
        public event Action<BrushModesEnum> EraseModeChanged;
        /// <summary>
        /// Holds the mode last passed to SetBrushMode. SetLastBrushMode reapplies it, and
        /// ChangeEraseMode toggles it. It starts at the enum's default value.
        /// </summary>
        private BrushModesEnum _lastBrushMode;
        public event Action<int> ChangeBrushSizeWithDelta;
        public event Action UpdateBrushSize;
        public event Action<int> BrushSizeChanged;
        public event Action<bool> MaskChanged;

        [InjectionConstructor]
        public GenEraseModel(IGenerativeRenderManager renderManager,
            IGenerativeProcessorCreator generativeProcessorCreator,
            IGenerativeBrushStateReporter brushStateReporter,
            GenEraseHistoryManager historyManager,
            IGenOptionsLoader genOptionsLoader)
        {
            _renderManager = renderManager.OrThrowIfNull(nameof(renderManager));
            _brushSettingsConverter = new BrushSettingsConverter();
            _generativeProcessorCreator = generativeProcessorCreator;
            _brushStateReporter = brushStateReporter;
            _historyManager = historyManager;
            _genOptionsLoader = genOptionsLoader;
        }
        /// <summary>
        /// Looked up on every access. It is null when there is no current processor or the current
        /// one is not an erase processor, and then every processor call below is skipped.
        /// </summary>
        private IGenEraseProcessor CurrentProcessor => _generativeProcessorCreator.CurrentProcessor as IGenEraseProcessor;

        public void SizeChangeWithDelta(int size)
        {
            ChangeBrushSizeWithDelta?.Invoke(size);
        }
        public void AddEraseOperationToHistory()
        {
            _historyManager.AddEraseOperationToUndoRedo();
        }
        /// <summary>
        /// The current state is stored for undo before drawing stops, then the request is sent and
        /// drawing resumes. The request size is square: an InputSize of 1024 gives 1024×1024.
        /// </summary>
        public void Erase(string prompt)
        {
            var iSize = new IntSize(_genOptionsLoader.Options.InputSize, _genOptionsLoader.Options.InputSize);
            _historyManager.StoreEraseCurrentState();
            CurrentProcessor?.FinishDrawing();
            CurrentProcessor?.GenerateRequest(prompt, iSize);
            CurrentProcessor?.BeginDrawing();
        }
        private void RaiseBrushSizeChanged(int size)
        {
            BrushSizeChanged?.Invoke(size);
        }
        /// <summary>
        /// Each call subscribes the handlers again, so it should be paired with UnLoadModel. Mouse
        /// enter and leave show and hide the mask, and scale changes raise UpdateBrushSize so the
        /// view can resend its size.
        /// </summary>
        public void LoadModel()
        {
            _renderManager.ScaleChanged += OnScaleChanged;
            _brushStateReporter.MouseEnter += OnMouseEnter;
            _brushStateReporter.MouseLeave += OnMouseLeave;
            CurrentProcessor?.BeginDrawing();
            _historyManager.MaskChanged += OnMaskChanged;
            _historyManager.StartLocalHistory();
            RaiseUpdateBrushSize();
        }
        /// <summary>
        /// Local history is not closed here; OnNavigateFrom does that.
        /// </summary>
        public void UnLoadModel()
        {
            _renderManager.ScaleChanged -= OnScaleChanged;
            _brushStateReporter.MouseEnter -= OnMouseEnter;
            _brushStateReporter.MouseLeave -= OnMouseLeave;
            _historyManager.MaskChanged -= OnMaskChanged;
            CurrentProcessor?.FinishDrawing();
        }

        public void OnNavigateTo()
        {
        }

        /// <summary>
        /// The older form of the navigation call: the document handed in changes nothing.
        /// </summary>
        void INavigateAware.OnNavigateTo(IImageDocument document) => OnNavigateTo();

        public void OnNavigateFrom()
        {
            _historyManager.FinishLocalHistory();
        }

        public void SetIsBusy(bool isBusy)
        {
            _historyManager.SetIsBusy(isBusy);
        }

        private void OnScaleChanged(double scale)
        {
            RaiseUpdateBrushSize();
        }

        private void RaiseUpdateBrushSize()
        {
            UpdateBrushSize?.Invoke();
        }

        /// <summary>
        /// The pixel size is converted with the render manager into brush settings before listeners
        /// are told of the new size.
        /// </summary>
        public void SetBrushSize(int brushSize)
        {
            SetBrushSettings(_brushSettingsConverter.ToMiplType(brushSize, _renderManager));
            RaiseBrushSizeChanged(brushSize);
        }
      
        public void SetBrushSettings(BrushSettingWrapper brushSetting)
        {
            // A null argument falls back to full opacity, a hard edge and a radius of 0.02.
            BrushSettings = brushSetting ?? new BrushSettingWrapper
            {
                Opacity = 1f,
                Radius = 0.02f,
                Softness = 0f
            };
        }

        public void ClearMask()
        {
            CurrentProcessor?.ClearMask();
            // ClearMask records its mask operation with false, while StopStroke records one with
            // true.
            _historyManager.AddMaskOperationToUndoRedo(false);
        }

        public void SetBrushMode(BrushModesEnum brushMode)
        {
            CurrentProcessor?.SetDrawingMode(brushMode);
            _lastBrushMode = brushMode;
        }

        public void SetLastBrushMode()
        {
            CurrentProcessor?.SetDrawingMode(_lastBrushMode);
        }

        public void StartStroke()
        {
            CurrentProcessor?.StartStroke();
        }

        public void StopStroke()
        {
            CurrentProcessor?.FinishStroke();
            _historyManager.AddMaskOperationToUndoRedo(true);
        }

        public void Stroke(ImagePoint point)
        {
            // Each point is turned into an Offset, and a fresh round brush is built from the
            // stored settings.
            CurrentProcessor?.Stroke(new Offset(point.X, point.Y),
                new Common.ImageProcessing.Base.RoundBrushSettings(BrushSettings.Radius, BrushSettings.Opacity,
                    BrushSettings.Softness));
        }

        /// <summary>
        /// If the last mode was Erase, it switches to Add. Otherwise it switches to Erase, which
        /// also covers the initial default. The mode it switched to is then reported.
        /// </summary>
        public void ChangeEraseMode()
        {
            var brushMode = BrushModesEnum.Add;

            if (_lastBrushMode == BrushModesEnum.Erase)
            {
                SetBrushMode(BrushModesEnum.Add);
            }
            else
            {
                SetBrushMode(BrushModesEnum.Erase);
                brushMode = BrushModesEnum.Erase;
            }

            RaiseEraseModeChanged(brushMode);
        }

        public void SetShowMask(bool showMask)
        {
            CurrentProcessor?.SetShowMask(showMask);
        }

        private void RaiseEraseModeChanged(BrushModesEnum brushMode)
        {
            EraseModeChanged?.Invoke(brushMode);
        }

        private void OnMouseEnter()
        {
            SetShowMask(true);
        }
        private void OnMouseLeave()
        {
            SetShowMask(false);
        }
        /// <summary>
        /// The history manager's flag for whether a mask exists is passed on unchanged to
        /// subscribers.
        /// </summary>
        private void OnMaskChanged(bool maskExists)
        {
            MaskChanged?.Invoke(maskExists);
        }
    }
}
