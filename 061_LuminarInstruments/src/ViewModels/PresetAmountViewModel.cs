/*
 * Exposes a whole-number Amount for one filter and pushes it to the edits manager as that filter's
 * "Amount" effect parameter. The starting value is read from the current layer's parameters for
 * the current edit, and the image is fetched synchronously at construction. PreviewAmountCommand
 * and AmountCommand both send Amount as it stands when they run, so it must already hold the new
 * value. The two commands differ only in the final flag they pass.
 */
using System.Linq;
using Common.ImageProcessing.Base.Parameters;
using Common.Infrastructure.Common.Extensions;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Images;
using Common.Infrastructure.ImageProcessing;
using Luminar.Filters.Edits;
using Luminar.Filters.ViewModels.Base;
using Prism.Commands;

namespace Luminar.Instruments.ViewModels
{
    public class PresetAmountViewModel : BaseFilterItem
    {
        private readonly IEditsManager _editsManager;
        private readonly FilterType _filterType;
        private readonly IImageComposerStorage _composerStorage;
        private int _amount;
        private IImageControl _image;
        private DelegateCommand _amountCommand;
        private DelegateCommand _previewAmountCommand;
        /// <summary>
        /// Serves both as the effect parameter name and as the property name Amount raises, so it
        /// must stay equal to the Amount property's name.
        /// </summary>
        private const string ParamName = "Amount";
        
        public IImageControl Image
        {
            get { return _image; }
            private set { SetProperty(ref _image, value); }
        }
        
        public int Amount
        {
            get { return _amount; }
            set { SetProperty(ref _amount, value, ParamName); }
        }
        
        public DelegateCommand AmountCommand
        {
            get
            {
                return _amountCommand ??
                       (_amountCommand = new DelegateCommand(OnAmountChanged));
            }
        }
        
        public DelegateCommand PreviewAmountCommand
        {
            get
            {
                return _previewAmountCommand ??
                       (_previewAmountCommand = new DelegateCommand(OnPreviewAmountChanged));
            }
        }

        public PresetAmountViewModel(IEditsManager editsManager, LazyImageControl image, FilterType filterType, IImageComposerStorage composerStorage)
        {
            _editsManager = editsManager;
            _filterType = filterType;
            _composerStorage = composerStorage;
            // The stored float is truncated by the cast; with no stored parameters this starts at
            // 100.
            Amount = (int) GetAmount();
            Image = image.GetAsync().Result;
        }

        private void OnPreviewAmountChanged()
        {
            // The preview call passes true as the last argument; OnAmountChanged is identical
            // except that it passes false.
            _editsManager.SetEffectParameter(_filterType.GetDescription(), ParamName, Amount, 0f, true);
        }
        
        private void OnAmountChanged()
        {
            _editsManager.SetEffectParameter(_filterType.GetDescription(), ParamName, Amount, 0f, false);
        }

        /// <summary>
        /// Looks up the filter's parameters by its description. When the lookup finds nothing,
        /// parameters stays null and the method returns 100, so a filter with no stored entry
        /// starts at 100.
        /// </summary>
        private float GetAmount()
        {
            _composerStorage.CurrentImageComposer.CurrentLayer.GetParametersForCurrentEdit()
                .TryGetValue(_filterType.GetDescription(), out var parameters);
            var amountParam = parameters?.First(x => x.GetName() == ParamName);
            return amountParam?.GetValue() ?? 100;
        }
    }
}
