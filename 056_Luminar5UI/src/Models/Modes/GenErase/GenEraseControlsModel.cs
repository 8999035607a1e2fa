/*
 * Holds the erase brush size and relays brush, mask and erase commands to the GenEraseModel given
 * at construction. Every size change goes through SetSize, which stores BrushSize, pushes the
 * value into the model and raises BrushSizeChanged. Bounded size arithmetic is left to a
 * BrushSizeHelper built from MinSize and MaxSize. The model can also drive size changes, but only
 * after SubscribeToBrushSizeEvents has attached the handlers.
 */
using Common.ImageProcessing.Primitives;
using System;

namespace Luminar5.UI.Models.Modes.GenErase
{
    public class GenEraseControlsModel
    {
        /// <summary>
        /// Step handed to the helper for each increase or decrease request.
        /// </summary>
        private const int _sizeDelta = 12;

        private GenEraseModel _model;
        private Common.Infrastructure.Modes.BrushSizeHelper _helper;
        
        public static int MaxSize => 100;
        
        public static int MinSize => 10;
        
        public static int DefaultSize => 20;
        
        public int BrushSize { get; private set; }

        public event Action<int> BrushSizeChanged;

        public GenEraseControlsModel(GenEraseModel model)
        {
            // Stored before Init runs, because Init sets the default size through SetSize, which
            // calls into the model.
            _model = model;
            Init();
        }

        #region Public methods

        public void SetBrushMode() => SetBrushMode(BrushModesEnum.BrushSensitive);
        
        public void ClearMask() => _model.ClearMask();

        public void Erase(string prompt) => _model.Erase(prompt);

        public void ChangeEraseMode() => _model?.ChangeEraseMode();

        public bool CanChangeEraseMode() => true;

        public void SetDefaultBrushSize()
        {
            int size = DefaultSize;
            SetSize(size);
            BrushSizeChanged?.Invoke(size);
        }

        /// <summary>
        /// The cast truncates toward zero and nothing clamps the value here, so 25.9 becomes 25 and
        /// an out-of-range size reaches the model unchanged.
        /// </summary>
        public void SelectBrushSize(double newSize) => SetSize((int)newSize);

        public void IncreaseBrushSize()
        {
            int size = _helper.IncreaseBrushSize(BrushSize, _sizeDelta);
            SetSize(size);
            BrushSizeChanged?.Invoke(size);
        }

        public void DescreaseBrushSize()
        {
            int size = _helper.DecreaseBrushSize(BrushSize, _sizeDelta);
            SetSize(size);
            BrushSizeChanged?.Invoke(size);
        }

        public  bool CanIncreaseBrushSize() => BrushSize < _helper.MaxBrushSize;

        public bool CanDescreaseBrushSize() => BrushSize > _helper.MinBrushSize;

        #endregion

        #region Private methods

        private void Init()
        {
            _helper = new Common.Infrastructure.Modes.BrushSizeHelper(MinSize, MaxSize);
            SelectBrushSize(DefaultSize);
        }
        /// <summary>
        /// Re-sends the current size to the model and to listeners without changing it.
        /// </summary>
        private void UpdateBrushSize() => SetSize(BrushSize);

        private void ChangeBrushSizeWithDelta(int delta)
        {
            int size = _helper.ChangeBrushSize(BrushSize, delta);
            SetSize(size);
            BrushSizeChanged?.Invoke(size);
        }

        private void SetBrushMode(BrushModesEnum brushMode) => _model.SetBrushMode(brushMode);

        public void SetLastBrushMode() => _model.SetLastBrushMode();

        private void SetSize(int size)
        {
            BrushSize = size;
            _model.SetBrushSize(size);
            BrushSizeChanged?.Invoke(size);
        }

        /// <summary>
        /// Each call adds the handlers again, so pair every call with
        /// UnsubscribeFromBrushSizeEvents or one model event will be handled more than once.
        /// </summary>
        public void SubscribeToBrushSizeEvents()
        {
            _model.ChangeBrushSizeWithDelta += ChangeBrushSizeWithDelta;
            _model.UpdateBrushSize += UpdateBrushSize;
        }
        public void UnsubscribeFromBrushSizeEvents()
        {
            _model.ChangeBrushSizeWithDelta -= ChangeBrushSizeWithDelta;
            _model.UpdateBrushSize -= UpdateBrushSize;
        }

        #endregion

    }
}
