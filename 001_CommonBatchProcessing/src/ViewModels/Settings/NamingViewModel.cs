/*
 * Edits a NamingSettings object in place. Init binds the object and refreshes every bound
 * property, and after that ExportDirectory and Suffix write straight into it. Example previews the
 * output name as the first file's name without its extension, followed by the suffix. Init must
 * run before any property is read, because the getters go through the settings.
 */
using System.IO;
using System.Windows.Forms;
using Common.BatchProcessing.DataModels;
using Common.MVVM;
using Prism.Commands;

namespace Common.BatchProcessing.ViewModels.Settings
{
    /// <summary>
    /// Where the images are written and how they are named, with the name the first image gets
    /// as an example.
    /// </summary>
    public class NamingViewModel : ObservableItem
    {
        private readonly string _firstFileName;
        private NamingSettings _settings;

        public NamingViewModel(string firstFileName)
        {
            _firstFileName = firstFileName;
            ChooseDirectoryCommand = new DelegateCommand(ChooseDirectory);
        }

        public DelegateCommand ChooseDirectoryCommand { get; }

        public string ExportDirectory
        {
            get => _settings.ExportDirectory;
            set
            {
                _settings.ExportDirectory = value;
                RaisePropertyChanged();
            }
        }

        public string Suffix
        {
            get => _settings.Suffix;
            set
            {
                _settings.Suffix = value;
                RaisePropertyChanged();
                // Example is built from Suffix, so it must be refreshed along with it.
                RaisePropertyChanged(nameof(Example));
            }
        }

        /// <summary>
        /// For a first file photo.jpg and the suffix _edit this gives photo_edit.
        /// </summary>
        public string Example => Path.GetFileNameWithoutExtension(_firstFileName) + Suffix;

        public NamingViewModel Init(NamingSettings settings)
        {
            _settings = settings;
            RaisePropertyChanged(nameof(ExportDirectory));
            RaisePropertyChanged(nameof(Suffix));
            RaisePropertyChanged(nameof(Example));
            return this;
        }

        private void ChooseDirectory()
        {
            // A null directory becomes an empty starting path for the dialog. Cancelling leaves
            // ExportDirectory unchanged.
            using (var dialog = new FolderBrowserDialog { SelectedPath = ExportDirectory ?? string.Empty })
            {
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    ExportDirectory = dialog.SelectedPath;
                }
            }
        }
    }
}
