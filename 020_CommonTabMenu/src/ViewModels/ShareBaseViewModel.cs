/*
 * Abstract base for share view models. It holds the Title and IconFile shown for each share
 * option, and each setter raises a change notification only when the new value differs from the
 * stored one.
 */
using Common.MVVM;
using System.Windows.Media;

namespace Common.TabMenu.ViewModels
{
    public abstract class ShareBaseViewModel : ObservableItem
    {
        private string _title;
        public string Title
        {
            get => _title;
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        private ImageSource _iconFile;
        public ImageSource IconFile
        {
            get => _iconFile;
            set
            {
                if (_iconFile != value)
                {
                    _iconFile = value;
                    RaisePropertyChanged(() => IconFile);
                }
            }
        }
    }
}
