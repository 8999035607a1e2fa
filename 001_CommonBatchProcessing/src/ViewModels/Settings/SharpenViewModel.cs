/*
 * Lets the view edit the sharpen type held in a SharpenSettings object. Init must supply that
 * object before Sharpen is read, and it raises the change so bound controls reread the value.
 */
using Common.BatchProcessing.DataModels;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.MVVM;

namespace Common.BatchProcessing.ViewModels.Settings
{
    public class SharpenViewModel : ObservableItem
    {
        private SharpenSettings _settings;

        public SharpenViewModel() { }

        public SharpenTypes Sharpen
        {
            get { return _settings.SharpenType; }
            // The setter raises the change even when the value is unchanged.
            set
            {
                _settings.SharpenType = value;
                RaisePropertyChanged(() => Sharpen);
            }
        }

        public SharpenViewModel Init(SharpenSettings settings)
        {
            _settings = settings;
            RaisePropertyChanged(() => Sharpen);
            return this;
        }
    }
}
